// Steps and fitness trackers: StepsTrackerScene from Home's exercise tab (Google Fit through the native
// plug-in stand-in, Validic trackers through the server stand-in), and the steps reaching Home and the server.
using System;
using System.IO;
using System.Linq;
using Player;
using ServerStandIn;
using UnityEngine.SceneManagement;
using Xunit;

namespace Tests
{
    public class TrackerTests
    {
        /// <summary>Home of a fresh user, the exercise tab, "connect": StepsTrackerScene on top, its list loaded.</summary>
        static AppSession OpenTrackers(out string account, string stepsFile = null)
        {
            // Set before the user and the session are created, so the app sees the file, or no
            // file when null, from its start.
            Environment.SetEnvironmentVariable("DEVICE_STEPS_FILE", stepsFile);
            account = HomeTests.FreshUser();
            var app = HomeTests.OpenHome(account);
            Device.Tap("exerciseTab");
            app.Run(2);
            Device.Tap("connectButton");
            // The first row clone marks the list as loaded, and one more second follows before
            // callers read it.
            app.RunUntil(() => Device.Find("SettingTrackerPrefab(Clone)") != null, 60, "the tracker list");
            app.Run(1);
            return app;
        }

        /// <summary>
        /// Counts the screen lines that hold the path. This is used to catch a list showing its
        /// rows more than once.
        /// </summary>
        static int Count(string screen, string path) => screen.Split('\n').Count(l => l.Contains(path));

        /// <summary>
        /// StepsTrackerScene closing is detected by its leaving the loaded scenes.
        /// </summary>
        static bool TrackerSceneOpen => Enumerable.Range(0, SceneManager.sceneCount).Any(i => SceneManager.GetSceneAt(i).name == "StepsTrackerScene");

        /// <summary>A tap on a tracker's row (the rows are clones of one prefab, alike in name).</summary>
        static void TapTracker(string name) =>
            Assert.True(UnityEngine.EventSystems.Pointer.Tap(UnityEngine.Object.FindObjectsOfType<ProfileTrackerCell>().First(c => c.tracker?.name == name).gameObject));

        /// <summary>
        /// Finds the Home row whose dateText reads the day and returns its sibling valueText. While
        /// no such row exists it returns null, which lets RunUntil keep polling.
        /// </summary>
        static string Row(string day) =>
            UnityEngine.Object.FindObjectsOfType<UnityEngine.UI.Text>().FirstOrDefault(t => t.name == "dateText" && t.text == day)?.transform.parent.Find("valueText").GetComponent<UnityEngine.UI.Text>().text;

        [Fact]
        public void ConnectingFitbitGoesThroughItsSyncPageAndItsStepsReachHomeAndTheServer()
        {
            var app = OpenTrackers(out var account);
            Assert.Contains("trackerContainer/SettingTrackerPrefab(Clone)/title  \"Fitbit\"", app.Screen);
            // A fresh user's status reads "Connected to " with no tracker name after it.
            Assert.Contains("\"Connected to \"", app.Screen);

            TapTracker("Fitbit");
            app.RunUntil(() => Device.Find("ConnectedTrackerPanel/doneButton") != null, 60, "the connected page");
            Assert.Equal(StepTracker.Validic, User.I.SelectedStepTracker);
            Assert.Equal("fitbit", User.I.SelectedValidicStepTracker.subname);
            Assert.Contains(BackEnd.App.Store.ValidicUsers.Values, u => u.Id == User.I.ValidicUserId && u.Synced.Contains("fitbit"));

            Device.Tap("ConnectedTrackerPanel/doneButton");
            app.RunUntil(() => !TrackerSceneOpen, 30, "the tracker scene to close");
            // the stand-in's Validic routine for yesterday, as its page gives it
            var user = BackEnd.App.Store.ValidicUsers.Values.First(u => u.Id == User.I.ValidicUserId);
            int fitbit = 3000 + Store.StableHash("fitbit" + Store.Day(DateTime.Today.AddDays(-1)) + user.Uid) % 9000;
            app.RunUntil(() => Row("Yesterday") == fitbit.ToString("N0"), 30, "Fitbit's steps on Home");
            app.RunUntil(() => BackEnd.App.Store.Accounts[account].Steps[Store.Day(DateTime.Today.AddDays(-1))] == fitbit, 30, "the steps on the server");
        }

        [Fact]
        public void TheProfileOpensTheTrackersAndDoneReturnsToIt()
        {
            var app = HomeTests.OpenHome(HomeTests.FreshUser());
            Device.Tap("menuButton");
            app.Run(1);
            Device.Tap("profileButton");
            app.RunUntil(() => Device.Find("activityTrackingButton") != null, 20, "the profile");
            Device.Tap("activityTrackingButton");
            app.RunUntil(() => Device.Find("SettingTrackerPrefab(Clone)") != null, 60, "the tracker list");
            // Reached from the profile, the list has no skip button.
            Assert.Null(Device.Find("skipButton"));

            TapTracker("Garmin Connect");
            app.RunUntil(() => Device.Find("ConnectedTrackerPanel/doneButton") != null, 60, "the connected page");
            Assert.Contains(BackEnd.App.Store.ValidicUsers.Values, u => u.Id == User.I.ValidicUserId && u.Synced.Contains(User.I.SelectedValidicStepTracker.subname));
            Device.Tap("ConnectedTrackerPanel/doneButton");
            app.RunUntil(() => !TrackerSceneOpen, 30, "the tracker scene to close");
            app.Run(1);
            // After the tracker scene closes, ProfileScene is still loaded underneath it.
            Assert.True(SceneManager.GetSceneByName("ProfileScene").isLoaded);
            Assert.Contains("activityTrackingButton/Text  \"Activity tracking\"", app.Screen);
        }

        [Fact]
        public void GoogleFitStepsReachHomeAndTheServer()
        {
            var steps = Path.GetTempFileName();
            // Each line is "yyyy-MM-dd count": 6400 for yesterday and 2100 for today.
            File.WriteAllText(steps, DateTime.Today.AddDays(-1).ToString("yyyy-MM-dd") + " 6400\n" + DateTime.Today.ToString("yyyy-MM-dd") + " 2100\n");
            var app = OpenTrackers(out var account, steps);
            // defaultCell is the Google Fit row, and it asks for confirmation before switching.
            Device.Tap("defaultCell");
            app.Run(1);
            Assert.Contains("dialog: [alert] Use Google Fit as your steps source?", app.Screen);
            Device.Dialog(LocalizationManager.I.getVal("confirm"));
            app.RunUntil(() => Device.Find("ConnectedTrackerPanel/doneButton") != null, 30, "the connected page");
            Assert.Equal(StepTracker.DefaultHealth, User.I.SelectedStepTracker);

            Device.Tap("ConnectedTrackerPanel/doneButton");
            // Home shows the counts in N0 form, so 6400 appears as "6,400".
            app.RunUntil(() => !TrackerSceneOpen && Row("Yesterday") == "6,400", 30, "Google Fit's steps on Home");
            Assert.Equal("2,100", Row("Today"));
            // TryGetValue lets the wait poll while the day is not stored yet, where the indexer
            // would throw.
            app.RunUntil(() => BackEnd.App.Store.Accounts[account].Steps.TryGetValue(Store.Day(DateTime.Today.AddDays(-1)), out var n) && n == 6400, 30, "the steps on the server");
            Assert.Equal(2100, BackEnd.App.Store.Accounts[account].Steps[Store.Day(DateTime.Today)]);
        }

        [Fact]
        public void WithoutGoogleFitTheUserIsToldToInstallIt()
        {
            // With no steps file, confirming Google Fit ends in the not-installed alert and the
            // source stays None.
            var app = OpenTrackers(out _);
            Device.Tap("defaultCell");
            app.Run(1);
            Device.Dialog(LocalizationManager.I.getVal("confirm"));
            app.Run(2);
            Assert.Contains("dialog: [alert] " + LocalizationManager.I.getVal("googleFitNotInstalled"), app.Screen);
            Assert.Equal(StepTracker.None, User.I.SelectedStepTracker);
            Assert.Null(Device.Find("ConnectedTrackerPanel/doneButton"));
        }

        [Fact]
        public void AValidicUserWithoutAnIdIsOnlyAFailure()
        {
            var app = HomeTests.OpenHome(HomeTests.FreshUser());
            var uid = UnityEngine.SystemInfo.deviceUniqueIdentifier;
            // Puts an entry for this device, keyed by its unique identifier but holding no id, so
            // the connect flow meets a user without an id.
            BackEnd.App.Store.ValidicUsers[uid] = (null, uid, Store.NewToken(), new System.Collections.Generic.HashSet<string>(), Store.Now);
            Device.Tap("exerciseTab");
            app.Run(2);
            Device.Tap("connectButton");
            app.RunUntil(() => app.Screen.Contains("dialog: [alert] " + LocalizationManager.I.getVal("failGetValidicId")), 30, "the failure");
            app.Run(2);
            // Only the id failure is shown, with no account-creation failure after it.
            Assert.DoesNotContain(LocalizationManager.I.getVal("failCreateValidicAccount"), app.Screen);
        }

        [Fact]
        public void DisconnectingATrackerCallsItsUnsyncPage()
        {
            var app = OpenTrackers(out _);
            TapTracker("Misfit");
            app.RunUntil(() => Device.Find("ConnectedTrackerPanel/doneButton") != null, 60, "the connected page");
            Device.Tap("ConnectedTrackerPanel/doneButton");
            app.RunUntil(() => !TrackerSceneOpen, 30, "the tracker scene to close");

            // the exercise tab now shows the steps; the profile's tracker setting opens the scene again
            SceneManager.LoadSceneAsync("StepsTrackerScene", LoadSceneMode.Additive);
            // The reopened scene shows the tracker as connected.
            app.RunUntil(() => app.Screen.Contains("\"Connected to Misfit\""), 30, "Misfit connected");
            TapTracker("Misfit");
            app.Run(1);
            // Tapping an already connected tracker asks to disconnect it, not to connect it.
            Assert.Contains("dialog: [alert] Disconnect Misfit?", app.Screen);
            Device.Dialog(LocalizationManager.I.getVal("confirm"));
            app.Run(3);
            Assert.Contains("dialog: [alert] Misfit has been disconnected.", app.Screen);
            Assert.DoesNotContain(BackEnd.App.Store.ValidicUsers.Values, u => u.Id == User.I.ValidicUserId && u.Synced.Contains("misfit"));
            Assert.Equal(StepTracker.None, User.I.SelectedStepTracker);
        }
    

        /// <summary>SettingsScene over Home, as the code's loader would load it, on its tracker panel.</summary>
        static AppSession OpenSettingsTrackers(string stepsFile = null)
        {
            // Set before the session is created, as in OpenTrackers.
            Environment.SetEnvironmentVariable("DEVICE_STEPS_FILE", stepsFile);
            var app = HomeTests.OpenHome(HomeTests.FreshUser());
            FoodLogTests.Open(app, "SettingsScene");
            Device.Tap("Tracker/button");
            // Loading is done once the loading panel is gone and the Validic access token is set.
            app.RunUntil(() => Device.Find("SettingFitnessTrackerPanel/loadingPanel") == null && User.I.ValidicUserAccessToken != null, 60, "the tracker list");
            app.Run(1);
            return app;
        }

        [Fact]
        public void SettingsConnectATrackerAndSwitchTheSource()
        {
            var steps = Path.GetTempFileName();
            File.WriteAllText(steps, DateTime.Today.ToString("yyyy-MM-dd") + " 2100\n");
            var app = OpenSettingsTrackers(steps);
            Assert.Contains("defaultCell/title  \"Google Fit\"", app.Screen);
            // Before any connection, only the Google Fit row is listed, with no tracker clones.
            Assert.Null(Device.Find("SettingFitnessTrackerPanel/trackerContainer/SettingTrackerPrefab(Clone)"));

            // Google Fit becomes the source
            Device.Tap("defaultCell");
            app.Run(1);
            Device.Dialog(LocalizationManager.I.getVal("confirm"));
            app.Run(2);
            Assert.Equal(StepTracker.DefaultHealth, User.I.SelectedStepTracker);
            // The tick under defaultCell marks Google Fit as the chosen source.
            Assert.NotNull(Device.Find("defaultCell/tick"));

            // manage: Fitbit through its sync page, back to the list, which now holds it
            Device.Tap("manageButton");
            app.RunUntil(() => Device.Find("SettingFitnessManageTrackerPanel/trackerContainer/SettingTrackerPrefab(Clone)") != null, 20, "the Validic trackers");
            // The rows share one prefab name, so the tap targets a cell by its tracker's name.
            Assert.True(UnityEngine.EventSystems.Pointer.Tap(UnityEngine.Object.FindObjectsOfType<SettingTrackerCell>().First(c => c.tracker?.name == "Fitbit").gameObject));
            // After the sync page, the app returns to the first panel, which now holds the
            // connected tracker.
            app.RunUntil(() => Device.Find("SettingFitnessTrackerPanel/trackerContainer/SettingTrackerPrefab(Clone)") != null, 60, "the connected tracker in the list");
            Assert.Contains(BackEnd.App.Store.ValidicUsers.Values, u => u.Id == User.I.ValidicUserId && u.Synced.Contains("fitbit"));
            Assert.Contains("SettingFitnessTrackerPanel/trackerContainer/SettingTrackerPrefab(Clone)/title  \"Fitbit\"", app.Screen);

            // manage and back once more: each list shows its rows once
            Device.Tap("manageButton");
            app.RunUntil(() => Device.Find("SettingFitnessManageTrackerPanel/trackerContainer/SettingTrackerPrefab(Clone)") != null, 20, "the Validic trackers again");
            // Three rows in the manage list after reopening it, so opening it again did not add
            // copies.
            Assert.Equal(3, Count(app.Screen, "SettingFitnessManageTrackerPanel/trackerContainer/SettingTrackerPrefab(Clone)/title"));
            Device.Tap("SettingsSceneManager/backButton");
            app.RunUntil(() => Device.Find("SettingFitnessTrackerPanel/loadingPanel") == null && Device.Find("SettingFitnessTrackerPanel/trackerContainer/SettingTrackerPrefab(Clone)") != null, 20, "the list again");
            app.Run(1);
            // One row for the one connected tracker after coming back.
            Assert.Equal(1, Count(app.Screen, "SettingFitnessTrackerPanel/trackerContainer/SettingTrackerPrefab(Clone)/title"));

            // choosing Fitbit records it as the Validic tracker (the code stops there: Google Fit stays the source)
            Device.Tap("SettingFitnessTrackerPanel/trackerContainer/SettingTrackerPrefab(Clone)");
            app.Run(1);
            Assert.Contains("dialog: [alert] Use Fitbit as your steps source?", app.Screen);
            Device.Dialog(LocalizationManager.I.getVal("confirm"));
            app.Run(1);
            Assert.Equal("fitbit", User.I.SelectedValidicStepTracker.subname);
        }

        [Fact]
        public void AnAppWithoutItsExcerptsHasNoneOfAnotherFieldsText()
        {
            var misfit = BackEnd.App.Store.ValidicApps.First(a => (string)a["subname"] == "misfit").AsObject();
            var excerpt = (string)misfit["excerpt"];
            misfit.Remove("excerpt");
            misfit.Remove("extra_excerpt");
            try
            {
                var app = OpenSettingsTrackers();
                Device.Tap("manageButton");
                app.RunUntil(() => Device.Find("SettingFitnessManageTrackerPanel/trackerContainer/SettingTrackerPrefab(Clone)") != null, 20, "the Validic trackers");
                var cell = UnityEngine.Object.FindObjectsOfType<SettingTrackerCell>().First(c => c.tracker?.name == "Misfit");
                // The assertion message shows whatever text is there if the check fails.
                Assert.True(string.IsNullOrEmpty(cell.description.text), cell.description.text);
                // The tracker itself must also have no extra excerpt, not one taken from another
                // field.
                Assert.Null(cell.tracker.extra_excerpt);
            }
            finally
            {
                misfit["excerpt"] = excerpt;
                misfit["extra_excerpt"] = "";
            }
        }

        [Fact]
        public void FitnessTrackerSceneShowsItsPanelAndItsButtonsDoNothing()
        {
            var app = HomeTests.OpenHome();
            FoodLogTests.Open(app, "FitnessTrackerScene");
            Assert.Contains("HomeTrackerPanel/connectToHealthBox/Text  \"Google Fit\"", app.Screen);
            // Tapping both buttons leaves the panel as it was, with addDeviceButton still shown
            // and the status text still empty.
            Device.Tap("connectToHealthBox");
            Device.Tap("addDeviceButton");
            app.Run(1);
            Assert.Contains("HomeTrackerPanel/addDeviceButton", app.Screen);
            Assert.Equal("", Device.Find("connectToHealthStatusText").GetComponent<UnityEngine.UI.Text>().text);
        }
    }
}
