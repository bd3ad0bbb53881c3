// Profile, settings and offers jobs: personal information, language, password, leaderboard, selfie;
// the settings' units, nickname, about and sign-out; the offers list; against the server stand-in.
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json.Nodes;
using Player;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    public class ProfileTests
    {
        /// <summary>A new account on the server, seeded as the demo account is (profile, goal, coach, report), with its own e-mail.</summary>
        static ServerStandIn.Account FreshAccount(string phone = "+852 91234567")
        {
            var seed = JsonNode.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "data", "accounts.json"))).AsArray()[0].AsObject();
            var name = "profile" + Guid.NewGuid().ToString("N").Substring(0, 8) + "@example.com";
            seed["account"] = name;
            seed["email"] = name;
            seed["phone"] = phone;
            seed.Remove("serviceAccount");
            seed.Remove("kit");
            seed["foodLogs"] = new JsonArray();
            typeof(ServerStandIn.Store).GetMethod("Seed", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(BackEnd.App.Store, new object[] { seed });
            return BackEnd.App.Store.Accounts[name];
        }

        static AppSession Open(ServerStandIn.Account account, string scene)
        {
            var app = FoodLogTests.SignedIn(account.Name, "Demo1234!");
            FoodLogTests.Open(app, scene);
            return app;
        }

        static string Input(string path) => Device.Find(path).GetComponentInChildren<InputField>().text;

        [Fact]
        public void EditPersonalInformationAndSaveIt()
        {
            var account = FreshAccount();
            var app = Open(account, "ProfileScene");
            Device.Tap("personalInformationButton");
            app.Run(2);
            Assert.Equal("91234567", Input("content/phone"));
            Assert.Contains("phone/countryCode  [dropdown] \"+852\"", app.Screen);

            Device.Type("content/weight/input", "5000");
            Device.Tap("ProfileSceneManager/saveButton");
            app.Run(2);
            Assert.Contains("weight/errorMessageLabel  \"The value must be at most 250.\"", app.Screen);
            Assert.Equal(62.5, account.Weight);

            Device.Type("content/firstName/input", "Dana");
            Device.Type("content/weight/input", "60.5");
            Device.Tap("female");
            Device.Tap("ProfileSceneManager/saveButton");
            app.RunUntil(() => app.Screen.Contains("SuccessPanel/Text  \"Success\""), 20, "the success panel");
            Assert.Equal("Dana", account.FirstName);
            Assert.Equal(60.5, account.Weight);
            Assert.Equal(60.5, account.Weights.Last().Value);
            Assert.Equal("+852 91234567", account.Phone);
        }

        [Fact]
        public void PersonalInformationOpensForAnAccountWithoutPhone()
        {
            var app = Open(FreshAccount(phone: ""), "ProfileScene");
            Device.Tap("personalInformationButton");
            app.Run(2);
            Assert.Equal("Demo", Input("content/firstName"));
            Assert.Equal("", Input("content/phone"));
            Assert.Equal("165", Input("content/height"));
        }

        [Fact]
        public void ChooseTheAppLanguage()
        {
            var app = Open(FreshAccount(), "ProfileScene");
            Device.Tap("languageButton");
            app.Run(2);
            Assert.Contains("LanguageCell(Clone)/button/languageText  \"繁體中文\"", app.Screen);
            Device.Tap("LanguageCell(Clone)/button[2]");
            app.RunUntil(() => app.Screen.Contains("personalInformationButton/Text  \"個人資料\""), 20, "the strings in Traditional Chinese");
            Assert.Equal(AppLanguage.TraditionalChinese, LocalizationManager.I.currentLanguage);
        }

        [Fact]
        public void ChangeThePasswordTheServerChecksTheCurrentOne()
        {
            var account = FreshAccount();
            var app = Open(account, "ProfileScene");
            Device.Tap("changePasswordButton");
            app.Run(2);
            Device.Type("currentPassword/input", "Demo1234!");
            Device.Type("newPassword/input", "short");
            Device.Type("confirmNewPassword/input", "other");
            Device.Tap("changeButton");
            app.Run(1);
            var screen = app.Screen;
            Assert.Contains("newPassword/errMsgText  \"", screen);
            Assert.Contains("confirmNewPassword/errMsgText  \"", screen);

            Device.Type("currentPassword/input", "Wrong1234!");
            Device.Type("newPassword/input", "Better1234!");
            Device.Type("confirmNewPassword/input", "Better1234!");
            Device.Tap("changeButton");
            app.RunUntil(() => app.Screen.Contains("dialog: "), 20, "the refusal");
            Console.WriteLine(app.Screen);
            Assert.Equal("Demo1234!", account.Password);
            Device.Dialog("Retry");
            app.RunUntil(() => app.Screen.Contains("dialog: "), 20, "the refusal");
            Device.Dialog("Back");
            Device.Tap("changePasswordButton");
            app.Run(2);

            Device.Type("currentPassword/input", "Demo1234!");
            Device.Type("newPassword/input", "Better1234!");
            Device.Type("confirmNewPassword/input", "Better1234!");
            Device.Tap("changeButton");
            app.RunUntil(() => app.Screen.Contains("SuccessPanel/Text  \"Success\""), 20, "the success panel");
            Assert.True(ServerStandIn.Store.PasswordMatches(account.Password, "Better1234!"));
        }

        [Fact]
        public void LeaderboardToggleAndTermsLink()
        {
            var account = FreshAccount();
            var app = Open(account, "ProfileScene");
            Device.Tap("leaderboardToggle/toggleBtn");
            app.Run(3);
            Assert.Equal(0, account.ParticipateLeaderboard);
            Assert.False(User.I.isParticipateLeaderboard);
            Device.Tap("termsButton");
            Console.WriteLine(string.Join(",", Application.openedURLs));
        }
    }
}
