// Home jobs: the sync on open, the four tabs, the history chart, logging weight (by hand and from the
// BLE scale) and the first-open walkthrough, as the player runs them against the server stand-in.
using System;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using Player;
using ServerStandIn;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    public class HomeTests
    {
        /// <summary>
        /// A per-process counter that, together with the GUID part, keeps each fresh account name
        /// unique.
        /// </summary>
        static int fresh;

        /// <summary>A new account holding a copy of the demo user's goal and history (for jobs that change them).</summary>
        internal static string FreshUser(string birthday = null)
        {
            var s = BackEnd.App.Store;
            // The store's lock is held while the demo account is copied and the new one added.
            lock (s.Lock)
            {
                var demo = s.Accounts["demo@example.com"];
                // Goal and extra data are deep-cloned and the collections rebuilt, so a job
                // changing the fresh user never changes the demo user.
                var a = new Account
                {
                    Name = "home" + (++fresh) + "-" + Guid.NewGuid().ToString("N").Substring(0, 6) + "@example.com",
                    Password = demo.Password, ServiceAccount = "SAH" + Guid.NewGuid().ToString("N").Substring(0, 8),
                    FirstName = demo.FirstName, LastName = demo.LastName, NickName = demo.NickName, Gender = demo.Gender,
                    Birthday = birthday ?? demo.Birthday, Height = demo.Height, Weight = demo.Weight, Waist = demo.Waist,
                    SelectedCoach = demo.SelectedCoach, GoalData = demo.GoalData.DeepClone().AsObject(),
                    ExtraData = demo.ExtraData.DeepClone().AsObject(), CreatedAt = demo.CreatedAt,
                    Steps = new(demo.Steps, StringComparer.Ordinal), Weights = new(demo.Weights), HScores = new(demo.HScores),
                };
                a.Email = a.Name;
                a.KitStatus.AddRange(demo.KitStatus);
                // Each lesson gets a new LessonState, so marking one complete leaves the demo's
                // untouched.
                foreach (var kv in demo.Lessons)
                    a.Lessons[kv.Key] = new LessonState { UnlockDate = kv.Value.UnlockDate, StartTime = kv.Value.StartTime, CompleteTime = kv.Value.CompleteTime, Completed = kv.Value.Completed };
                // Ids are shifted by 100000 plus 1000 per fresh user, so demo id 7 becomes 103007
                // for the third fresh user. They stay distinct while the demo's ids are below
                // 1000. Tags and comments are not copied.
                a.FoodLogs.AddRange(demo.FoodLogs.Select(f => new ServerStandIn.FoodLog { Id = f.Id + 100000 + fresh * 1000, Title = f.Title, CreateDate = f.CreateDate, Calories = f.Calories, Rate = f.Rate, IsClosed = f.IsClosed, HasUpdated = f.HasUpdated, Picture = f.Picture }));
                s.Accounts[a.Name] = a;
                return a.Name;
            }
        }

        internal static AppSession OpenHome(string account = "demo@example.com", string dataPath = null)
        {
            var app = new AppSession(dataPath);
            app.SignIn(account);
            app.WaitForScene("HomeScene");
            // Home is ready once the sync indicator is gone and the burnt text is shown.
            app.RunUntil(() => Device.Find("syncDataIndicator") == null && Device.Find("youBurntText") != null, 30, "the sync");
            app.Run(2);
            return app;
        }

        /// <summary>
        /// Null when the path or its Text is missing.
        /// </summary>
        internal static string TextAt(string path) => Device.Find(path)?.GetComponent<Text>()?.text;

        [Fact]
        public void OpeningHomeSyncsHealthFoodAndLessonsIntoEveryTab()
        {
            var account = FreshUser();
            var demo = BackEnd.App.Store.Accounts[account];
            // one meal the coach has rated and the user has not read yet, whatever earlier tests did to the seed's
            for (int i = 0; i < demo.FoodLogs.Count; i++) demo.FoodLogs[i].HasUpdated = demo.FoodLogs[i].Rate != null && i == demo.FoodLogs.FindIndex(f => f.Rate != null);
            var app = OpenHome(account);
            int points = Store.PointsOn(demo, Store.Day(DateTime.Today));
            Assert.Equal(points.ToString(), TextAt("DiaryChartPanel/statGroup/diaryPointCurrentCntText"));
            Assert.Contains("310", TextAt("foodBox/diaryFoodCaloriesCntText"));
            Assert.Equal("1/16 lessons", TextAt("lessonsBox/diaryLessonsCntText"));

            Device.Tap("foodTab");
            app.Run(2);
            Assert.Equal("310", TextAt("FoodChartPanel/statGroup/foodCalariesEatenText"));
            Assert.Equal(2, Device.Find("FoodPanel").GetComponentsInChildren<FoodLogHistoryUIController>().Length);
            Assert.Equal("1", TextAt("foodRedDot/count"));

            Device.Tap("exerciseTab");
            app.Run(2);
            Assert.NotNull(Device.Find("ExercisePanel/statGroup/exerciseDisconnectContent"));

            Device.Tap("weightTab");
            app.Run(2);
            Assert.Equal(demo.Weight.ToString("0.#"), TextAt("ScaleChartPanel/statGroup/currentWeightText"));
            // The scale panel has one bar per weight from the last 14 local days, today included.
            var since = DateTimeOffset.Now.AddDays(-13).Date;
            int recent = demo.Weights.Keys.Count(t => Store.Local(t).Date >= since);
            Assert.Equal(recent, Device.Find("ScalePanel/statGroup").GetComponentsInChildren<LogChartGroupBodyController>().Length);
        }

        [Fact]
        public void HistoryChartShowsTheServersHistoryForThePeriodWithOnlyFilledDaysHidden()
        {
            var app = OpenHome();
            Device.Tap("weightTab");
            app.Run(2);
            Device.Tap("historyButton");
            app.Run(3);
            Assert.Equal("Weight", TextAt("HomePanel/titleText"));
            var series = Device.Find("FitChart").GetComponentsInChildren<WMG_Series>(true).First();
            var nodes = series.getPoints();
            var demo = BackEnd.App.Store.Accounts["demo@example.com"];
            // The chart's x runs from 1 to 7, for six days ago through today. Only days holding a
            // real weight keep their node active.
            var realDays = Enumerable.Range(0, 7).Where(i => demo.Weights.Keys.Any(t => Store.Local(t).Date == DateTime.Today.AddDays(i - 6))).Select(i => i + 1).ToList();
            for (int k = 0; k < nodes.Count; k++)
                Assert.Equal(realDays.Contains((int)series.pointValues[k].x), nodes[k].activeSelf);
            Assert.True(nodes.Count > realDays.Count, "days without a weight between two weights are filled in");
            var xs = Enumerable.Range(0, series.pointValues.Count).Select(k => series.pointValues[k].x).ToList();
            // The filled-in points keep x ascending.
            Assert.Equal(xs.OrderBy(x => x), xs);   // the line runs from day to day

            Device.Tap("monthButton");
            app.Run(1);
            // The month view has 28 axis labels and the year view 12.
            Assert.Equal(28, Device.Find("FitChart/graph/xAxis/AxisLabels").transform.childCount);
            Device.Tap("yearButton");
            app.Run(1);
            Assert.Equal(12, Device.Find("FitChart/graph/xAxis/AxisLabels").transform.childCount);
        }

        [Fact]
        public void LoggingTodaysWeightByHandSavesItAndReloadsTheCharts()
        {
            var account = FreshUser();
            var app = OpenHome(account);
            Device.Tap("weightTab");
            app.Run(2);
            // Runs twice; neither cancel may log a weight.
            for (int opened = 1; opened < 3; opened++)   // opened and cancelled twice first
            {
                Device.Tap("logManuallyButton");
                app.Run(1);
                Device.Tap("cancelButton");
                app.Run(1);
            }
            // Counted here so exactly one weight_logged event is shown to come from the save.
            int logged = AndroidPlugin.Mixpanel.tracked.Count(e => e.Key == "weight_logged");
            Device.Tap("logManuallyButton");
            app.Run(1);
            // Taps 6, 1, dot, 8 to enter 61.8.
            foreach (var key in new[] { "key6", "key1", "keyDot", "key8" }) Device.Tap("NumberPad/" + key);
            Device.Tap("NumberPad/keyOk");
            app.RunUntil(() => Device.Find("DonePanel") != null, 10, "the done panel");
            app.RunUntil(() => TextAt("ScaleChartPanel/statGroup/currentWeightText") == "61.8", 10, "the chart's new weight");
            var a = BackEnd.App.Store.Accounts[account];
            Assert.Equal(61.8, a.Weight);
            Assert.Equal(61.8, a.Weights.Last().Value);
            // After the save, only one weight stands for today.
            Assert.Equal(1, a.Weights.Keys.Count(t => Store.Local(t).Date == DateTime.Today));
            app.RunUntil(() => Device.Find("LogWeightPanel") == null, 10, "the panel to close");
            Assert.Equal(logged + 1, AndroidPlugin.Mixpanel.tracked.Count(e => e.Key == "weight_logged"));
        }

        [Fact]
        public void NumberPadKeepsTheWeightUnderTheMaximumAndTwoDecimals()
        {
            var app = OpenHome();
            Device.Tap("weightTab");
            app.Run(2);
            Device.Tap("logManuallyButton");
            app.Run(1);
            // The 0 is refused because 350 would pass the maximum.
            foreach (var key in new[] { "key3", "key5", "key0" }) Device.Tap("NumberPad/" + key);
            Assert.Equal("35", Device.Find("weightInput").GetComponent<InputField>().text);
            // The third decimal is dropped: 35.123 stays 35.12.
            foreach (var key in new[] { "keyDot", "key1", "key2", "key3" }) Device.Tap("NumberPad/" + key);
            Assert.Equal("35.12", Device.Find("weightInput").GetComponent<InputField>().text);
            Device.Tap("cancelButton");
            app.Run(1);
            Assert.Null(Device.Find("LogWeightPanel"));
        }

        [Fact]
        public void ScaleReadingIsSubmittedAndAMissingScaleIsReported()
        {
            var account = FreshUser();
            var scale = Path.Combine(Path.GetTempPath(), "scale-" + Guid.NewGuid().ToString("N") + ".txt");
            File.WriteAllText(scale, "70.4");
            try
            {
                var app = OpenHome(account);
                Device.Tap("weightTab");
                app.Run(2);
                // The device reads the scale file when the button is tapped, so setting it after
                // Home opened is enough.
                Environment.SetEnvironmentVariable("DEVICE_SCALE_FILE", scale);
                Device.Tap("logWeightButton");
                app.RunUntil(() => TextAt("ScaleChartPanel/statGroup/currentWeightText") == "70.4", 10, "the scale's weight");
                Assert.Equal(70.4, BackEnd.App.Store.Accounts[account].Weights.Last().Value);

                // the reading can't be sent (no network): the alert once the retries are spent
                File.WriteAllText(scale, "70.1");
                // With the server unreachable, the retries take time, hence the 90-second wait.
                Environment.SetEnvironmentVariable("APP_SERVER", "http://127.0.0.1:9");
                Device.Tap("logWeightButton");
                app.RunUntil(() => app.Screen.Contains("dialog: [alert] Cannot connect to the server"), 90, "the alert");
                app.ServerUp();
                Assert.Equal("pressed Confirm", Device.Dialog("Confirm"));
                // A reading that was never sent is not stored.
                Assert.Equal(70.4, BackEnd.App.Store.Accounts[account].Weights.Last().Value);

                // With no scale file, the device reports the missing scale.
                Environment.SetEnvironmentVariable("DEVICE_SCALE_FILE", null);
                Device.Tap("logWeightButton");
                app.Run(1);
                Assert.Contains("Could not find the scale", app.Screen);
                Assert.Equal("pressed Confirm", Device.Dialog("Confirm"));
            }
            finally { Environment.SetEnvironmentVariable("DEVICE_SCALE_FILE", null); File.Delete(scale); }
        }

        [Fact]
        public void WalkthroughShowsOnTheFirstOpenOnly()
        {
            var app = OpenHome();
            Assert.NotNull(Device.Find("WalkThroughPanel/HomeTutorPanel"));
            // Jumps the tutorial to page 2 before tapping got it.
            Device.Call("HomeTutorPanel", "HomeTutorPanelController.scrollViewSelectionPageChangedEvent", "2");
            Device.Tap("gotItButton");
            app.Run(2);
            Assert.Null(Device.Find("WalkThroughPanel"));

            // A new session on the same data path keeps the first open's saved state, so the
            // walkthrough stays hidden.
            var again = new AppSession(app.dataPath);
            again.WaitForScene("HomeScene");
            again.Run(3);
            Assert.Null(Device.Find("WalkThroughPanel"));
        }
    }
}
