// Goals: EditGoalScene from the side menu (points and target-weight sliders saved, the current weight on
// the number pad), the WalkthroughScene pages and SetGoalScene (lose weight, live healthier) against the
// server stand-in, as the player runs it.
using System.Linq;
using Player;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI.Extensions;
using Xunit;

namespace Tests
{
    public class GoalTests
    {
        /// <summary>Opens Home as a fresh user with a goal, then EditGoal from the side menu.</summary>
        static AppSession OpenEditGoal(out string account, WeightUnitType unit = WeightUnitType.kg)
        {
            // A fresh account is used so goal changes never touch the seeded user.
            account = HomeTests.FreshUser();
            var app = HomeTests.OpenHome(account);
            // The weight unit is set before EditGoal opens, so the scene reads it when it builds
            // its views.
            User.I.SelectedWeightUnit = unit;
            Device.Tap("menuButton");
            app.Run(1);
            Device.Tap("editGoalButton");
            // A text deep in the target weight view is waited for, as it exists only once the goal
            // panel is built.
            app.RunUntil(() => Device.Find("EditGoalSetGoalPanel/weightGoalGroup/targetWeightView/timeTargetCountText") != null, 20, "EditGoalScene");
            app.Run(1);
            return app;
        }

        /// <summary>Clears the number pad with its delete key and types the weight.</summary>
        static void PadWeight(AppSession app, string weight)
        {
            Device.Tap("currentWeightButton");
            app.Run(1);
            // Five delete taps clear any value of up to five characters, such as "61.5" or
            // "120.0".
            for (int i = 0; i < 5; i++) Device.Tap("keyBack");
            // Each character becomes a key name: "61.5" taps key6, key1, keyDot and key5.
            foreach (var c in weight) Device.Tap(c == '.' ? "keyDot" : "key" + c);
            Device.Tap("keyOk");
        }

        [Fact]
        public void SlidersSetPointsAndTargetWeightAndSaveTheGoal()
        {
            var app = OpenEditGoal(out var account);
            Device.Call("pointGoalSlider", "Slider.set_value", "12");
            Device.Call("targetWeightSlider", "Slider.set_value", "56");
            app.Run(0.5f);
            Assert.Contains("\"Hit 1200 points a day\"", app.Screen);
            Assert.Contains("\"9000 steps\"", app.Screen);
            Assert.Contains("\"56.0kg\"", app.Screen);
            // Slider values 12 and 56 must show as 1200 points, 9000 steps, 56.0 kg and 15 weeks.
            Assert.Contains("\"15 weeks to target\"", app.Screen);

            Device.Tap("saveButton");
            app.RunUntil(() => Device.Find("DonePanel") != null, 20, "the done panel");
            var goal = BackEnd.App.Store.Accounts[account].GoalData;
            Assert.Equal(1200, (int)goal["goalHealthPoints"]);
            Assert.Equal(9000, (int)goal["goalSteps"]);
            Assert.Equal(56, (double)goal["goalWeight"]);
            // The saved goal in the store holds the same four numbers the screen showed.
            Assert.Equal(15, (int)goal["reachWeek"]);
        }

        [Fact]
        public void InPoundsTheCurrentWeightAndSuggestedTargetSitOnTheSliderInPounds()
        {
            var app = OpenEditGoal(out _, WeightUnitType.lbs);
            var view = Device.Find("targetWeightView").GetComponent<EditGoalTargetWeightView>();
            var slider = view.targetWeightSlider;
            // The expected current weight is the user's kilograms converted with the same helper
            // the app uses.
            float current = AlreDex.Helper.kgToPound(User.I.weight);
            Assert.Contains("\"" + current.ToString("N1") + "lbs\"", app.Screen);
            // The slider's lower end is above 30 kg in pounds, so the range was converted to
            // pounds.
            Assert.True(slider.minValue > AlreDex.Helper.kgToPound(30));   // the suggested range, in pounds
            float tag = view.currentTagImg.GetComponent<RectTransform>().anchoredPosition.x;
            float line = view.suggestedLineImg.GetComponent<RectTransform>().anchoredPosition.x;
            // The tag's x is the current weight's share of the slider range times 100: with min
            // 100, max 200 and current 150 it is 50, compared to one decimal place.
            Assert.Equal(100 * (current - slider.minValue) / (slider.maxValue - slider.minValue), tag, 1);
            // The suggested line sits between the left edge and the current tag.
            Assert.InRange(line, 0, tag);
        }

        [Fact]
        public void CurrentWeightOnTheNumberPadIsLogged()
        {
            var app = OpenEditGoal(out var account);
            PadWeight(app, "61.5");
            app.RunUntil(() => Device.Find("EditGoalSetGoalPanel") != null && app.Screen.Contains("\"61.5kg\""), 20, "the new current weight");
            var a = BackEnd.App.Store.Accounts[account];
            Assert.Equal(61.5, a.Weight);
            // The new weight is also the last entry in the weight history, not only the current
            // weight.
            Assert.Equal(61.5, a.Weights.Values.Last());
        }

        [Fact]
        public void AZeroWeightIsRefused()
        {
            var app = OpenEditGoal(out var account);
            double before = BackEnd.App.Store.Accounts[account].Weight;
            PadWeight(app, "0");
            app.Run(1);
            Assert.Contains("dialog: ", app.Screen);
            Assert.Contains(LocalizationManager.I.getVal("invalidWeight"), app.Screen);
            // A zero weight gets the localized invalid-weight alert and the stored weight is
            // unchanged.
            Assert.Equal(before, BackEnd.App.Store.Accounts[account].Weight);
        }
            /// <summary>Opens Home as the user, then loads a scene nothing in the app's code loads, as its own loader does.</summary>
        static AppSession OpenUnreached(string scene, string account = "demo@example.com")
        {
            var app = HomeTests.OpenHome(account);
            // The scene is loaded in single mode, so it replaces Home.
            SceneManager.LoadSceneAsync(scene);
            app.WaitForScene(scene);
            app.Run(2);
            return app;
        }

        [Fact]
        public void WalkthroughPagesAdvanceAndFinishInSetGoal()
        {
            var app = OpenUnreached("WalkthroughScene");
            var snap = Device.Find("pageScrollSnap").GetComponent<HorizontalScrollSnap>();
            Assert.Equal(Color.white, Device.Find("WalkThroughSceneManager/dots/page0").GetComponent<UICircle>().color);
            Device.Drag("pageScrollSnap", -400, 0);
            app.Run(1);
            Device.Drag("pageScrollSnap", -400, 0);
            app.Run(1);
            // Two leftward drags of 400 move the snap two pages, from page 0 to page 2.
            Assert.Equal(2, snap.CurrentPage);
            // Only the dot of the current page is white.
            Assert.Equal(Color.white, Device.Find("WalkThroughSceneManager/dots/page2").GetComponent<UICircle>().color);
            Assert.NotEqual(Color.white, Device.Find("WalkThroughSceneManager/dots/page0").GetComponent<UICircle>().color);
            Device.Tap("setGoalButton");
            app.WaitForScene("SetGoalScene");
        }

        /// <summary>
        /// Path prefix of the lose-weight form's fields.
        /// </summary>
        const string Lose = "SetGoalLoseWeightPanel/scrollRect/";

        /// <summary>Picks lose weight and fills the form (age 35, 170 cm, 80 kg) with the goal weight given.</summary>
        static void FillLoseWeight(AppSession app, string goalWeight)
        {
            Device.Tap("loseWeightButton");
            app.Run(2);
            Device.Type(Lose + "yourAge/input", "35");
            Device.Type(Lose + "yourHeight/input", "170");
            Device.Type(Lose + "yourWeight/input", "80");
            Device.Type(Lose + "goalWeight/input", goalWeight);
        }

        [Fact]
        public void LoseWeightPreviewsTheLossAndSavesTheGoal()
        {
            var account = HomeTests.FreshUser();
            var app = OpenUnreached("SetGoalScene", account);
            FillLoseWeight(app, "70");
            Device.Call(Lose + "speedSlider", "Slider.set_value", "8");
            app.Run(0.5f);
            Assert.Contains("\"Reach your goal in 12 weeks\"", app.Screen);
            Assert.Contains("\"0.8 kg\"", app.Screen);
            // From 80 kg to 70 kg with the speed slider at 8, the preview shows 12 weeks, 0.8 kg a
            // week and 1566 kcal.
            Assert.Contains("\"1566 kcal\"", app.Screen);

            Device.Tap(Lose + "submitButton");
            app.WaitForScene("HomeScene");
            var goal = BackEnd.App.Store.Accounts[account].GoalData;
            Assert.True((bool)goal["goalIsLoseWeight"]);
            Assert.Equal(70, (double)goal["goalWeight"]);
            Assert.Equal(12, (int)goal["reachWeek"]);
            // 10 kg over 12 weeks is 0.833, which the screen rounds to 0.8 kg.
            Assert.Equal(0.833, (double)goal["reachGoalWeight"], 3);
            Assert.Equal(1566, (int)goal["reachGoalCalories"]);
        }

        [Fact]
        public void LiveHealthierSetsTheStepsGoal()
        {
            var account = HomeTests.FreshUser();
            var app = OpenUnreached("SetGoalScene", account);
            Device.Tap("liveHealthierButton");
            app.Run(2);
            const string Live = "SetGoalLiveHealthierPanel/scrollRect/";
            Device.Type(Live + "yourAge/input", "35");
            Device.Type(Live + "yourHeight/input", "170");
            Device.Type(Live + "yourWeight/input", "60");
            Device.Call(Live + "stepsSlider", "Slider.set_value", "8");
            app.Run(0.5f);
            // A slider value of 8 shows as 8,000 steps.
            Assert.Contains("\"8,000 steps\"", app.Screen);

            Device.Tap(Live + "submitButton");
            app.WaitForScene("HomeScene");
            var goal = BackEnd.App.Store.Accounts[account].GoalData;
            Assert.False((bool)goal["goalIsLoseWeight"]);
            Assert.Equal(8000, (int)goal["goalSteps"]);
            // For this age, height and weight the saved calorie goal must be 1800.
            Assert.Equal(1800, (int)goal["reachGoalCalories"]);
        }

        [Theory]
        [InlineData("")]
        [InlineData("20")]
        public void AnEmptyOrOutOfRangeGoalWeightIsRefused(string goalWeight)
        {
            var account = HomeTests.FreshUser();
            var app = OpenUnreached("SetGoalScene", account);
            // The goal is taken as JSON before the attempt, so any change to it fails the last
            // check.
            var before = BackEnd.App.Store.Accounts[account].GoalData.ToJsonString();
            FillLoseWeight(app, goalWeight);
            Device.Tap(Lose + "submitButton");
            app.Run(2);
            Assert.Contains(LocalizationManager.I.getVal("invalidGoalData"), app.Screen);
            // No finish panel means the form never moved on after the refusal.
            Assert.Null(Device.Find("SetGoalFinishPanel"));
            Assert.Equal(before, BackEnd.App.Store.Accounts[account].GoalData.ToJsonString());
        }
    }
}
