// The DNA kit and report jobs: ResultsTrackingScene, DNAReportScene, HScoreReportScene, the Home bar's
// ReportLoader and the H-score retake (RetakeHScoreScene).
using System.Linq;
using System.Text.Json.Nodes;
using ServerStandIn;
using UnityEngine;
using UnityEngine.SceneManagement;
using Player;
using Xunit;

namespace Tests
{
    public class ReportsTests
    {
        /// <summary>A fresh account with a complete report, a goal and a coach, and one H score; signed in on HomeScene.</summary>
        static (AppSession app, Account account) SignedInAtHome(bool withHScore = true)
        {
            var name = LoginTests.NewAccount("Registered", "SampleInLab", "SampleInTransit", "ReportComplete");
            var a = BackEnd.App.Store.Accounts[name];
            a.GoalData = BackEnd.App.Store.Accounts["demo@example.com"].GoalData.DeepClone().AsObject();
            a.SelectedCoach = "coach_amy";
            if (withHScore) a.HScores[Store.Now - 86400] = 50;
            var app = new AppSession();
            app.SignIn(name, "Pass1234!");
            app.WaitForScene("HomeScene");
            return (app, a);
        }

        static bool NextEnabled(string panel) => Device.Find(panel + "/nextButton").GetComponent<CustomButton>().IsInteractable();

        [Fact]
        public void RetakeSendsEveryAnswerStoresTheNewScoreAndSaysHowMuchItImproved()
        {
            var (app, a) = SignedInAtHome();
            SceneManager.LoadSceneAsync("RetakeHScoreScene", LoadSceneMode.Additive);
            app.RunUntil(() => Device.Find("RetakeHScorePanelOne/nextButton") != null, 10, "the first page");
            app.Run(1.5f);
            Assert.Contains("RetakeHScorePanelOne/height/input  [input] \"175\"", app.Screen);
            Assert.False(NextEnabled("RetakeHScorePanelOne"));

            Device.Tap("ethnicity/answers/ethnicityOther");
            Device.Type("RetakeHScorePanelOne/weight/input", "70");
            app.RunUntil(() => NextEnabled("RetakeHScorePanelOne"), 3, "Next enabled");
            Device.Tap("RetakeHScorePanelOne/nextButton");
            app.RunUntil(() => Device.Find("RetakeHScorePanelTwo/nextButton") != null && Device.Find("RetakeHScorePanelOne") == null, 5, "the second page");

            Device.Tap("exercise/answers/exerciseActive");
            app.RunUntil(() => NextEnabled("RetakeHScorePanelTwo"), 3, "Next enabled");
            Device.Tap("RetakeHScorePanelTwo/nextButton");
            app.RunUntil(() => Device.Find("RetakeHScorePanelThree/nextButton") != null && Device.Find("RetakeHScorePanelTwo") == null, 5, "the third page");

            Device.Tap("stress/answers/stressLow");
            app.RunUntil(() => NextEnabled("RetakeHScorePanelThree"), 3, "Next enabled");
            Device.Tap("RetakeHScorePanelThree/nextButton");
            app.RunUntil(() => app.Screen.Contains("Your H score improved by"), 15, "the finish page");

            Assert.Equal(2, a.HScores.Count);
            Assert.Equal(3, a.Exercise);
            Assert.Equal(2, a.Ethnicity);
            Assert.Equal(70, a.Weight);
            Assert.Equal(70f, User.I.weight);
            Assert.Contains("improved by " + (a.HScores.Last().Value - 50).ToString("N0"), app.Screen);

            bool retaken = false;
            RetakeHScoreSceneManager.hScoreDidRetake += () => retaken = true;
            Device.Tap("doneButton");
            app.RunUntil(() => SceneManager.sceneCount == 1, 5, "RetakeHScoreScene closed");
            Assert.True(retaken);
        }
    }
}
