// Onboarding, walkthrough and goals: OnboardingScene, WalkthroughScene, SetGoalScene and EditGoalScene
// against the server stand-in, as the player runs them.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using Player;
using UnityEngine.SceneManagement;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Each test drives a live AppSession through the onboarding scenes by tapping named scene
    /// objects through Device, then checks the rendered screen text and the account that the
    /// in-process server stored.
    /// </summary>
    public class OnboardingTests
    {
        /// <summary>A fresh account without a goal or a coach, registered through the server's Register host
        /// with a kit of the lab's list; the lab then completes its report.</summary>
        internal static string NewAccount(string birthday = "1990-01-15")
        {
            // Eight uppercase hex characters cut from a new GUID make both the account and the kit
            // unique on each call, so tests sharing the server's store never reuse one another's
            // data.
            string id = Guid.NewGuid().ToString("N").Substring(0, 8).ToUpperInvariant();
            string account = "onboard" + id.ToLowerInvariant() + "@example.com", kit = "ONBD" + id;
            // The kit is entered with an empty value under the store's lock before registration
            // names it; the registration tests expect the same empty value for a kit that no
            // account has taken.
            lock (BackEnd.App.Store.Lock) BackEnd.App.Store.Kits[kit] = "";
            using var http = new HttpClient();
            // Posts the registration form fields straight to the account endpoint, so the account
            // exists without the wizard's UI.
            var request = new HttpRequestMessage(HttpMethod.Post, BackEnd.Url + "/v1/Account")
            {
                Content = new FormUrlEncodedContent(new Dictionary<string, string>
                {
                    ["account"] = account, ["pwd"] = "Pass1234!", ["kit"] = kit, ["firstName"] = "Olga", ["lastName"] = "Board",
                    ["gender"] = "f", ["birthday"] = birthday, ["height"] = "165", ["weight"] = "75",
                    ["phone"] = "+852 98765432", ["exercise"] = "1", ["ethnicity"] = "1",
                }),
            };
            // The Host header sends this request to the register host on the same server URL.
            request.Headers.Host = "register.dnaservice.example";
            Assert.True(http.Send(request).IsSuccessStatusCode);
            // Three admin calls advance the kit's lab status three times; each must succeed, and
            // StartOnboarding then waits for the status page's Start now button to become
            // interactable.
            for (int i = 0; i < 3; i++)
                Assert.True(http.Send(new HttpRequestMessage(HttpMethod.Post, BackEnd.Url + "/_admin/advanceKit?account=" + account)).IsSuccessStatusCode);
            return account;
        }

        /// <summary>Signs in as a user without a goal and taps "Start now" on the lab report status.</summary>
        internal static AppSession StartOnboarding(string account, string stepsFile = null)
        {
            // Environment variables last for the whole test process, so passing null here clears a
            // steps file that an earlier test set.
            Environment.SetEnvironmentVariable("DEVICE_STEPS_FILE", stepsFile);
            var app = new AppSession();
            app.SignIn(account, "Pass1234!");
            app.WaitForScene("ResultsTrackingScene");
            // The null-conditional keeps the condition false while the button is missing, so the
            // wait only ends once the button both exists and is interactable, or it fails after 30
            // seconds.
            app.RunUntil(() => Device.Find("startButton")?.GetComponent<UnityEngine.UI.Button>().interactable == true, 30, "Start now");
            Device.Tap("startButton");
            app.WaitForScene("OnboardingScene");
            // Waits for the verify-data view's next button, then runs one more second of frames
            // before handing the session to the test.
            app.RunUntil(() => Device.Find("verifyDataView/nextButton") != null, 10, "the data to check");
            app.Run(1);
            return app;
        }

        /// <summary>From the checked data to the steps-tracking page: a coach, no consultation, two answers, a points goal.</summary>
        /// <summary>The target weight typed on the number pad, digit by digit.</summary>
        static void EnterTargetWeight(AppSession app, string digits)
        {
            Device.Tap("targetWeightBtn");
            app.Run(1);
            // Clearing the pad's string first makes the typed digits replace the prefilled target
            // instead of being appended to it.
            Device.Call("customNumberPad", "CustomNumberPad.resetString", null);
            // '.' maps to keyDot and each digit to its own key, so "68" taps key6 and then key8;
            // the assertion fails on a key the pad does not have, because Tap then does not report
            // "tapped".
            foreach (var d in digits) Assert.StartsWith("tapped", Device.Tap("customNumberPad/key" + (d == '.' ? "Dot" : d.ToString())));
            // keyOk commits the typed number, and the following second lets the page update what
            // depends on the target.
            Device.Tap("customNumberPad/keyOk");
            app.Run(1);
        }

        /// <summary>
        /// Shared path for the step-tracking tests: coachPage is the scroll-snap page whose coach
        /// gets picked, and goalButton is the activity goal chosen before the steps page.
        /// </summary>
        static void ToStepsTracking(AppSession app, int coachPage, string goalButton)
        {
            Device.Tap("verifyDataView/nextButton");
            app.RunUntil(() => Device.Find("selectCoachButton") != null, 60, "the coaches");
            // Four more seconds let the searching overlay pass before the scroll snap and select
            // button are used.
            app.Run(4);   // the "searching" overlay
            // ChangePage receives the page index as a string argument.
            Device.Call("coachScrollSnap", "HorizontalScrollSnap.ChangePage", coachPage.ToString());
            Device.Tap("selectCoachButton");
            app.RunUntil(() => Device.Find("bookConsultationPopup/skipButton") != null, 60, "the consultation page");
            Device.Tap("bookConsultationPopup/skipButton");
            app.Run(1);
            Device.Tap("motivationHigh");
            Device.Tap("OnboardingGetToKnowYouPanel/nextButton");
            app.Run(0.5f);
            Device.Tap("commitmentMedium");
            Device.Tap("OnboardingGetToKnowYouPanel/nextButton");
            app.Run(1);
            Device.Tap(goalButton);
            app.Run(1);
            Device.Tap("OnboardingSetGoalPanel/nextButton");
            // Stops on the steps page, where each caller chooses how step tracking is connected.
            app.RunUntil(() => Device.Find("OnboardingStepsTrackingPanel/nextButton") != null, 60, "the steps page");
        }

        [Fact]
        public void NewUserChecksDataPicksCoachAndGoalAndReachesHome()
        {
            var account = NewAccount();
            var app = StartOnboarding(account);
            Assert.Contains("\"Hello Olga Board!\"", app.Screen);
            // The target weight is prefilled from the registered profile and is checked here
            // before the test changes it.
            Assert.Contains("targetWeightInput/InputField  [input] \"69.75\"", app.Screen);

            // the target weight, corrected on the number pad: the time to target follows
            EnterTargetWeight(app, "68");
            // Entering 68 makes the page recompute the time to target from the new value.
            Assert.Contains("\"16 weeks to target\"", app.Screen);

            var coachId = "";
            Device.Tap("verifyDataView/nextButton");
            app.RunUntil(() => Device.Find("selectCoachButton") != null, 60, "the coaches");
            app.Run(4);
            Device.Call("coachScrollSnap", "HorizontalScrollSnap.ChangePage", "2");
            // Child 2 of the snap content is the coach on page 2, so the id read here belongs to
            // the coach on screen.
            var content = Device.Find("coachScrollSnap/content").transform;
            coachId = content.GetChild(2).GetComponent<OnboardingCoachController>().coachId;
            // Coach names are localized under the coach id plus "_name", the key that both this
            // assertion and the greeting use.
            Assert.Contains("\"Choose " + LocalizationManager.I.getVal(coachId + "_name") + "\"", app.Screen);
            Device.Tap("selectCoachButton");
            app.RunUntil(() => Device.Find("bookConsultationPopup/skipButton") != null, 60, "the consultation page");
            Device.Tap("bookConsultationPopup/skipButton");
            app.Run(1);

            Assert.Contains("\"Hi, I am " + LocalizationManager.I.getVal(coachId + "_name") + ". Let me get to know you!\"", app.Screen);
            Device.Tap("motivationHigh");
            Device.Tap("OnboardingGetToKnowYouPanel/nextButton");
            app.Run(0.5f);
            Device.Tap("commitmentMedium");
            Device.Tap("OnboardingGetToKnowYouPanel/nextButton");
            app.Run(1);
            Device.Tap("activeButton");
            app.Run(1);
            // The active goal button sets a 9000-step daily goal, which the server later stores
            // together with the points goal.
            Assert.Contains("\"Walk 9000 steps a day\"", app.Screen);
            Device.Tap("OnboardingSetGoalPanel/nextButton");
            // This test waits for notNowButton instead of nextButton, because it reaches Home
            // without connecting a step tracker.
            app.RunUntil(() => Device.Find("OnboardingStepsTrackingPanel/notNowButton") != null, 60, "the steps page");
            Device.Tap("notNowButton");
            app.WaitForScene("HomeScene");

            // Reads the server's stored account once Home is shown: the coach, goals, answers and
            // the registration weight of 75 all have to be persisted.
            var a = BackEnd.App.Store.Accounts[account];
            Assert.Equal(coachId, a.SelectedCoach);
            Assert.Equal(1200, (int)a.GoalData["goalHealthPoints"]);
            Assert.Equal(9000, (int)a.GoalData["goalSteps"]);
            Assert.Equal(68, (double)a.GoalData["goalWeight"]);
            // The High motivation tap is stored as 3 and the Medium commitment tap as 2.
            Assert.Equal(3, (int)a.ExtraData["motivation"]);
            Assert.Equal(2, (int)a.ExtraData["healthCommitment"]);
            Assert.Contains(a.Weights.Values, w => w == 75);
        }

        [Fact]
        public void TargetWeightOutOfRangeIsRefused()
        {
            var app = StartOnboarding(NewAccount());
            // A target of 20 is below the minimum of 30 that the error message is formatted with,
            // so the page refuses it.
            EnterTargetWeight(app, "20");
            Device.Tap("verifyDataView/nextButton");
            app.Run(2);
            Assert.Contains(string.Format(LocalizationManager.I.getVal("tooSmallNumberErrorFormat"), 30), app.Screen);
            // The verify-data next button is still on screen, which shows the refusal kept the
            // user on that page.
            Assert.Contains("verifyDataView/nextButton", app.Screen);
        }

        [Fact]
        public void GoogleFitWithStepsConnectsOnTheLastPage()
        {
            // The steps file holds one line, yesterday's date and 6400 steps, and StartOnboarding
            // passes its path to the device through DEVICE_STEPS_FILE.
            var steps = Path.GetTempFileName();
            File.WriteAllText(steps, DateTime.Today.AddDays(-1).ToString("yyyy-MM-dd") + " 6400\n");
            var app = StartOnboarding(NewAccount(), steps);
            ToStepsTracking(app, 0, "sedentaryButton");
            Device.Tap("OnboardingStepsTrackingPanel/nextButton");
            app.Run(1);
            Assert.Contains("dialog: " , app.Screen);
            Assert.Contains(LocalizationManager.I.getVal("onboardingConnectedSuccess"), app.Screen);
            // Connecting through the dialog sets the client's step tracker to the default health
            // source before the dialog is confirmed.
            Assert.Equal(StepTracker.DefaultHealth, User.I.SelectedStepTracker);
            Device.Dialog(LocalizationManager.I.getVal("confirm"));
            app.WaitForScene("HomeScene");
        }

        [Fact]
        public void AStepTrackerAlreadyConnectedOnThisPhoneIsKept()
        {
            var app = StartOnboarding(NewAccount());
            // Setting the tracker before the steps page simulates an earlier connection, so the
            // page shows the connected details and next goes to Home without a dialog.
            User.I.SelectedStepTracker = StepTracker.DefaultHealth;   // Google Fit, connected earlier on this phone
            ToStepsTracking(app, 0, "sedentaryButton");
            app.Run(1);
            Assert.Contains(LocalizationManager.I.getVal("trackMyStepsConnectedDetails"), app.Screen);
            Assert.Equal(StepTracker.DefaultHealth, User.I.SelectedStepTracker);
            Device.Tap("OnboardingStepsTrackingPanel/nextButton");
            app.WaitForScene("HomeScene");
            Assert.Equal(StepTracker.DefaultHealth, User.I.SelectedStepTracker);
        }

        [Fact]
        public void WithoutGoogleFitTheUserIsToldToInstallIt()
        {
            // No steps file is set here, so the steps page asks the user to install Google Fit and
            // onboarding stays open.
            var app = StartOnboarding(NewAccount());
            ToStepsTracking(app, 0, "sedentaryButton");
            Device.Tap("OnboardingStepsTrackingPanel/nextButton");
            app.Run(1);
            Assert.Contains(LocalizationManager.I.getVal("googleFitNotInstalled"), app.Screen);
            Assert.Equal("OnboardingScene", SceneManager.GetActiveScene().name);
        }
    }
}
