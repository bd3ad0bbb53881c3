// History jobs: the weight tab's history button opens HistoryDetailScene over Home; its food, exercise and
// weight diaries show the server's history for the seeded user; back returns to Home.
using System;
using System.Linq;
using Player;
using ServerStandIn;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    public class HistoryTests
    {
        /// <summary>
        /// Opens Home, the weight tab's history button, then the diary tab named; with null the
        /// history stays on the diary it opens on.
        /// </summary>
        static AppSession OpenHistory(string diaryButton = null, string account = "demo@example.com")
        {
            var app = HomeTests.OpenHome(account);
            Device.Tap("weightTab");
            app.Run(2);
            Device.Tap("weightHistoryButton");
            app.RunUntil(() => Device.Find("LogHistorySceneManager") != null, 10, "the history scene");
            app.Run(1);
            if (diaryButton != null)
            {
                Device.Tap("SelectionBar/" + diaryButton);
                app.Run(2);
            }
            return app;
        }

        /// <summary>
        /// Collects the text of the given child in each cloned row under the panel's data listing,
        /// in hierarchy order.
        /// </summary>
        static string[] Texts(string panel, string row, string child)
            => Device.Find(panel + "/dataListing").GetComponentsInChildren<Transform>().Where(t => t.name == row + "(Clone)")
                .Select(t => t.Find(child).GetComponent<Text>().text).ToArray();

        [Fact]
        public void WeightDiaryListsEveryWeightFromTheFirstOneAndTheWeeksChange()
        {
            OpenHistory("weightButton");
            Assert.StartsWith("Weight diary", HomeTests.TextAt("topBar/titleText"));
            // The server's weights are grouped by local day, keeping the first weight of each day.
            var weights = BackEnd.App.Store.Accounts["demo@example.com"].Weights
                .GroupBy(kv => Store.Local(kv.Key).Date).Select(g => (day: g.Key, kg: g.First().Value)).ToList();
            var dates = Texts("WeightPanel", "WeightHistoryRow", "date");
            // Rows run newest first, with today shown as "Today" and other days as day/month.
            Assert.Equal(weights.Select(w => w.day == DateTime.Today ? "Today" : w.day.ToString("d/M")).Reverse(), dates);
            // The last row is the first weight ever logged; the size markup is stripped before
            // comparing.
            Assert.Equal(weights.First().kg.ToString("0.#") + " kg", Texts("WeightPanel", "WeightHistoryRow", "description").Last().Replace("<size=80>", "").Replace("</size>", ""));
            var week = weights.Where(w => w.day > DateTime.Today.AddDays(-7)).ToList();
            // The week's change is the gap between the last and first weight of the past seven
            // days, as a positive number.
            Assert.Equal("<size=60>" + Math.Abs(week.Last().kg - week.First().kg).ToString("0.#") + "</size> kg", HomeTests.TextAt("weightChangeWeekText"));
        }

        [Fact]
        public void WeightDiaryPutsAWeightOnItsLocalDayAndDrawsItOnceWhenShownAgain()
        {
            // a device 12 hours behind UTC: a weight at 23:00 is on the next day in UTC
            var zone = Environment.GetEnvironmentVariable("TZ");
            // Etc/GMT+12 is twelve hours behind UTC; the cache is cleared so local time is read
            // again with the new zone.
            Environment.SetEnvironmentVariable("TZ", "Etc/GMT+12");
            TimeZoneInfo.ClearCachedData();
            try
            {
                var account = HomeTests.FreshUser();
                var weights = BackEnd.App.Store.Accounts[account].Weights;
                // A weight at 23:00 local three days ago falls on the next UTC day but must be
                // listed on its local day.
                weights[Store.Unix(DateTime.Today.AddDays(-3).AddHours(23))] = 61.2;
                var app = OpenHistory("weightButton", account);
                var days = weights.GroupBy(kv => Store.Local(kv.Key).Date).Select(g => g.Key == DateTime.Today ? "Today" : g.Key.ToString("d/M"));
                Assert.Equal(days.Reverse(), Texts("WeightPanel", "WeightHistoryRow", "date"));

                Device.Tap("SelectionBar/foodButton");
                app.Run(2);
                Device.Tap("SelectionBar/weightButton");
                app.Run(2);
                // After switching tabs and back, the graph must hold only the weight and goal
                // series, not a second copy.
                Assert.Equal(2, Device.Find("WeightPanel/graph").GetComponentsInChildren<WMG_Series>(true).Length);   // the weights and the goal
            }
            finally
            {
                // The zone is restored even when an assertion fails, so later tests run in the
                // machine's own zone.
                Environment.SetEnvironmentVariable("TZ", zone);
                TimeZoneInfo.ClearCachedData();
            }
        }

        [Fact]
        public void ExerciseDiaryShowsTheLastSevenDaysOfSteps()
        {
            OpenHistory("exerciseButton");
            Assert.StartsWith("Exercise diary", HomeTests.TextAt("topBar/titleText"));
            var steps = BackEnd.App.Store.Accounts["demo@example.com"].Steps;
            // Seven days, oldest first, with zero for any day without steps.
            var week = Enumerable.Range(0, 7).Select(i => steps.TryGetValue(Store.Day(DateTime.Today.AddDays(i - 6)), out int s) ? s : 0).ToArray();
            var rows = Texts("StepsPanel", "StepsHistoryRow", "description");
            Assert.Equal(week.Reverse().Select(s => "<size=80>" + s.ToString("#,##0") + "</size> steps"), rows);
            // The header shows the sum of the seven days.
            Assert.Equal(week.Sum().ToString("#,##0") + " steps", HomeTests.TextAt("StepsPanel/dataListing/header/value"));
        }

        [Fact]
        public void FoodDiaryCountsRatedMealsOverThePickedPeriod()
        {
            var app = OpenHistory();
            Assert.StartsWith("Food diary", HomeTests.TextAt("topBar/titleText"));
            var logs = BackEnd.App.Store.Accounts["demo@example.com"].FoodLogs;
            // Counts the four-star meals created at or after the given local time.
            int RatedSince(DateTime from) => logs.Count(f => f.Rate == "4" && Store.Local(f.CreateDate) >= from);
            Assert.Equal(RatedSince(DateTime.MinValue).ToString(), HomeTests.TextAt("fourStars/count"));
            Assert.Equal(logs.Count(f => Store.Local(f.CreateDate) > DateTime.Now.AddDays(-7)).ToString(), HomeTests.TextAt("FoodHistoryHeader(Clone)/value"));
            Device.Tap("periodSelect/dayButton");
            app.Run(1);
            // The day period counts only four-star meals from the last 24 hours.
            Assert.Equal(RatedSince(DateTime.Now.AddDays(-1)).ToString(), HomeTests.TextAt("fourStars/count"));
        }

        [Fact]
        public void BackClosesTheHistoryOverTheWeightTab()
        {
            var app = OpenHistory("weightButton");
            Device.Tap("LogHistorySceneManager/topBar/backButton");
            app.Run(1);
            Assert.Null(Device.Find("LogHistorySceneManager"));
            Assert.Equal("HomeScene", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
            // Home is active again and its weight history button is shown.
            Assert.NotNull(Device.Find("ScalePanel/weightHistoryButton"));
        }
    }
}
