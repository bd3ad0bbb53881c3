// The developer tools: the on-device debug console (DebugCanvasManager on the debug canvas that LaunchSceneManager
// instantiates in a development build), the push sender, the video test, and LaunchSceneManager's context-menu actions.
using System;
using System.Linq;
using Player;
using UnityEngine;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Exercises the development tools on the debug canvas that the app instantiates at launch.
    /// Each test starts from a fresh AppSession on LoginScene. The trigger, the console and the
    /// video test are driven by taps, while the push sender and the LaunchSceneManager actions are
    /// called by method name through Device.Call. PlayerPrefs keep debug mode and the tracker user
    /// id across a restart, which is made by opening a new AppSession on the same dataPath.
    /// </summary>
    public class ToolsTests
    {
        static AppSession Launched()
        {
            var app = new AppSession();
            app.WaitForScene("LoginScene");
            // One second on LoginScene comes before callers tap the debug canvas.
            app.Run(1);
            return app;
        }

        static void TapTrigger(AppSession app, int times)
        {
            // Runs 0.1 s of frames after each tap, so each tap is handled in its own frames.
            for (int i = 0; i < times; i++) { Device.Tap("DebugCanvas(Clone)/debugTrigger"); app.Run(0.1f); }
        }

        [Fact]
        public void SevenTapsTurnDebugModeOnAndTheConsoleKeepsTheLastFiftyEntries()
        {
            var app = Launched();
            // Six taps leave the trigger in place. The seventh turns debug mode on, removes the
            // trigger and saves debugModeOn as 1.
            TapTrigger(app, 6);
            Assert.Contains("DebugCanvas(Clone)/debugTrigger", app.Screen);
            TapTrigger(app, 1);
            Assert.DoesNotContain("debugTrigger", app.Screen);
            Assert.Equal(1, PlayerPrefs.GetInt("debugModeOn"));

            Device.Tap("showDebugPanelButton");
            Debug.Log("hello console");
            // Logs and errors are listed, and an error carries a stack trace marker. Warnings are
            // left out.
            Debug.LogWarning("a warning is left out");
            Debug.LogError("something failed");
            app.Run(0.5f);
            Assert.Contains("[Log]\t\thello console", app.Screen);
            Assert.Contains("[Error]\t\tsomething failed\\n[stacktrace]", app.Screen);
            Assert.DoesNotContain("a warning is left out", app.Screen);

            // Worked count: one log, one error and 70 entries make 72 entries. Only 50 remain, so
            // the last child, at index 49, holds "entry 69".
            for (int i = 0; i < 70; i++) Debug.Log("entry " + i);
            app.Run(2);
            var list = Device.Find("DebugPanel/logList").transform;
            Assert.Equal(50, list.childCount);
            Assert.Contains("entry 69", list.GetChild(49).GetComponent<UnityEngine.UI.Text>().text);

            Device.Tap("DebugPanel/clearButton");
            app.Run(0.2f);
            Assert.DoesNotContain("entry 69", app.Screen);

            // debug mode stays on for the next start, until turned off
            app = new AppSession(app.dataPath);
            app.WaitForScene("LoginScene");
            app.Run(1);
            Assert.Contains("showDebugPanelButton", app.Screen);
            Device.Tap("showDebugPanelButton");
            // Turning debug mode off brings the trigger back and stores debugModeOn as 0.
            Device.Tap("DebugPanel/debugOffButton");
            app.Run(0.2f);
            Assert.Contains("DebugCanvas(Clone)/debugTrigger", app.Screen);
            Assert.Equal(0, PlayerPrefs.GetInt("debugModeOn"));
        }

        [Fact]
        public void PushSenderPostsTheSamplePushToPushy()
        {
            var app = Launched();
            int before = BackEnd.App.Store.Pushes.Count;
            Device.Call("DebugCanvas(Clone)", "SendPushNotificationInUnityEditor.sendPushNotification", null);
            app.RunUntil(() => BackEnd.App.Store.Pushes.Count > before, 10, "the push");
            var push = BackEnd.App.Store.Pushes.Last();
            // The sample push carries a fixed title and the placeholder device token.
            Assert.Equal("Health app pro", (string)push["data"]["title"]);
            Assert.Equal("DEVICE_TOKEN", (string)push["tokens"][0]);
        }

        [Fact]
        public void VideoTestPlaysTheTestStreamOrShowsWhyItCannot()
        {
            var app = Launched();
            TapTrigger(app, 7);
            Device.Tap("showDebugPanelButton");
            var text = Device.Find("VideoTest/text").GetComponent<UnityEngine.UI.Text>();
            // The text counts seconds while the clip plays and reads "paused" with the total once
            // it ends.
            app.RunUntil(() => text.text == "1 s", 10, "the clip to play");
            app.RunUntil(() => text.text == "paused (10 s)", 15, "the clip to end");

            // the stream can't be had: the error stays on the text
            app = Launched();
            TapTrigger(app, 7);
            // The server is repointed before the panel opens, so the stream request fails.
            Environment.SetEnvironmentVariable("APP_SERVER", "http://127.0.0.1:9");
            Device.Tap("showDebugPanelButton");
            text = Device.Find("VideoTest/text").GetComponent<UnityEngine.UI.Text>();
            app.RunUntil(() => text.text.StartsWith("error received: "), 10, "the error");
            app.Run(0.5f);
            app.ServerUp();
            // Even after half a second more, and with the server back, the error text must still
            // be on the text component.
            Assert.StartsWith("error received: ", text.text);
        }

        [Fact]
        public void LaunchContextMenusDeleteTheValidicUserAndAllPlayerPrefs()
        {
            var app = new AppSession();
            app.SignIn();
            // Waits until sign-in has set serviceAccount, so the restart has a signed-in user to
            // keep.
            app.RunUntil(() => User.I.serviceAccount != null, 30, "the sign-in");
            // A stored tracker user id for DeleteValidicUser to remove.
            PlayerPrefs.SetString("ValidicUserId", "validic-1");
            PlayerPrefs.Save();

            // the next start: the actions run on the launch screen
            app = new AppSession(app.dataPath);
            Device.Call("LaunchSceneManager", "LaunchSceneManager.DeleteValidicUser", null);
            Assert.False(PlayerPrefs.HasKey("ValidicUserId"));
            // Removing the tracker user leaves the signed-in account in place.
            Assert.NotNull(User.I.serviceAccount);
            Device.Call("LaunchSceneManager", "LaunchSceneManager.DeletePlayerPrefs", null);
            app.WaitForScene("LoginScene");
            // Clearing all PlayerPrefs drops the sign-in, so the app goes on to LoginScene and
            // serviceAccount is null.
            Assert.Null(User.I.serviceAccount);
        }
    }
}
