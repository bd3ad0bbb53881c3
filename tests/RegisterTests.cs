// The registration jobs: RegisterScene's wizard against the server stand-in, as the player runs it.
using System;
using Player;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Each test runs the RegisterScene wizard, whose pages show a "n / 7" counter, then checks the
    /// server account or that none was made.
    /// </summary>
    public class RegisterTests
    {
        /// <summary>
        /// A GUID slice after the given prefix gives every test its own e-mail.
        /// </summary>
        static string NewEmail(string who) => who + Guid.NewGuid().ToString("N").Substring(0, 8) + "@example.com";

        static AppSession OpenRegisterScene()
        {
            var app = new AppSession();
            app.WaitForScene("LoginScene");
            app.Run(1);
            var exceptions = new System.Collections.Generic.List<string>();
            // Every exception logged while the scene changes is collected; the handler is removed
            // before the assertion, so later logs do not reach the list.
            Application.LogCallback onLog = (text, stack, type) => { if (type == LogType.Exception) exceptions.Add(text); };
            Application.logMessageReceived += onLog;
            // Calls the login panel's toRegisterScene directly instead of going through a button.
            Device.Call("ActivatePanel", "ActivatePanelController.toRegisterScene", null);
            app.WaitForScene("RegisterScene");
            app.Run(1);
            Application.logMessageReceived -= onLog;
            Assert.Empty(exceptions);
            return app;
        }

        /// <summary>The account form, the date of birth moved on the wheels by (years, months, days) from 1 Jan 1985
        /// (none chosen when <paramref name="years"/> is negative); no gender chosen when <paramref name="gender"/> is null.</summary>
        static void FillAccountForm(AppSession app, string email, string kit, int years = 0, int months = 0, int days = 0, string gender = "female")
        {
            Device.Type("lastName", "Chan");
            Device.Type("firstName", "Tai Man");
            Device.Type("account", email);
            Device.Type("confirmEmail", email);
            Device.Type("pwd", "Secret123!");
            Device.Type("phone", "91234567");
            // A negative years value skips the date picker entirely, which leaves the date of
            // birth unchosen.
            if (years >= 0)
            {
                Device.Tap("birthday/selectButton");
                app.Run(1);
                // Each wheel is dragged vertically by 100 units per step, so years 27 drags the
                // year wheel 2700 units.
                Device.Drag("datePicker/yearSelector", 0, years * 100);
                Device.Drag("datePicker/monthSelector", 0, months * 100);
                Device.Drag("datePicker/daySelector", 0, days * 100);
                app.Run(1);
                Device.Tap("datePicker/doneButton");
            }
            if (gender != null) Device.Tap("gender/options/" + gender);
            // The kit code is split four, four and the rest across its three inputs, so
            // "REGT0001ADLT" becomes REGT, 0001 and ADLT.
            Device.Type("kit/input", kit.Substring(0, 4));
            Device.Type("kit/input2", kit.Substring(4, 4));
            Device.Type("kit/input3", kit.Substring(8));
            app.Run(1.5f);
        }

        static void Next(AppSession app, string page, string expect)
        {
            // Runs 1.5 seconds of frames, taps the page's next button and waits up to 30 seconds
            // for the expected text.
            app.Run(1.5f);
            Device.Tap(page + "/nextButton");
            app.RunUntil(() => app.Screen.Contains(expect), 30, expect);
        }

        /// <summary>From the consent page to the last self-assessment page, every question answered.</summary>
        static void AnswerToLastPage(AppSession app)
        {
            // The consent toggle has to be on before the consent page lets the user move on.
            Device.Tap("agreeToggle");
            Next(app, "CustomerConsentPanel", "3 / 7");
            Next(app, "HealthQuestionnairePanel", "4 / 7");
            Device.Type("height", "170");
            Device.Type("weight", "65");
            Device.Type("waistCircumference", "80");
            Device.Tap("ethnicity/options/ethnicityAsian");
            Next(app, "SelfAssesmentPanelOne", "5 / 7");
            Device.Tap("exercise/options/active");
            Device.Type("selfAssessment.vegetables", "3");
            Next(app, "SelfAssesmentPanelTwo", "6 / 7");
            Device.Tap("selfAssessment.stress/options/stressMedium");
            Device.Tap("conditionNone");
            // The helper stops on page 6 without tapping next, so each caller decides how that
            // last submit goes.
            app.Run(1.5f);
        }

        [Fact]
        public void AdultRegistersThroughEveryPageAndThenSignsIn()
        {
            var email = NewEmail("adult");
            var app = OpenRegisterScene();
            Assert.Contains("Getting started", app.Screen);
            FillAccountForm(app, email, "REGT0001ADLT");
            // With no wheel movement, the date of birth stays at the wheels' starting date.
            Assert.Contains("01 Jan 1985", app.Screen);
            Next(app, "RegisterPanel", "2 / 7");
            AnswerToLastPage(app);
            Device.Tap("SelfAssesmentPanelThree/nextButton");
            app.RunUntil(() => app.Screen.Contains("7 / 7"), 30, "the thank-you page");
            Assert.Contains("\"Chan Tai Man\"", app.Screen);
            Assert.Contains("\"REGT0001ADLT\"", app.Screen);

            var account = BackEnd.App.Store.Accounts[email];
            // The tuple compares several stored fields at once: the phone gains the "+852 " prefix
            // and the female choice is stored as "f".
            Assert.Equal(("1985-01-01", "f", "+852 91234567", "REGT0001ADLT"), (account.Birthday, account.Gender, account.Phone, account.Kit));
            // The active exercise choice is stored as 2.0 and the Asian ethnicity choice as 1.
            Assert.Equal((170.0, 65.0, 80.0, 2.0, 1), (account.Height, account.Weight, account.Waist, account.Exercise, account.Ethnicity));
            Assert.Contains("\"healthConditions\":\"[none]\"", account.RegistrationFields["selfassessment"]);

            // A separate session signs in with the new credentials and waits for the registered
            // kit code to reach the client.
            var again = new AppSession();
            again.SignIn(email, "Secret123!");
            again.RunUntil(() => User.I.kitcode == "REGT0001ADLT", 30, "the new account's lab status");
        }

        [Fact]
        public void UnderEighteenSeesTheNoticeAndIsSubmittedFromTheFirstPage()
        {
            var email = NewEmail("minor");
            var app = OpenRegisterScene();
            // Moving the wheels by 27 years, 5 months and 9 days gives a birth date under 18, so
            // the parental-consent notice is shown.
            FillAccountForm(app, email, "REGT0002MINR", years: 27, months: 5, days: 9);
            Assert.Contains("10 Jun 2012", app.Screen);
            Assert.Contains("Users under 18 need a parent's consent.", app.Screen);
            var logged = new System.Collections.Generic.List<string>();
            Application.LogCallback onLog = (text, stack, type) => logged.Add(text);
            Application.logMessageReceived += onLog;
            // For a minor, next on the first page submits at once and jumps to page 7, so no
            // height is sent.
            Device.Tap("RegisterPanel/nextButton");
            app.RunUntil(() => app.Screen.Contains("7 / 7"), 30, "the thank-you page");
            Application.logMessageReceived -= onLog;

            var account = BackEnd.App.Store.Accounts[email];
            Assert.Equal("2012-06-10", account.Birthday);
            Assert.False(account.RegistrationFields.ContainsKey("height"));
            // The submit log masks the password as *** and never prints the password or the
            // birthday.
            Assert.Contains("pwd => ***", logged);
            Assert.DoesNotContain(logged, line => line.Contains("Secret123!") || line.Contains("birthday => 2012-06-10"));
        }

        [Theory]
        [InlineData(0)]
        [InlineData(27)]
        public void AnOptionalFieldLeftEmptyIsSentEmpty(int years)
        {
            var email = NewEmail("optional");
            // Each run registers its own kit with an empty entry, so both cases can submit.
            var kit = "OPTL" + Guid.NewGuid().ToString("N").Substring(0, 8).ToUpperInvariant();
            lock (BackEnd.App.Store.Lock) BackEnd.App.Store.Kits[kit] = "";
            var app = OpenRegisterScene();
            // Making gender optional and choosing none shows that the empty field is still sent,
            // and the server stores an empty string.
            Device.Find("gender").GetComponent<RegisterOptionsFieldController>().isRequired = false;   // a form whose gender is optional
            FillAccountForm(app, email, kit, years, 5, 9, gender: null);
            Device.Tap("RegisterPanel/nextButton");
            if (years == 0)
            {
                app.RunUntil(() => app.Screen.Contains("2 / 7"), 30, "the consent page");
                AnswerToLastPage(app);
                Device.Tap("SelfAssesmentPanelThree/nextButton");
            }
            app.RunUntil(() => app.Screen.Contains("7 / 7"), 30, "the thank-you page");
            Assert.Equal("", BackEnd.App.Store.Accounts[email].Gender);
        }

        [Fact]
        public void TheDateOfBirthMustBeChosen()
        {
            var app = OpenRegisterScene();
            FillAccountForm(app, NewEmail("nodob"), "REGT0003OPEN", years: -1);
            // Without a date of birth, next is disabled; tapping it leaves the wizard on page 1.
            Assert.Contains("RegisterPanel/nextButton  [button] (disabled)", app.Screen);
            Device.Tap("RegisterPanel/nextButton");
            app.Run(3);
            Assert.Contains("1 / 7", app.Screen);
        }

        [Fact]
        public void MistakesOnTheAccountFormKeepTheUserThereWithTheirMessages()
        {
            var app = OpenRegisterScene();
            // A bad e-mail, a digit in the last name, a mismatched confirmation and a kit code the
            // server refuses are all shown together, and no account is created.
            FillAccountForm(app, "no-at-sign.example.com", "ZZZZ0203ABCD");
            Device.Type("lastName", "Chan2");
            Device.Type("confirmEmail", "other@example.com");
            app.Run(1.5f);
            Device.Tap("RegisterPanel/nextButton");
            app.RunUntil(() => app.Screen.Contains("This kit code is not valid."), 30, "the kit check");
            app.Run(1);
            var screen = app.Screen;
            Assert.Contains("lastName/errorMessageLabel  \"Please enter valid data.\"", screen);
            Assert.Contains("account/errorMessageLabel  \"Please enter valid data.\"", screen);
            Assert.Contains("confirmEmail/errorMessageLabel  \"The e-mail addresses do not match.\"", screen);
            Assert.Contains("1 / 7", screen);
            Assert.False(BackEnd.App.Store.Accounts.ContainsKey("no-at-sign.example.com"));
        }

        [Fact]
        public void LaterPagesHoldTheUserUntilAnswered()
        {
            var app = OpenRegisterScene();
            FillAccountForm(app, NewEmail("held"), "REGT0003OPEN");
            Next(app, "RegisterPanel", "2 / 7");
            // Next without consent shows the terms notice and stays on page 2.
            Device.Tap("CustomerConsentPanel/nextButton");
            app.Run(1);
            Assert.Contains("By continuing you accept the Terms of Service and Privacy Policy.", app.Screen);
            Assert.Contains("2 / 7", app.Screen);

            Device.Tap("agreeToggle");
            Next(app, "CustomerConsentPanel", "3 / 7");
            Next(app, "HealthQuestionnairePanel", "4 / 7");
            // A height of 300 is over the 250 limit; next stays disabled until an ethnicity is
            // chosen, and then the limit message stops the user on page 4.
            Device.Type("height", "300");
            Device.Type("weight", "65");
            Device.Type("waistCircumference", "80");
            app.Run(1.5f);
            Assert.Contains("SelfAssesmentPanelOne/nextButton  [button] (disabled)", app.Screen);   // no ethnicity yet
            Device.Tap("ethnicity/options/ethnicityAsian");
            Next(app, "SelfAssesmentPanelOne", "The value must be at most 250.");
            Assert.Contains("4 / 7", app.Screen);
        }

        [Fact]
        public void AnAccountThatExistsIsRefusedOnTheLastPage()
        {
            var app = OpenRegisterScene();
            FillAccountForm(app, "alex@example.com", "REGT0003OPEN");
            Next(app, "RegisterPanel", "2 / 7");
            AnswerToLastPage(app);
            Device.Tap("SelfAssesmentPanelThree/nextButton");
            // An existing account is only refused on the final submit; the wizard stays on page 6
            // and the kit keeps its empty entry.
            app.RunUntil(() => app.Screen.Contains("This account already exists."), 30, "the refusal");
            Assert.Contains("6 / 7", app.Screen);
            Assert.Equal("", BackEnd.App.Store.Kits["REGT0003OPEN"]);
        }

        [Fact]
        public void BackWalksThePagesToLoginSceneAndTheLinksOpen()
        {
            var app = OpenRegisterScene();
            Device.Tap("termsButton");
            Device.Tap("privacyButton");
            Assert.Contains("https://www.dnaservice.example/terms", Application.openedURLs);
            Assert.Contains("https://www.dnaservice.example/privacy", Application.openedURLs);
            FillAccountForm(app, NewEmail("back"), "REGT0003OPEN");
            Next(app, "RegisterPanel", "2 / 7");
            Device.Tap("CustomerConsentPanel/privacyButton");
            Assert.Contains("https://www.insurer.example/privacy-policy", Application.openedURLs);
            // Each back tap goes back one page, and a back tap on page 1 returns to LoginScene.
            Device.Tap("backButton");
            app.RunUntil(() => app.Screen.Contains("1 / 7"), 10, "the first page");
            Device.Tap("backButton");
            app.WaitForScene("LoginScene");
        }
    }
}
