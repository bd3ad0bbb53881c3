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
    }
}
