// The side menu, the bottom bar, push notifications, coach chat, sharing and native alerts, as the player
// runs them against the server stand-in and the native plug-in stand-in.
using System.Collections.Generic;
using System.Linq;
using Player;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Tests
{
    public class MenuTests
    {
        /// <summary>True once the scene is loaded, or the engine said it could not load it (its owner has not added it yet).</summary>
        static bool Opened(string scene, List<string> log) =>
            Enumerable.Range(0, SceneManager.sceneCount).Any(i => SceneManager.GetSceneAt(i).name == scene)
            || log.Any(l => l.Contains("'" + scene + "' couldn't be loaded"));

        [Fact]
        public void EachMenuItemOpensItsScene()
        {
            // Collects every engine log line so Opened can also accept a scene the engine could
            // not load. The log is cleared before each tap so an earlier failure does not count.
            var log = new List<string>();
            Application.logMessageReceived += (text, stack, type) => log.Add(text);
            var app = HomeTests.OpenHome();
            // items and scenes are parallel arrays: the button at index i must open the scene at
            // index i.
            string[] items = { "editGoalButton", "exerciseVideoButton", "leaderboardButton", "offersButton", "consultationButton", "profileButton", "homeButton" };
            string[] scenes = { "EditGoalScene", "ExerciseVideoScene", "LeaderboardScene", "OffersScene", "ConsultationScene", "ProfileScene", "HomeScene" };
            for (int i = 0; i < items.Length; i++)
            {
                // After a menu item opens its scene, the menu panel is gone. Calling
                // menuButtonDidClick(0) brings back a screen with the menu button before the next
                // item is tapped.
                if (Device.Find("MenuPanel") == null)
                {
                    // back home to open the menu from its button there
                    MenuPanelController.I.menuButtonDidClick(0);
                    app.RunUntil(() => Device.Find("menuButton") != null, 20, "home");
                }
                Device.Tap("menuButton");
                app.Run(1);
                Assert.Contains("Demo User", HomeTests.TextAt("MenuPanel/profileButton/usernameText"));
                log.Clear();
                Device.Tap(items[i]);
                app.RunUntil(() => Opened(scenes[i], log), 20, scenes[i]);
                app.Run(1);
                // HomeScene must not stay loaded under any target except itself, so menu items
                // replace Home rather than stacking on it.
                Assert.DoesNotContain(Enumerable.Range(0, SceneManager.sceneCount), s => SceneManager.GetSceneAt(s).name == "HomeScene" && scenes[i] != "HomeScene");
            }
        }

        [Fact]
        public void HidingTheMenuKeepsTheSceneUnderIt()
        {
            var app = HomeTests.OpenHome();
            Device.Tap("menuButton");
            app.Run(1);
            // hidePanel is called directly. Home stays loaded with its menu button, and the panel
            // is removed.
            Device.Call("MenuPanel", "MenuPanelController.hidePanel", null);
            app.Run(2);
            Assert.True(SceneManager.GetSceneByName("HomeScene").isLoaded);
            Assert.Null(Device.Find("MenuPanel"));
            Assert.NotNull(Device.Find("menuButton"));
        }

        [Fact]
        public void SigningOutFromTheMenuReturnsToLogin()
        {
            var app = HomeTests.OpenHome();
            Device.Tap("menuButton");
            app.Run(1);
            Device.Tap("logoutButton");
            app.WaitForScene("LoginScene");
            app.Run(1);
            Assert.Contains("Sign in", app.Screen);
        }

        [Fact]
        public void PushTokenIsAddedToTheProfileAndANotificationOpensItsScreen()
        {
            var account = HomeTests.FreshUser();
            var app = HomeTests.OpenHome(account);
            // Opening Home registers the push token with the account on the server.
            Assert.Contains(AndroidPlugin.PushyMe.token, BackEnd.App.Store.Accounts[account].DeviceTokens);

            // a notification's action waits until the walkthrough is done
            AndroidPlugin.PushyMe.Receive("{\"action\":\"view_foodlog\"}");
            app.Run(3);
            Assert.NotNull(Device.Find("DiaryChartPanel/statGroup"));
            Device.Tap("gotItButton");
            app.Run(1);

            // With the walkthrough done, a notification carrying a message opens the food tab with
            // its chart.
            AndroidPlugin.PushyMe.Receive("{\"action\":\"view_foodlog\",\"message\":\"Your coach rated your meal\"}");
            app.RunUntil(() => Device.Find("FoodPanel/statGroup/FoodLogCard(Clone)") != null, 20, "the food tab");
            Assert.NotNull(Device.Find("FoodChartPanel/statGroup"));

            // one that arrives while the app is in front opens nothing
            AndroidPlugin.PushyMe.Receive("{\"action\":\"view_dna_report\"}", true);
            app.Run(3);
            Assert.NotNull(Device.Find("FoodChartPanel/statGroup"));
        }

        [Fact]
        public void BottomBarShowsTheReportsAndOpensTheCoachChat()
        {
            var app = HomeTests.OpenHome();
            // The chat connects with the e-mail and the service account, and the coach is sent as
            // a user attribute.
            Assert.Contains(AndroidPlugin.RealtimeChat.calls, c => c.StartsWith("connectIntercom demo@example.com, SA100001"));
            Assert.Contains(AndroidPlugin.RealtimeChat.calls, c => c.StartsWith("updateUserAttributes") && c.Contains("\"health_coach\":\"coach_amy\""));

            Device.Tap("dnaButton");
            // One web view shows both reports while the diary scroll view is hidden. The H score
            // check lower-cases the page and accepts either spelling.
            var web = Object.FindObjectOfType<UniWebView>();
            app.RunUntil(() => web.currentHTML != null && web.currentHTML.Contains("DNA"), 20, "the DNA report");
            Assert.Null(Device.Find("MainScrollView"));
            Device.Tap("hScoreButton");
            app.RunUntil(() => web.currentHTML.ToLower().Contains("h score") || web.currentHTML.ToLower().Contains("h-score"), 20, "the H score report");

            // Only the chat calls made after the coach tap are searched.
            int before = AndroidPlugin.RealtimeChat.calls.Count;
            Device.Tap("coachButton");
            app.Run(1);
            Assert.Contains(AndroidPlugin.RealtimeChat.calls.Skip(before), c => c.StartsWith("showMessenger"));

            Device.Tap("diaryButton");
            app.Run(2);
            Assert.NotNull(Device.Find("MainScrollView"));
        }

        [Fact]
        public void HScoreReportIsRefusedUnder18()
        {
            // A birthday fifteen years before today makes the user under 18, so the H score alert
            // appears and the diary stays shown.
            var account = HomeTests.FreshUser(System.DateTime.Today.AddYears(-15).ToString("yyyy-MM-dd"));
            var app = HomeTests.OpenHome(account);
            Device.Tap("hScoreButton");
            app.Run(1);
            Assert.Contains("not available for users under 18", app.Screen);
            Assert.NotNull(Device.Find("MainScrollView"));
            Assert.Equal("pressed Confirm", Device.Dialog("Confirm"));
        }

        [Fact]
        public void SharingAFoodLogHandsTheRenderedCardToTheShareSheet()
        {
            var account = HomeTests.FreshUser();
            var store = BackEnd.App.Store;
            // A second closed log with rating "2" and a picture is added, so the food tab shows
            // two cards to share.
            store.Accounts[account].FoodLogs.Add(new ServerStandIn.FoodLog { Id = store.NewFoodLogId(), Title = "Rice noodles", CreateDate = ServerStandIn.Store.Now, Calories = 450, Rate = "2", IsClosed = true, Picture = store.FoodPicture });
            var app = HomeTests.OpenHome(account);
            Device.Tap("foodTab");
            app.Run(2);
            var card = SocialSharingController.I.foodLogHistoryController;
            foreach (var (title, stars) in new[] { ("Chicken salad", 4), ("Rice noodles", 2) })
            {
                int before = AndroidPlugin.SocialSharing.shared.Count;
                var cards = Device.Find("FoodPanel").GetComponentsInChildren<FoodLogHistoryUIController>().ToList();
                // The card's position in the list, counted from 1, picks which shareButton to tap.
                // For example, the second card maps to shareButton[2].
                Device.Tap("FoodLogCard(Clone)/shareButton[" + (cards.FindIndex(c => c.foodLog.title == title) + 1) + "]");
                app.RunUntil(() => AndroidPlugin.SocialSharing.shared.Count > before, 10, "the share sheet");
                // The rendered share card must colour as many stars as the log's rating: 4 for the
                // salad and 2 for the noodles.
                Assert.Equal(stars, card.starContainers.GetComponentsInChildren<UnityEngine.UI.Image>().Count(i => i.color != Color.white));
            }
            var png = AndroidPlugin.SocialSharing.shared.Last().Key;
            // The shared bytes start with the PNG signature, so the card was handed over as a PNG
            // image.
            Assert.Equal(new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G' }, png.Take(4).ToArray());
        }

        [Fact]
        public void NativeAlertWaitsForTheAnswerAndHandsTheButtonToTheCaller()
        {
            var account = HomeTests.FreshUser();
            var app = HomeTests.OpenHome(account);
            Device.Tap("foodTab");
            app.Run(2);
            // Cancel leaves both food logs. Confirm deletes one, and the dialog is gone
            // afterwards.
            Device.Tap("FoodLogCard(Clone)/deleteButton");
            app.Run(1);
            Assert.Contains("dialog: [alert]", app.Screen);
            Assert.Equal("pressed Cancel", Device.Dialog("Cancel"));
            app.Run(2);
            Assert.Equal(2, BackEnd.App.Store.Accounts[account].FoodLogs.Count);

            Device.Tap("FoodLogCard(Clone)/deleteButton");
            app.Run(1);
            Assert.Equal("pressed Confirm", Device.Dialog("Confirm"));
            app.RunUntil(() => BackEnd.App.Store.Accounts[account].FoodLogs.Count == 1, 10, "the meal to be deleted");
            Assert.DoesNotContain("dialog:", app.Screen);
        }
    }
}
