// The launch job: LaunchScene's flow against the server stand-in, as the player runs it.
using System.Linq;
using Xunit;

namespace Tests
{
    public class LaunchTests
    {
        /// <summary>
        /// A session with no saved data starts without a stored sign-in, so the launch should end
        /// on LoginScene. Run(2) gives the scene time to draw before its text is read.
        /// </summary>
        [Fact]
        public void FreshInstallLoadsConfigurationAndOpensLoginScene()
        {
            var app = new AppSession();
            app.WaitForScene("LoginScene");
            app.Run(2);
            Assert.Contains("Sign in", app.Screen);
        }

        [Fact]
        public void ReturningUserLoadsProfileAndReportThenHomeSceneOrResultsTrackingScene()
        {
            var first = new AppSession();
            first.SignIn();
            first.WaitForScene("HomeScene");
            // The second session reuses the first one's dataPath, so it starts from the saved
            // sign-in and goes straight to HomeScene. It also loads the profile name and the goal.
            var again = new AppSession(first.dataPath);
            again.WaitForScene("HomeScene");
            Assert.Equal("Demo", User.I.firstname);
            Assert.NotNull(User.I.goalData);

            // A kit that has reached ReportComplete but has no goal sends both the first sign-in
            // and the relaunch from the same data path to ResultsTrackingScene instead of Home.
            var account = LoginTests.NewAccount("Registered", "SampleInLab", "SampleInTransit", "ReportComplete");
            var noGoal = new AppSession();
            noGoal.SignIn(account, "Pass1234!");
            noGoal.WaitForScene("ResultsTrackingScene");
            new AppSession(noGoal.dataPath).WaitForScene("ResultsTrackingScene");
        }

        [Fact]
        public void ExpiredSessionIsToldInWordsOnTheLaunchScreen()
        {
            var first = new AppSession();
            first.SignIn();
            first.WaitForScene("HomeScene");
            // Removing the saved token from the server's sessions under the store lock leaves it
            // stored on the device. The relaunch then presents a session the server no longer
            // knows.
            lock (BackEnd.App.Store.Lock) BackEnd.App.Store.Sessions.Remove(User.I.tokenId);
            var again = new AppSession(first.dataPath);
            again.RunUntil(() => again.Screen.Contains("dialog: "), 30, "the alert");
            Assert.Contains("dialog: [alert] Your session has expired. Please sign in again.", again.Screen);
        }

        [Fact]
        public void ServerDownShowsTheAlertAndRetryGoesOnOnceTheServerIsUp()
        {
            var app = new AppSession(serverUp: false);
            // With the server down, the alert can take longer to appear, hence the 120 limit. The
            // server is brought up before Retry is pressed so that the retried start succeeds.
            app.RunUntil(() => app.Screen.Contains("buttons: [Retry]"), 120, "the connect-to-server-failed alert");
            app.ServerUp();
            Assert.Equal("pressed Retry", Player.Device.Dialog("Retry"));
            app.WaitForScene("LoginScene");
        }

        [Fact]
        public void NewerVersionOnTheServerShowsTheUpdateAlertAndLaterGoesOn()
        {
            // An app version below the server's 1.0.0 brings up the update alert. The finally
            // block clears the variable so later tests run with the default version.
            System.Environment.SetEnvironmentVariable("APP_VERSION", "0.9.0");
            try
            {
                var app = new AppSession();
                app.RunUntil(() => app.Screen.Contains("Version 1.0.0 is available"), 20, "the update alert");
                Player.Device.Dialog("Later");
                app.WaitForScene("LoginScene");
            }
            finally { System.Environment.SetEnvironmentVariable("APP_VERSION", null); }
        }
    }
}
