// Test helpers: the server stand-in hosted in the test process, and an app session that starts the
// app as the player does, drives the frame loop with a simulated clock and acts as the user.
using System;
using System.IO;
using System.Linq;
using System.Threading;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Logging;
using Player;
using ServerStandIn;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    public static class BackEnd
    {
        /// <summary>
        /// One server for the whole test run, started on first use and shared by every session; the
        /// tests never run in parallel, so they take turns with it.
        /// </summary>
        static readonly Lazy<(WebApplication host, ServerApp app, string url)> running = new Lazy<(WebApplication, ServerApp, string)>(() =>
        {
            var builder = WebApplication.CreateBuilder();
            builder.Logging.ClearProviders();
            // Port 0 lets the OS pick a free port, so the real address is only known after start
            // and is read from host.Urls.
            builder.WebHost.UseUrls("http://127.0.0.1:0");
            var host = builder.Build();
            var app = new ServerApp(Path.Combine(AppContext.BaseDirectory, "data"));
            // A catch-all route: every path and method goes to the one handler.
            host.Map("/{**path}", (Func<HttpContext, System.Threading.Tasks.Task<IResult>>)app.Handle);
            host.StartAsync().GetAwaiter().GetResult();
            return (host, app, host.Urls.First());
        });
        public static ServerApp App => running.Value.app;
        public static string Url => running.Value.url;
    }

    public sealed class AppSession : IDisposable
    {
        /// <summary>
        /// A new folder per session makes each session a fresh install unless an earlier one's
        /// folder is passed in.
        /// </summary>
        public readonly string dataPath = Path.Combine(Path.GetTempPath(), "app-test-" + Guid.NewGuid().ToString("N"));

        /// <summary>A fresh install (or, given the data folder of an earlier session, the same device again).</summary>
        public AppSession(string reuseDataPath = null, bool serverUp = true)
        {
            if (reuseDataPath != null) dataPath = reuseDataPath;
            // Environment variables are process-wide, so two sessions must never be live at once.
            Environment.SetEnvironmentVariable("UNITY_DATA_PATH", dataPath);
            // With the server down, the app is pointed at a local port where nothing serves, so
            // its requests fail to connect.
            Environment.SetEnvironmentVariable("APP_SERVER", serverUp ? BackEnd.Url : "http://127.0.0.1:9");
            UnityEngine.Debug.printToConsole = false;
            Device.StartApp();
        }

        public void ServerUp() => Environment.SetEnvironmentVariable("APP_SERVER", BackEnd.Url);

        /// <summary>Runs frames of a simulated clock until the condition holds; real time passes too, for HTTP.</summary>
        public void RunUntil(Func<bool> condition, float seconds = 60, string what = "the condition")
        {
            // Each step advances the simulated clock by 1/30 s, so the 60 s default is 1800 frames
            // and takes at least 5.4 s of real time at 3 ms a frame.
            for (float t = 0; t < seconds; t += 1f / 30)
            {
                UnityLoop.Tick(1f / 30);
                if (condition()) return;
                Thread.Sleep(3);
            }
            Assert.Fail("timed out waiting for " + what + "\n" + Device.Screen());
        }

        public void Run(float seconds) { for (float t = 0; t < seconds; t += 1f / 30) { UnityLoop.Tick(1f / 30); Thread.Sleep(3); } }

        public void WaitForScene(string name) => RunUntil(() => SceneManager.GetActiveScene().name == name && SceneManager.GetActiveScene().isLoaded, 60, "scene " + name);

        public string Screen => Device.Screen();

        /// <summary>Signs in from the landing panel of LoginScene, as the user does.</summary>
        public void SignIn(string account = "demo@example.com", string password = "Demo1234!")
        {
            WaitForScene("LoginScene");
            Run(1);
            Device.Call("ActivatePanel", "ActivatePanelController.toLoginPanel", null);
            Run(1);
            Device.Type("LoginPanel/usernameInput", account);
            Device.Type("LoginPanel/pwdInput", password);
            Device.Tap("LoginPanel/signinButton");
        }

        public void Dispose() { }
    }
}
