// The DNA kit and report jobs: ResultsTrackingScene, DNAReportScene, HScoreReportScene, the Home bar's
// ReportLoader and the H-score retake (RetakeHScoreScene).
using System.Linq;
using System.Net.Http;
using ServerStandIn;
using UnityEngine.SceneManagement;
using Player;
using Xunit;

namespace Tests
{
    public class ReportsTests
    {
        /// <summary>A fresh account with a goal and a coach, signed in on HomeScene.</summary>
        static (AppSession app, Account account) SignedInAtHome(params string[] kitStates)
        {
            var name = LoginTests.NewAccount(kitStates);
            var a = BackEnd.App.Store.Accounts[name];
            // The goal data is deep-cloned from the store's demo account, so later edits to this
            // account leave the demo's data unchanged.
            a.GoalData = BackEnd.App.Store.Accounts["demo@example.com"].GoalData.DeepClone().AsObject();
            a.SelectedCoach = "coach_amy";
            var app = new AppSession();
            app.SignIn(name, "Pass1234!");
            app.WaitForScene("HomeScene");
            // Runs two more seconds of frames after HomeScene appears, before the caller starts
            // tapping.
            app.Run(2);
            return (app, a);
        }

        /// <summary>
        /// Returns the first screen line that mentions a web view, or an empty string when there is
        /// none, so callers can call Contains without a null check. The retake check relies on the
        /// empty result once the retake scene covers the report.
        /// </summary>
        static string WebPage(AppSession app) => app.Screen.Split('\n').FirstOrDefault(l => l.Contains("[web view] ")) ?? "";

        /// <summary>
        /// Device.Find returning null would throw on GetComponent here, so callers wait for the
        /// panel to exist before they poll this.
        /// </summary>
        static bool NextEnabled(string panel) => Device.Find(panel + "/nextButton").GetComponent<CustomButton>().IsInteractable();

        /// <summary>Answers the retake's three pages from the first and confirms; without stress, the stress question is
        /// optional, as a form may hold it, and left empty.</summary>
        static void AnswerRetake(AppSession app, string weight, string stress = "stressLow")
        {
            // The height is already filled in, as the retake test checks, so ethnicity and weight
            // are the answers that let page one's Next enable.
            Device.Tap("ethnicity/answers/ethnicityOther");
            Device.Type("RetakeHScorePanelOne/weight/input", weight);
            // Next turns interactable only on a later frame, so the wait comes before the tap.
            app.RunUntil(() => NextEnabled("RetakeHScorePanelOne"), 3, "Next enabled");
            Device.Tap("RetakeHScorePanelOne/nextButton");
            // Waits both for page two's button and for page one to be gone, so the next tap cannot
            // land on the old page.
            app.RunUntil(() => Device.Find("RetakeHScorePanelTwo/nextButton") != null && Device.Find("RetakeHScorePanelOne") == null, 5, "the second page");

            Device.Tap("exercise/answers/exerciseActive");
            app.RunUntil(() => NextEnabled("RetakeHScorePanelTwo"), 3, "Next enabled");
            Device.Tap("RetakeHScorePanelTwo/nextButton");
            app.RunUntil(() => Device.Find("RetakeHScorePanelThree/nextButton") != null && Device.Find("RetakeHScorePanelTwo") == null, 5, "the third page");

            // With stress null, the field's isRequired is turned off instead of tapping an answer,
            // so Next can enable while the question is left unanswered.
            if (stress != null) Device.Tap("stress/answers/" + stress);
            else Device.Find("RetakeHScorePanelThree/stress").GetComponent<RegisterOptionsFieldController>().isRequired = false;
            app.RunUntil(() => NextEnabled("RetakeHScorePanelThree"), 3, "Next enabled");
            Device.Tap("RetakeHScorePanelThree/nextButton");
        }

        [Fact]
        public void KitStatusStepsFollowTheLabAndStartNowOpensOnboardingOnceTheReportIsComplete()
        {
            // A kit in the lab sends sign-in to ResultsTrackingScene, not Home.
            var account = LoginTests.NewAccount("Registered", "SampleInLab");
            var app = new AppSession();
            app.SignIn(account, "Pass1234!");
            app.WaitForScene("ResultsTrackingScene");
            // The logout button turning interactable serves as the sign that the steps are drawn.
            app.RunUntil(() => Device.Find("logoutButton").GetComponent<CustomButton>().interactable, 10, "the steps shown");
            // A step that has been reached shows a date such as "12 March 2024", the current step
            // shows "In progress", and the report step has no time line yet.
            Assert.Matches("sampleInLab/time  \"\\d\\d \\w+ \\d{4}", app.Screen);
            Assert.Contains("sampleInTransit/time  \"In progress\"", app.Screen);
            Assert.DoesNotContain("reportComplete/time", app.Screen);
            Assert.Null(Device.Find("startButton"));

            using (var http = new HttpClient())
                for (int i = 0; i < 2; i++) http.PostAsync(BackEnd.Url + "/_admin/advanceKit?account=" + account, null).Result.EnsureSuccessStatusCode();
            // A new session on the same dataPath starts the app again with its saved data, so it
            // reads the kit's new state on start.
            app = new AppSession(app.dataPath);
            app.WaitForScene("ResultsTrackingScene");
            // startButton is absent until the report is complete, so the wait checks that it
            // exists before it checks that it is interactable.
            app.RunUntil(() => Device.Find("startButton") != null && Device.Find("startButton").GetComponent<CustomButton>().IsInteractable(), 10, "Start now");
            Assert.Matches("reportComplete/time  \"\\d\\d \\w+ \\d{4}", app.Screen);
            Device.Tap("startButton");
            app.WaitForScene("OnboardingScene");
        }

        [Fact]
        public void DnaReportSceneShowsTheReportThroughASessionJwtAndBackHidesIt()
        {
            var log = new System.Collections.Generic.List<string>();
            // The lock keeps the callback's writes and the later Assert from touching the list at
            // the same time.
            UnityEngine.Application.LogCallback onLog = (text, stack, type) => { lock (log) log.Add(text); };
            var app = new AppSession();
            app.SignIn();
            app.WaitForScene("HomeScene");
            // The log hook is attached only while the report loads, so the check covers exactly
            // that span.
            UnityEngine.Application.logMessageReceived += onLog;
            // Calls the Home manager's DNA report handler by name, as the button's click would.
            Device.Call("HomeSceneManager", "BaseHomeSceneManager.didClickDNAReportButton", null);
            app.RunUntil(() => Device.Find("DNAReportSceneManager/webview") != null && WebPage(app).Contains("DNA report for Demo User"), 10, "the DNA report");
            UnityEngine.Application.logMessageReceived -= onLog;
            Assert.DoesNotContain(log, l => l.Contains("Fat metabolism"));   // the report's content stays out of the device log
            var top = Device.Find("DNAReportSceneManager/webview").GetComponent<UniWebView>().insets.top;
            // Worked numbers: on a screen 1920 pixels high, the integer range is 1 to 192.
            Assert.InRange(top, 1, UnityEngine.Screen.height / 10);   // below the top bar, not off the screen
            Device.Tap("DNAReportSceneManager/backButton");
            // Half a second after back, the web view is expected to be still present but hidden,
            // not destroyed.
            app.Run(0.5f);
            Assert.Contains("DNAReportSceneManager/webview  [web view, hidden]", app.Screen);
        }

        [Fact]
        public void HScoreReportSceneShowsTheHScoreReportAndBackUnloadsIt()
        {
            var app = new AppSession();
            app.SignIn();
            app.WaitForScene("HomeScene");
            // nothing in the app's code loads this scene; it is loaded here as a finished scene's button would
            SceneManager.LoadSceneAsync("HScoreReportScene", LoadSceneMode.Additive);
            // The page must show the signed-in account's score of 72.
            app.RunUntil(() => Device.Find("ReportSceneManager/webview") != null && WebPage(app).Contains("Your H score: 72"), 10, "the H-score report");
            Device.Tap("ReportSceneManager/backButton");
            // Back unloads the additive scene, so its manager can no longer be found.
            app.RunUntil(() => Device.Find("ReportSceneManager") == null, 5, "HScoreReportScene unloaded");
        }

        [Fact]
        public void HomeBarShowsThePlaceholdersUntilTheServerHasReportsAndClosingTheRetakeReturnsToTheReport()
        {
            // With the kit only registered, the server has no reports, so both tabs show
            // placeholder pages.
            var (app, a) = SignedInAtHome("Registered");
            Device.Tap("dnaButton");
            app.RunUntil(() => WebPage(app).Contains("Your DNA report is not ready yet."), 10, "the DNA placeholder");
            Device.Tap("hScoreButton");
            app.RunUntil(() => WebPage(app).Contains("Your H score report is not ready yet."), 10, "the H-score placeholder");

            a.HScores[Store.Now] = 64;
            Device.Tap("diaryButton");
            Device.Tap("hScoreButton");
            app.RunUntil(() => WebPage(app).Contains("Your H score: 64"), 10, "the H-score report");
            // Following the page's Retake link yields the uniwebview-scheme URL, and the next wait
            // shows that it opens RetakeHScoreScene.
            Assert.Equal("followed uniwebview://retakeHScore", Device.Link("Retake"));
            app.RunUntil(() => Device.Find("RetakeHScoreSceneManager/closeButton") != null, 10, "RetakeHScoreScene");
            // While the retake covers the report, no web view line is on the screen.
            Assert.Equal("", WebPage(app));

            Device.Tap("RetakeHScoreSceneManager/closeButton");
            // Closing unloads the retake, and the report page shows the same score again.
            app.RunUntil(() => Device.Find("RetakeHScoreSceneManager") == null && WebPage(app).Contains("Your H score: 64"), 10, "the report again");
        }

        /// <summary>A user with a report and an H score of 50 yesterday, on the retake's first page.</summary>
        static (AppSession app, Account account) AtRetakeFromAScoreOf50()
        {
            var (app, a) = SignedInAtHome("Registered", "SampleInLab", "SampleInTransit", "ReportComplete");
            // Subtracting 86400 seconds puts the old score one day before now, so the retake's new
            // score is the later entry.
            a.HScores[Store.Now - 86400] = 50;
            Device.Tap("hScoreButton");
            app.RunUntil(() => WebPage(app).Contains("Your H score: 50"), 10, "the H-score report");
            Device.Link("Retake");
            app.RunUntil(() => Device.Find("RetakeHScorePanelOne/nextButton") != null, 10, "the first page");
            // The extra 1.5 s lets the first page show its prefilled height, which callers read.
            app.Run(1.5f);
            return (app, a);
        }

        [Fact]
        public void RetakeSendsEveryAnswerStoresTheNewScoreAndSaysHowMuchItImproved()
        {
            var (app, a) = AtRetakeFromAScoreOf50();
            // The height is prefilled as 175, yet Next stays off until ethnicity and weight are
            // answered.
            Assert.Contains("RetakeHScorePanelOne/height/input  [input] \"175\"", app.Screen);
            Assert.False(NextEnabled("RetakeHScorePanelOne"));

            AnswerRetake(app, "70");
            app.RunUntil(() => app.Screen.Contains("Your H score improved by"), 15, "the finish page");

            Assert.Equal(2, a.HScores.Count);
            Assert.Equal(3, a.Exercise);
            Assert.Equal(2, a.Ethnicity);
            Assert.Equal(70, a.Weight);
            Assert.Equal(70f, User.I.weight);
            // Worked example: if the new score were 64, then 64 − 50 = 14 and the screen must read
            // "improved by 14.".
            Assert.Contains("improved by " + (a.HScores.Last().Value - 50).ToString("N0") + ".", app.Screen);

            Device.Tap("doneButton");
            app.RunUntil(() => Device.Find("RetakeHScoreSceneManager") == null, 5, "RetakeHScoreScene closed");
            Assert.Contains("Your H score has been updated.", app.Screen);

            // a second retake in the session, its stress question left empty: sent, and the profile updated once
            var updates = 0;
            // Counts only logged PUT responses for the UserProfile endpoint, so other requests
            // leave the count unchanged.
            UnityEngine.Application.LogCallback onLog = (text, stack, type) => { if (text.StartsWith("Put Request Done: ") && text.Contains("/UserProfile,")) updates++; };
            Device.Tap("diaryButton");
            // Passing through the diary tab makes the H-score tab load the report again before the
            // second retake.
            Device.Tap("hScoreButton");
            app.RunUntil(() => WebPage(app).Contains("Your H score: "), 10, "the H-score report");
            Device.Link("Retake");
            app.RunUntil(() => Device.Find("RetakeHScorePanelOne/nextButton") != null, 10, "the first page");
            app.Run(1.5f);
            // Hooked only after the first page shows, so just the second retake's requests are
            // counted.
            UnityEngine.Application.logMessageReceived += onLog;
            AnswerRetake(app, "72", null);
            app.RunUntil(() => Device.Find("RetakeHScoreFinishPanel/doneButton") != null, 15, "the finish page");
            // One more second lets a late profile update arrive before the count is checked.
            app.Run(1);
            UnityEngine.Application.logMessageReceived -= onLog;
            Assert.Equal(3, a.HScores.Count);
            Assert.Equal(72, a.Weight);
            Assert.Equal(1, updates);
        }

        [Fact]
        public void ANewScoreThatCannotBeReadBackIsToldAndConfirmWorksAgain()
        {
            var (app, a) = AtRetakeFromAScoreOf50();
            AnswerRetake(app, "70");
            // the network drops once the score is stored, before it is read back (checked before each frame: a frame sends the read)
            for (int i = 0; a.HScores.Count < 2; i++)
            {
                Assert.True(i < 600, "the score stored");
                UnityEngine.UnityLoop.Tick(1f / 30);
                System.Threading.Thread.Sleep(3);
            }
            // Repointing the server setting makes the read-back requests fail from here on.
            System.Environment.SetEnvironmentVariable("APP_SERVER", "http://127.0.0.1:9");
            // The 90 s allowance lets the app's retries run out before the error appears on page
            // three.
            app.RunUntil(() => HomeTests.TextAt("RetakeHScorePanelThree/errMsgText") == "The H score service is busy. Please try again later.", 90, "the error after the app's retries");
            app.ServerUp();
            // After the failed read, the finish page must not have opened.
            Assert.Null(Device.Find("RetakeHScoreFinishPanel/doneButton"));

            // Confirming again on the same page stores another score, a third entry, and this time
            // reaches the finish page.
            Device.Tap("RetakeHScorePanelThree/nextButton");
            app.RunUntil(() => app.Screen.Contains("Your H score improved by"), 15, "the finish page");
            Assert.Equal(3, a.HScores.Count);
        }
    }
}
