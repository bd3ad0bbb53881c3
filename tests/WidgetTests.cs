// The remaining widgets: the launch screen's language pop-up, the touch tracker, the localized texts and image,
// and the home data display. Where no scene of the code holds a widget, the test builds it on a scene object.
using System.Linq;
using System.Reflection;
using Player;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    public class WidgetTests
    {
        /// <summary>
        /// Counts the tracked events whose key equals the given name, holding the lock on the
        /// tracked list while it counts.
        /// </summary>
        static int Tracked(string name) { lock (AndroidPlugin.Mixpanel.tracked) return AndroidPlugin.Mixpanel.tracked.Count(e => e.Key == name); }

        [Fact]
        public void LaunchLanguagePopupReloadsTheStringsInTheChosenLanguage()
        {
            // A fresh session is run briefly so the launch scene's controller exists and its
            // button shows the starting language.
            var app = new AppSession();
            app.Run(0.2f);
            var select = Object.FindObjectOfType<LaunchSceneLanguageSelectController>();
            Assert.Contains("languageButton/Text  \"En\"", app.Screen);
            // The first language button carries the selected colour before any choice is made.
            Assert.Equal(select.selectedColor, select.langButtons[0].image.color);

            Device.Tap("languageButton");
            Device.Tap("traditionalChineseButton");
            // Choosing a language closes the pop-up.
            Assert.DoesNotContain("traditionalChineseButton", app.Screen);
            // Waits until the button label shows the new language, which happens once the new
            // strings have loaded. The second argument is the limit for the wait and the third
            // names what is being waited for.
            app.RunUntil(() => select.buttonText.text == "繁體", 10, "the new strings");
            Assert.False(select.loadingPage.activeSelf);
            // The selected colour moves to the second button and the first goes back to white.
            Assert.Equal(select.selectedColor, select.langButtons[1].image.color);
            Assert.Equal(Color.white, select.langButtons[0].image.color);
            // The choice is saved under the "language" key.
            Assert.Equal("TraditionalChinese", PlayerPrefs.GetString("language"));
            // The launch scene still goes on to LoginScene, whose texts then appear in the chosen
            // language.
            app.WaitForScene("LoginScene");
            app.Run(1);
            Assert.Contains("signInButton/Text  \"登入\"", app.Screen);

            // the strings can't be had: the alert
            app = new AppSession();
            // A second fresh session is used so that the earlier language choice and loaded
            // strings do not affect this case.
            app.Run(0.2f);
            // Points the API at an address the test expects no reply from, so the strings cannot
            // be fetched.
            System.Environment.SetEnvironmentVariable("APP_SERVER", "http://127.0.0.1:9");
            Device.Tap("languageButton");
            Device.Tap("simplifiedChineseButton");
            // The limit is 100 rather than 10 because the alert appears only after the API's
            // retries have run out.
            app.RunUntil(() => AndroidPlugin.Dialog.Open.Any(d => d.ToString().Contains("Sorry, something went wrong!")), 100, "the alert (after the API's retries)");
            // Called last so that the failing server setting does not carry over past this case.
            app.ServerUp();
        }

        [Fact]
        public void ATouchIsTrackedAsActivity()
        {
            var app = new AppSession();
            app.WaitForScene("LoginScene");
            app.Run(1);
            // Counts the events before the tap, so that events tracked earlier in the session do
            // not matter.
            int before = Tracked("any_activity");
            Device.Tap("ActivatePanel/signInButton");
            app.Run(0.2f);
            // A single tap adds exactly one "any_activity" event.
            Assert.Equal(before + 1, Tracked("any_activity"));
        }

        [Fact]
        public void LocalizedTextsAndImageFollowTheLanguageAndLinksOpen()
        {
            // signed in and at home: the widgets are built in HomeScene, which the sign-in's last reply loads
            var app = FoodLogTests.SignedIn();
            // The Canvas root lets the UI widgets show on the screen under "Widgets/" paths.
            var root = SceneBuilder.Create("Widgets", null, typeof(Canvas)).transform;
            var text = SceneBuilder.Create("title", root, typeof(Text), typeof(LocalizeText));
            text.GetComponent<LocalizeText>().key = "signIn";
            var greeting = SceneBuilder.Create("greeting", root, typeof(Text), typeof(LocalizedTextWithFirstName));
            greeting.GetComponent<LocalizedTextWithFirstName>().key = "LESSON2_PAGE7_CONTENT3";
            // The TextMeshPro text also gets the link handler, so its links can be tapped.
            var terms = SceneBuilder.Create("terms", root, typeof(TextMeshProUGUI), typeof(LocalizeTextMeshPro), typeof(AlreDex.UI.TextMeshProLinkEventHandler));
            terms.GetComponent<LocalizeTextMeshPro>().key = "termsAndPrivacyLinks";
            ((RectTransform)terms.transform).sizeDelta = new Vector2(600, 200);
            var flag = SceneBuilder.Create("flag", root, typeof(Image), typeof(LocalizeImage)).GetComponent<LocalizeImage>();
            app.Run(0.2f);
            Assert.Contains("Widgets/title  \"Sign in\"", app.Screen);
            Assert.Contains("Widgets/greeting  \"Well done, Demo!\"", app.Screen);
            Assert.Contains("Widgets/terms  \"Read our Terms of Service and Privacy Policy.\"", app.Screen);
            // In English the image shows the English sprite.
            Assert.Same(flag.english, flag.GetComponent<Image>().sprite);

            // the links open their URLs: a tap on the second, and the link handler's call for the first
            var tmp = terms.GetComponent<TextMeshProUGUI>();
            // Presses the screen at the position of the second link (index 1) and runs a frame so
            // the press is handled.
            Input.Press(TMP_TextUtilities.LinkPosition(tmp, 1));
            app.Run(0.1f);
            Assert.Equal("https://www.dnaservice.example/privacy", Application.openedURLs.Last());
            // The first link is opened by calling the localizer's link callback directly with that
            // link's id and text.
            terms.GetComponent<LocalizeTextMeshPro>().onLinkSelected(tmp.textInfo.linkInfo[0].GetLinkID(), tmp.textInfo.linkInfo[0].GetLinkText(), 0);
            Assert.Equal("https://www.dnaservice.example/terms", Application.openedURLs.Last());

            // Changes the language and reloads the localization file, and the widgets then update
            // from the new strings.
            LocalizationManager.I.currentLanguage = AppLanguage.TraditionalChinese;
            LocalizationManager.I.updateLocalizationFile(null);
            app.RunUntil(() => text.GetComponent<Text>().text.StartsWith("登入"), 10, "the new strings");
            Assert.Contains("Widgets/greeting  \"做得好，Demo！\"", app.Screen);
            Assert.Contains("Widgets/terms  \"請閱讀我們的服務條款及私隱政策。\"", app.Screen);
            Assert.Same(flag.TraditionalChinese, flag.GetComponent<Image>().sprite);
        }

        [Fact]
        public void HomeDataDisplayLoadsTheHealthDataAndTodaysCalories()
        {
            // signed in and at home: the widgets are built in HomeScene, which the sign-in's last reply loads
            var app = FoodLogTests.SignedIn();
            // The display controller is built on its own object, and it starts its loads on its
            // first frame.
            var display = SceneBuilder.Create("DataDisplay", null, typeof(HomeSceneDataDisplayController)).GetComponent<HomeSceneDataDisplayController>();
            // Reads the private food-log field through reflection so the test can see when the
            // list is replaced.
            var field = typeof(HomeSceneDataDisplayController).GetField("_listFoodLog", BindingFlags.Instance | BindingFlags.NonPublic);
            app.Run(1f / 30);   // Start: the loads are asked for
            // the food list changes (a meal deleted elsewhere) before the health data is in: no exception
            FoodLogManager.I.removeFoodLogFromCache(FoodLogManager.I.lastLoadedFoodlog.Last(), true);
            var loaded = field.GetValue(display);
            // Waits until the field holds a different list object than the one seen after the
            // removal.
            app.RunUntil(() => field.GetValue(display) != loaded, 10, "the food logs");
            app.Run(1);
            var data = (UserHealthData)typeof(HomeSceneDataDisplayController).GetField("_homeSceneData", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(display);
            var demo = BackEnd.App.Store.Accounts["demo@example.com"];
            // Today's expected calories are the sum over the demo account's logs whose creation
            // time, read as Unix seconds, falls on today's local date. For example, a 300-calorie
            // log from this morning and a 500-calorie log from yesterday give 300.
            int today = demo.FoodLogs.Where(f => System.DateTimeOffset.FromUnixTimeSeconds(f.CreateDate).LocalDateTime.Date == System.DateTime.Today).Sum(f => f.Calories);
            Assert.Equal(today, data.caloriesConsumedToday);
        }
    }
}
