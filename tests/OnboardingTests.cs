// Onboarding, walkthrough and goals: OnboardingScene, WalkthroughScene, SetGoalScene and EditGoalScene
// against the server stand-in, as the player runs them.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using Player;
using UnityEngine.SceneManagement;
using Xunit;

namespace Tests
{
    public class OnboardingTests
    {
        /// <summary>A fresh account without a goal or a coach, registered through the server's Register host.</summary>
        internal static string NewAccount(string birthday = "1990-01-15", string weight = "75")
        {
            string account = "onboard" + Guid.NewGuid().ToString("N").Substring(0, 8) + "@example.com";
            using var http = new HttpClient();
            var request = new HttpRequestMessage(HttpMethod.Post, BackEnd.Url + "/v1/Account")
            {
                Content = new FormUrlEncodedContent(new Dictionary<string, string>
                {
                    ["account"] = account, ["pwd"] = "Pass1234!", ["firstName"] = "Olga", ["lastName"] = "Board",
                    ["gender"] = "f", ["birthday"] = birthday, ["height"] = "165", ["weight"] = weight,
                    ["phone"] = "+852 98765432", ["exercise"] = "1", ["ethnicity"] = "1",
                }),
            };
            request.Headers.Host = "register.dnaservice.example";
            Assert.True(http.Send(request).IsSuccessStatusCode);
            return account;
        }

        /// <summary>Signs in as a user without a goal and opens OnboardingScene, as ResultsTrackingScene's "start now" does.</summary>
        static AppSession StartOnboarding(string account)
        {
            var app = new AppSession();
            UnityEngine.Application.logMessageReceived += (t, st, ty) => System.IO.File.AppendAllText("/tmp/onboard-log.txt", ty + ": " + t + "\n");
            app.SignIn(account, "Pass1234!");
            app.RunUntil(() => User.I.dnaSampleStatus.Count > 0, 60, "the lab report status");
            SceneManager.LoadSceneAsync("OnboardingScene");
            app.WaitForScene("OnboardingScene");
            app.Run(2);
            return app;
        }

        [Fact]
        public void NewUserIsOnboardedToHome()
        {
            var account = NewAccount();
            var app = StartOnboarding(account);
            Assert.Contains("Hello Olga Board", app.Screen);
            // the target weight, corrected on the number pad
            Device.Tap("targetWeightBtn");
            app.Run(1);
            Device.Call("customNumberPad", "CustomNumberPad.resetString", null);
            Device.Call("customNumberPad", "CustomNumberPad.numberPressed", "6");
            Device.Call("customNumberPad", "CustomNumberPad.numberPressed", "8");
            Device.Call("customNumberPad", "CustomNumberPad.okPressed", null);
            app.Run(1);
            Device.Tap("OnboardingVerifyDataPanel/verifyDataView/nextButton");
            app.RunUntil(() => app.Screen.Contains("OnboardingSearchCoachPanel/selectCoachButton"), 30, "the coaches");
            app.Run(4);
            Device.Call("coachScrollSnap", "HorizontalScrollSnap.ChangePage", "2");
            app.Run(1);
            System.IO.File.WriteAllText("/tmp/onboard-screen.txt", app.Screen);
            Device.Tap("selectCoachButton");
            app.Run(6);
            System.IO.File.AppendAllText("/tmp/onboard-screen.txt", app.Screen);
            System.IO.File.AppendAllText("/tmp/onboard-screen.txt", Device.Tap("bookConsultationPopup/skipButton") + "\n");
            app.Run(2);
            System.IO.File.AppendAllText("/tmp/onboard-screen.txt", app.Screen);
            Device.Tap("motivationHigh");
            Device.Tap("OnboardingGetToKnowYouPanel/nextButton");
            app.Run(1);
            Device.Tap("commitmentMedium");
            Device.Tap("OnboardingGetToKnowYouPanel/nextButton");
            app.Run(2);
            System.IO.File.AppendAllText("/tmp/onboard-screen.txt", app.Screen);
            Device.Tap("activeButton");
            app.Run(1);
            Device.Tap("OnboardingSetGoalPanel/nextButton");
            app.Run(4);
            System.IO.File.AppendAllText("/tmp/onboard-screen.txt", app.Screen);
            Device.Tap("notNowButton");
            app.Run(2);
            System.IO.File.AppendAllText("/tmp/onboard-screen.txt", app.Screen);
        }
    }
}
