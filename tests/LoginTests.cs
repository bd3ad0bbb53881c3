// The jobs of LoginScene: sign in, the errors of the form, forgot password, back, and sign out.
using System.Linq;
using ServerStandIn;
using UnityEngine;
using UnityEngine.SceneManagement;
using Player;
using Xunit;

namespace Tests
{
    public class LoginTests
    {
        /// <summary>A fresh account on the server, with a kit in the given lab states and no goal.</summary>
        public static string NewAccount(params string[] kitStates)
        {
            var name = "user" + System.Guid.NewGuid().ToString("N").Substring(0, 8) + "@example.com";
            var a = new Account
            {
                Name = name, Password = "Pass1234!", ServiceAccount = BackEnd.App.Store.NewServiceAccount(), Email = name,
                FirstName = "Test", LastName = "User", Gender = "m", Birthday = "1980-01-01",
                Height = 175, Weight = 80, Waist = 95, Exercise = 1, Kit = "TEST" + name.Substring(4, 8).ToUpperInvariant(), CreatedAt = Store.Now,
            };
            // With no states given, the kit gets a single "Registered" entry. Otherwise each state
            // is stamped with Store.Now in the order given, so the last one is the current state.
            foreach (var s in kitStates.Length == 0 ? new[] { "Registered" } : kitStates) a.KitStatus.Add((s, Store.Now));
            // The account is stored under Store.Lock, as the other writes to the store are.
            lock (BackEnd.App.Store.Lock) BackEnd.App.Store.Accounts[name] = a;
            return name;
        }

        [Fact]
        public void SignInStoresTheSessionStartsPushAndOpensHomeSceneForAUserWithAGoal()
        {
            var app = new AppSession();
            app.SignIn();
            app.WaitForScene("HomeScene");
            // The service account must both be in memory and be written to playerprefs.txt, as a
            // tab-separated line in the session's data path.
            Assert.Equal("SA100001", User.I.serviceAccount);
            Assert.Contains("serviceAccount\tSA100001", System.IO.File.ReadAllText(System.IO.Path.Combine(app.dataPath, "playerprefs.txt")));
            Assert.Equal(DNASampleStatus.State.ReportComplete, User.I.dnaSampleStatus.Last().state);
            // The push token reaches the server after the scene change, so the test waits for it
            // instead of asserting at once.
            app.RunUntil(() => BackEnd.App.Store.Accounts["demo@example.com"].DeviceTokens.Contains(User.I.deviceToken), 10, "the push token on the server");
        }

        [Fact]
        public void WrongPasswordAndEmptyFieldsShowTheServersMessageAndTheFormWorksAgain()
        {
            var app = new AppSession();
            // A wrong password keeps LoginScene with the server's message. An emptied password
            // field gives the empty-field message. The last tap shows the button takes input again
            // after both errors.
            app.SignIn("demo@example.com", "wrong");
            app.RunUntil(() => app.Screen.Contains("Incorrect account or password."), 10, "the error line");
            Assert.Equal("LoginScene", SceneManager.GetActiveScene().name);

            Device.Type("LoginPanel/pwdInput", "");
            Device.Tap("LoginPanel/signinButton");
            app.RunUntil(() => app.Screen.Contains("This field cannot be empty."), 10, "the empty-field message");

            Device.Type("LoginPanel/pwdInput", "Demo1234!");
            Assert.StartsWith("tapped", Device.Tap("LoginPanel/signinButton"));
            app.WaitForScene("HomeScene");
        }

        [Fact]
        public void ForgotPasswordSendsTheMailForAKnownEmailOnlyThenBackToSignIn()
        {
            var account = NewAccount();
            var app = new AppSession();
            app.WaitForScene("LoginScene");
            app.Run(1);
            // Calls toLoginPanel on ActivatePanel directly to move from the first panel to the
            // sign-in panel.
            Device.Call("ActivatePanel", "ActivatePanelController.toLoginPanel", null);
            app.Run(1);
            Device.Tap("LoginPanel/forgetPwdButton");
            app.Run(1);

            // An unknown address gives the not-found message and sends no mail. A known account
            // gets a mail in the server's outbox with its account and language "en".
            Device.Type("ForgotPwdPanel/emailInput", "nobody@example.com");
            Device.Tap("resetPwdButton");
            app.RunUntil(() => app.Screen.Contains("We could not find an account with this e-mail."), 10, "the unknown-email message");

            Device.Type("ForgotPwdPanel/emailInput", account);
            Device.Tap("resetPwdButton");
            app.RunUntil(() => Device.Find("EmailSentPanel/backToHomeButton") != null && Device.Find("ForgotPwdPanel") == null, 10, "the EmailSent panel");
            Assert.Contains("EmailSentPanel/text1  \"We have sent you an e-mail to reset your password.\"", app.Screen);
            var mail = BackEnd.App.Store.Outbox.Last();
            Assert.Equal(account, (string)mail["account"]);
            Assert.Equal("en", (string)mail["lang"]);

            Device.Tap("backToHomeButton");
            app.RunUntil(() => Device.Find("LoginPanel/signinButton") != null && Device.Find("EmailSentPanel") == null, 10, "the sign-in panel");
        }

        [Fact]
        public void BackOnTheFirstPanelReloadsLoginSceneAndOnTheSignInPanelGoesBackToIt()
        {
            var app = new AppSession();
            app.WaitForScene("LoginScene");
            app.Run(1);
            // The current scene manager is kept so that a reload can be detected: a different,
            // non-null instance means LoginScene was loaded again.
            var first = Object.FindObjectOfType<LoginSceneManager>();
            Device.Tap("LoginSceneManager/backButton");
            app.RunUntil(() => Object.FindObjectOfType<LoginSceneManager>() != first && Object.FindObjectOfType<LoginSceneManager>() != null, 10, "LoginScene reloaded");
            app.Run(1);

            Device.Call("ActivatePanel", "ActivatePanelController.toLoginPanel", null);
            app.Run(1);
            // On the sign-in panel, back returns to the first panel without reloading the scene.
            Device.Tap("LoginSceneManager/backButton");
            app.RunUntil(() => Device.Find("ActivatePanel/signInButton") != null && Device.Find("LoginPanel") == null, 10, "the first panel");
        }

        [Fact]
        public void SignOutClearsTheSessionAndTheNextLaunchOpensLoginScene()
        {
            // A kit still in the lab with no goal leads to ResultsTrackingScene. The test waits
            // until the logout button is interactable and the push token is on the server, so that
            // the token's removal can be observed.
            var account = NewAccount("Registered", "SampleInLab");
            var app = new AppSession();
            app.SignIn(account, "Pass1234!");
            app.WaitForScene("ResultsTrackingScene");
            app.RunUntil(() => Device.Find("logoutButton").GetComponent<CustomButton>().interactable, 10, "the logout button");
            var token = User.I.deviceToken;
            app.RunUntil(() => BackEnd.App.Store.Accounts[account].DeviceTokens.Contains(token), 10, "the push token on the server");
            bool loggedOut = false;
            // The handler is attached before the tap so the logout event cannot fire unseen.
            UserManager.I.UserDidLogout += () => loggedOut = true;

            Device.Tap("logoutButton");
            app.WaitForScene("LoginScene");
            Assert.True(loggedOut);
            Assert.Null(User.I.serviceAccount);
            app.RunUntil(() => !BackEnd.App.Store.Accounts[account].DeviceTokens.Contains(token), 10, "the push token removed");

            // A relaunch from the same data path must open LoginScene, which shows that the stored
            // session was cleared.
            new AppSession(app.dataPath).WaitForScene("LoginScene");
        }
    }
}
