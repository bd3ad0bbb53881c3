// Goals: EditGoalScene from the side menu (points and target-weight sliders saved, the current weight on
// the number pad) against the server stand-in, as the player runs it.
using System.Linq;
using Player;
using Xunit;

namespace Tests
{
    public class GoalTests
    {
        /// <summary>Opens Home as a fresh user with a goal, then EditGoal from the side menu.</summary>
        static AppSession OpenEditGoal(out string account)
        {
            account = HomeTests.FreshUser();
            var app = HomeTests.OpenHome(account);
            Device.Tap("menuButton");
            app.Run(1);
            Device.Tap("editGoalButton");
            app.RunUntil(() => Device.Find("EditGoalSetGoalPanel/weightGoalGroup/targetWeightView/timeTargetCountText") != null, 20, "EditGoalScene");
            app.Run(1);
            return app;
        }

        /// <summary>Clears the number pad with its delete key and types the weight.</summary>
        static void PadWeight(AppSession app, string weight)
        {
            Device.Tap("currentWeightButton");
            app.Run(1);
            for (int i = 0; i < 5; i++) Device.Tap("keyBack");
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
            Assert.Contains("\"15 weeks to target\"", app.Screen);

            Device.Tap("saveButton");
            app.RunUntil(() => Device.Find("DonePanel") != null, 20, "the done panel");
            var goal = BackEnd.App.Store.Accounts[account].GoalData;
            Assert.Equal(1200, (int)goal["goalHealthPoints"]);
            Assert.Equal(9000, (int)goal["goalSteps"]);
            Assert.Equal(56, (double)goal["goalWeight"]);
            Assert.Equal(15, (int)goal["reachWeek"]);
        }

        [Fact]
        public void CurrentWeightOnTheNumberPadIsLogged()
        {
            var app = OpenEditGoal(out var account);
            PadWeight(app, "61.5");
            app.RunUntil(() => Device.Find("EditGoalSetGoalPanel") != null && app.Screen.Contains("\"61.5kg\""), 20, "the new current weight");
            var a = BackEnd.App.Store.Accounts[account];
            Assert.Equal(61.5, a.Weight);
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
            Assert.Equal(before, BackEnd.App.Store.Accounts[account].Weight);
        }
    }
}
