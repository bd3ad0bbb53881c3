// Profile, settings and offers jobs: personal information, language, password, leaderboard, selfie;
// the settings' units, nickname, about and sign-out; the offers list; against the server stand-in.
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json.Nodes;
using Player;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Tests for the profile, settings and offers scenes; each test seeds its own server account
    /// and then checks both the screen and that account object.
    /// </summary>
    public class ProfileTests
    {
        /// <summary>A new account on the server, seeded as the demo account is (profile, goal, coach, report), with its own e-mail.</summary>
        static ServerStandIn.Account FreshAccount(string phone = "+852 91234567")
        {
            // The first entry of data/accounts.json is the template for every fresh account.
            var seed = JsonNode.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "data", "accounts.json"))).AsArray()[0].AsObject();
            var name = "profile" + Guid.NewGuid().ToString("N").Substring(0, 8) + "@example.com";
            seed["account"] = name;
            seed["email"] = name;
            seed["phone"] = phone;
            // Removing serviceAccount and kit and replacing the food logs with an empty array
            // means the copy does not share these with the template account.
            seed.Remove("serviceAccount");
            seed.Remove("kit");
            seed["foodLogs"] = new JsonArray();
            // Seed is an instance method that is not public, so reflection calls it; if it were
            // renamed, GetMethod would return null and Invoke would throw a
            // NullReferenceException.
            typeof(ServerStandIn.Store).GetMethod("Seed", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(BackEnd.App.Store, new object[] { seed });
            // Returns the store's own Account object, so tests can read server-side changes
            // directly from it after UI steps.
            return BackEnd.App.Store.Accounts[name];
        }

        static AppSession Open(ServerStandIn.Account account, string scene)
        {
            // Signs in with the seeded password and opens the requested scene through
            // FoodLogTests' helpers.
            var app = FoodLogTests.SignedIn(account.Name, "Demo1234!");
            FoodLogTests.Open(app, scene);
            return app;
        }

        /// <summary>
        /// Reads the text of the first InputField found under the given path.
        /// </summary>
        static string Input(string path) => Device.Find(path).GetComponentInChildren<InputField>().text;

        [Fact]
        public void EditPersonalInformationAndSaveIt()
        {
            var account = FreshAccount();
            var app = Open(account, "ProfileScene");
            Device.Tap("personalInformationButton");
            app.Run(2);
            // The stored phone "+852 91234567" is shown split into a country-code dropdown and the
            // local number.
            Assert.Equal("91234567", Input("content/phone"));
            Assert.Contains("phone/countryCode  [dropdown] \"+852\"", app.Screen);

            // A weight of 5000 is over the 250 limit, so the save is refused and the account keeps
            // its seeded weight of 62.5.
            Device.Type("content/weight/input", "5000");
            Device.Tap("ProfileSceneManager/saveButton");
            app.Run(2);
            Assert.Contains("weight/errorMessageLabel  \"The value must be at most 250.\"", app.Screen);
            Assert.Equal(62.5, account.Weight);

            Device.Type("content/firstName/input", "Dana");
            Device.Type("content/weight/input", "60.5");
            Device.Tap("female");
            Device.Tap("ProfileSceneManager/saveButton");
            app.RunUntil(() => app.Screen.Contains("SuccessPanel/Text  \"Success\""), 20, "the success panel");
            Assert.Equal("Dana", account.FirstName);
            Assert.Equal(60.5, account.Weight);
            // A saved weight is also added as the newest entry in the account's weight history.
            Assert.Equal(60.5, account.Weights.Last().Value);
            // The phone, saved back from its two split fields, is stored in the same combined form
            // as before.
            Assert.Equal("+852 91234567", account.Phone);
        }

        [Fact]
        public void PersonalInformationOpensForAnAccountWithoutPhone()
        {
            // An account with an empty phone still opens the page, with the other fields filled
            // and the phone field empty.
            var app = Open(FreshAccount(phone: ""), "ProfileScene");
            Device.Tap("personalInformationButton");
            app.Run(2);
            Assert.Equal("Demo", Input("content/firstName"));
            Assert.Equal("", Input("content/phone"));
            Assert.Equal("165", Input("content/height"));
        }

        [Fact]
        public void ChooseTheAppLanguage()
        {
            var app = Open(FreshAccount(), "ProfileScene");
            Device.Tap("languageButton");
            app.Run(2);
            Assert.Contains("LanguageCell(Clone)/button/languageText  \"繁體中文\"", app.Screen);
            Device.Tap("LanguageCell(Clone)/button[2]");
            // Waits up to 20 seconds for the profile's labels to be redrawn in Traditional Chinese
            // after the third language cell is tapped.
            app.RunUntil(() => app.Screen.Contains("personalInformationButton/Text  \"個人資料\""), 20, "the strings in Traditional Chinese");
            Assert.Equal(AppLanguage.TraditionalChinese, LocalizationManager.I.currentLanguage);
        }

        [Fact]
        public void ChangeThePasswordTheServerChecksTheCurrentOne()
        {
            var account = FreshAccount();
            var app = Open(account, "ProfileScene");
            Device.Tap("changePasswordButton");
            app.Run(2);
            Device.Type("currentPassword/input", "Demo1234!");
            Device.Type("newPassword/input", "short");
            Device.Type("confirmNewPassword/input", "other");
            Device.Tap("changeButton");
            app.Run(1);
            var screen = app.Screen;
            // A new password that is too short and a confirmation that does not match both get
            // error text from the page's own checks.
            Assert.Contains("newPassword/errMsgText  \"", screen);
            Assert.Contains("confirmNewPassword/errMsgText  \"", screen);

            Device.Type("currentPassword/input", "Wrong1234!");
            Device.Type("newPassword/input", "Better1234!");
            Device.Type("confirmNewPassword/input", "Better1234!");
            Device.Tap("changeButton");
            // A wrong current password gets as far as the server, which refuses it, and the stored
            // password stays unchanged.
            app.RunUntil(() => app.Screen.Contains("dialog: [alert] The current password is not correct."), 20, "the refusal");
            Assert.Equal("Demo1234!", account.Password);
            // Retry brings the refusal dialog up again; Back closes it, and the page is opened
            // once more for the correct attempt.
            Device.Dialog("Retry");
            app.RunUntil(() => app.Screen.Contains("dialog: "), 20, "the refusal");
            Device.Dialog("Back");
            Device.Tap("changePasswordButton");
            app.Run(2);

            Device.Type("currentPassword/input", "Demo1234!");
            Device.Type("newPassword/input", "Better1234!");
            Device.Type("confirmNewPassword/input", "Better1234!");
            Device.Tap("changeButton");
            app.RunUntil(() => app.Screen.Contains("SuccessPanel/Text  \"Success\""), 20, "the success panel");
            // PasswordMatches compares the stored value with the plain text, so the test does not
            // compare the two strings directly.
            Assert.True(ServerStandIn.Store.PasswordMatches(account.Password, "Better1234!"));
        }

        [Fact]
        public void AWrongPasswordAfterThreeVisitsIsToldOnceAndTheMenuLeadsOut()
        {
            var app = Open(FreshAccount(), "ProfileScene");
            // Opens the change-password page three times and backs out after the first two, so the
            // attempt happens on a page opened for the third time.
            for (int visit = 1; visit <= 3; visit++)
            {
                Device.Tap("changePasswordButton");
                app.Run(2);
                if (visit < 3) { Assert.StartsWith("tapped", Device.Tap("ProfileSceneManager/backButton")); app.Run(2); }
            }
            Device.Type("currentPassword/input", "Wrong1234!");
            Device.Type("newPassword/input", "Better1234!");
            Device.Type("confirmNewPassword/input", "Better1234!");
            Device.Tap("changeButton");
            app.RunUntil(() => app.Screen.Contains("dialog: "), 20, "the refusal");
            app.Run(1);
            // The refusal must appear as exactly one dialog line on the screen.
            Assert.Single(app.Screen.Split('\n'), l => l.StartsWith("dialog: "));
            Device.Dialog("Back");
            app.Run(2);
            // After the dialog closes, the menu still leads to Home, and ProfileScene must be
            // unloaded once Home is found.
            Assert.StartsWith("tapped", Device.Tap("ProfileSceneManager/rootContainer/menuButton"));
            app.Run(1);
            Device.Tap("homeButton");
            app.RunUntil(() => !SceneManager.GetSceneByName("ProfileScene").isLoaded && Device.Find("HomeSceneManager") != null, 20, "Home");
        }

        [Fact]
        public void LeaderboardToggleAndTermsLink()
        {
            var account = FreshAccount();
            var app = Open(account, "ProfileScene");
            // Monitor.Enter on the store's lock holds the server's reply to the toggle; the lock
            // is released on this same thread once another page has started to slide in, so the
            // reply arrives during the transition.
            System.Threading.Monitor.Enter(BackEnd.App.Store.Lock);   // the server holds its answer
            Device.Tap("leaderboardToggle/toggleBtn");
            app.Run(0.5f);
            Device.Tap("personalInformationButton");   // another page slides in as the answer comes
            System.Threading.Monitor.Exit(BackEnd.App.Store.Lock);
            app.Run(3);
            // Turning the toggle off leaves 0 on the server and false on the client.
            Assert.Equal(0, account.ParticipateLeaderboard);
            Assert.False(User.I.isParticipateLeaderboard);
            Assert.Null(Device.Find("ProfileIndexPanel/personalInformationButton"));   // the slide ended
            Device.Tap("ProfileSceneManager/backButton");
            app.Run(1);
            Device.Tap("termsButton");
            // Application.openedURLs records every URL the app opens, and the terms button adds
            // the terms page as the last one.
            Assert.Equal("https://www.dnaservice.example/terms", Application.openedURLs.Last());
        }

        [Fact]
        public void TakeASelfieFromTheAlbumAndUploadIt()
        {
            // DEVICE_ALBUM_PICTURE points the device's album at the bundled avatar image, which
            // the album button then picks.
            Environment.SetEnvironmentVariable("DEVICE_ALBUM_PICTURE", Path.Combine(AppContext.BaseDirectory, "data", "avatar.png"));
            var account = FreshAccount();
            var app = Open(account, "ProfileScene");
            Device.Tap("selfieButton");
            app.RunUntil(() => SceneManager.GetSceneByName("SelfieScene").isLoaded, 20, "SelfieScene");
            app.Run(1);
            Device.Tap("SelfieSceneManager/CameraPreviewPanel/albumButton");
            app.Run(2);
            Device.Tap("SubmitProfilePicPanel/submitButton");
            app.RunUntil(() => !SceneManager.GetSceneByName("SelfieScene").isLoaded, 20, "the selfie scene to close");
            // An upload raises the image version from 0 to 1, and the client's image URL ends with
            // the matching ?v=1 query.
            Assert.Equal(1, account.ProfileImageVersion);
            Assert.NotNull(account.ProfileImage);
            Assert.EndsWith("?v=1", User.I.profileImageUrl);
        }

        [Fact]
        public void SettingsSwitchUnitsAndChangeTheNickname()
        {
            var account = FreshAccount();
            var app = Open(account, "SettingsScene");
            Device.Tap("UnitOfMeasure/button");
            app.Run(2);
            Device.Tap("pound/button");
            Device.Tap("inch/button");
            // Picking a unit changes the client's setting right away, before the page is left.
            Assert.Equal(WeightUnitType.lbs, User.I.SelectedWeightUnit);
            Assert.Equal(HeightUnitType.inch, User.I.SelectedHeightUnit);
            Device.Tap("SettingsSceneManager/backButton");
            app.Run(2);

            Device.Tap("ChangeNickname/button");
            app.Run(2);
            Device.Type("newNameInput", "Dee");
            Device.Tap("SettingChangeNicknamePanel/saveButton");
            app.RunUntil(() => app.Screen.Contains("SettingChangeNicknamePanel/SuccessPanel/Text"), 20, "the success panel");
            // The new nickname is saved to the server account.
            Assert.Equal("Dee", account.NickName);
        }

        [Fact]
        public void SettingsChangeThePassword()
        {
            var account = FreshAccount();
            var app = Open(account, "SettingsScene");
            Device.Tap("ChangePassword/button");
            app.Run(2);
            Device.Type("currentPassword/input", "Demo1234!");
            Device.Type("newPassword/input", "Newer1234!");
            Device.Type("confirmNewPassword/input", "Newer1234!");
            Device.Tap("SettingChangePwPanel/saveButton");
            app.RunUntil(() => app.Screen.Contains("SettingChangePwPanel/SuccessPanel/Text"), 20, "the success panel");
            // The password change from settings is checked against the stored value with the same
            // matcher as in the profile test.
            Assert.True(ServerStandIn.Store.PasswordMatches(account.Password, "Newer1234!"));
        }

        [Fact]
        public void SettingsAboutShowsTheVersionAndOpensTheFaqInTheWebView()
        {
            var app = Open(FreshAccount(), "SettingsScene");
            Device.Tap("AboutMyDNA/button");
            app.Run(2);
            Assert.Contains("SettingAboutPanel/versionText  \"Version1.0.0\"", app.Screen);
            Assert.Contains("SettingAboutPanel/contactUsEmailText  \"care@support.example\"", app.Screen);
            Device.Tap("Phone/button");
            // The phone button opens a tel: URL, recorded like the other opened links.
            Assert.Equal("tel://6500000000", Application.openedURLs.Last());
            Device.Tap("FAQ/button");
            app.RunUntil(() => app.Screen.Contains("webView  [web view] \"Frequently asked questions"), 20, "the FAQ page");
            Device.Tap("closeButton");
            app.Run(1);
            // Closing the web view removes the FAQ text from the screen.
            Assert.DoesNotContain("Frequently asked questions", app.Screen);
        }

        [Fact]
        public void SettingsShowTheTutorialAgainAndSignOut()
        {
            var app = Open(FreshAccount(), "SettingsScene");
            Device.Tap("ShowTutorial/button");
            app.Run(2);
            // Show Tutorial sets the client's tutorial flag and closes SettingsScene, so the scene
            // is opened again for sign-out.
            Assert.True(User.I.shouldShowTutorPanel);
            Assert.False(SceneManager.GetSceneByName("SettingsScene").isLoaded);
            FoodLogTests.Open(app, "SettingsScene");
            Device.Tap("LogOut/button");
            app.WaitForScene("LoginScene");
            // Signing out ends on LoginScene with the client no longer signed in.
            Assert.False(User.I.isLogined);
        }

        [Fact]
        public void OffersListAndOneOffersContent()
        {
            var app = Open(FreshAccount(), "OffersScene");
            Assert.Contains("offer1/titleText  \"20% off a DNA kit for a friend\"", app.Screen);
            Device.Tap("offer1/button");
            app.Run(2);
            // Opening the first offer shows its redeem code, and a back button leads back to the
            // list.
            Assert.Contains("OfferContentPanel/redeemCode  \"FRIEND20\"", app.Screen);
            Assert.Contains("OffersSceneManager/backButton  [button]", app.Screen);
            Device.Tap("websiteButton");
            Assert.Equal("https://www.healthapp.example/offers/friend", Application.openedURLs.Last());
        }

        [Fact]
        public void SettingsChooseTheLanguage()
        {
            var app = Open(FreshAccount(), "SettingsScene");
            Device.Tap("Language/button");
            app.Run(2);
            // The fourth language cell is Simplified Chinese, as the redrawn settings label and
            // the current language both show.
            Device.Tap("SettingLanguagePanel/languageContainer/LanguageCell(Clone)/button[3]");
            app.RunUntil(() => app.Screen.Contains("ChangePassword/button/Text  \"更改密码\""), 20, "the strings in Simplified Chinese");
            Assert.Equal(AppLanguage.SimplifiedChinese, LocalizationManager.I.currentLanguage);
        }
    }
}
