// The Unity player stand-in: builds LaunchScene from the scene table, runs the frame loop in
// real time, and takes the user's commands on standard input (see README).
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.IO;
using System.Threading;
using UnityEngine;
using Debug = UnityEngine.Debug;

namespace Player
{
    /// <summary>
    /// Stands in for the Unity player: instead of a window and touch input, it ticks frames from a
    /// stopwatch loop at about thirty per second, takes text commands from standard input one at a
    /// time between frames, and writes every log line to player.log but only errors to the console
    /// unless PLAYER_LOG is 1.
    /// </summary>
    public static class Program
    {
        const float FrameTime = 1f / 30f;

        public static int Main(string[] args)
        {
            Console.OutputEncoding = System.Text.Encoding.UTF8;
            // PLAYER_LOG=1 prints every log line; else errors only, and all lines go to player.log.
            bool verbose = Environment.GetEnvironmentVariable("PLAYER_LOG") == "1";
            var log = new StreamWriter(Path.Combine(Application.persistentDataPath, "player.log"), true) { AutoFlush = true };
            Debug.printToConsole = false;
            Application.logMessageReceived += (text, stack, type) =>
            {
                log.WriteLine(type + ": " + text);
                if (verbose || type == LogType.Error || type == LogType.Exception) Console.WriteLine("  (" + type.ToString().ToLower() + ") " + text);
            };

            var commands = new BlockingCollection<string>();
            new Thread(() =>
            {
                string line;
                while ((line = Console.ReadLine()) != null) commands.Add(line);
                commands.Add("quit");
            }) { IsBackground = true }.Start();

            Device.StartApp();
            var clock = Stopwatch.StartNew();
            double last = 0, busyUntil = 0;
            while (!Application.quitRequested)
            {
                double now = clock.Elapsed.TotalSeconds;
                // Each frame's delta is capped at a quarter of a second here, while Unity's
                // default maximum allowed timestep is a third of a second.
                UnityLoop.Tick((float)Math.Min(now - last, 0.25));
                last = now;
                if (now >= busyUntil && commands.TryTake(out var command))
                {
                    var result = Run(command.Trim(), out double wait);
                    if (result == null) break;
                    if (result.Length > 0) Console.WriteLine(result);
                    busyUntil = clock.Elapsed.TotalSeconds + wait;
                }
                double sleep = FrameTime - (clock.Elapsed.TotalSeconds - now);
                if (sleep > 0) Thread.Sleep(TimeSpan.FromSeconds(sleep));
            }
            return 0;
        }

        /// <summary>One command; null ends the player. A command gives the loop a short moment to answer.</summary>
        static string Run(string line, out double wait)
        {
            wait = 0.2;
            if (line.Length == 0 || line.StartsWith("#")) { wait = 0; return ""; }
            Console.WriteLine("> " + line);
            var parts = line.Split(new[] { ' ' }, 2);
            string rest = parts.Length > 1 ? parts[1].Trim() : "";
            switch (parts[0])
            {
                case "screen": return Device.Screen();
                case "tap": return Device.Tap(rest);
                case "type":
                    {
                        var p = rest.Split(new[] { ' ' }, 2);
                        return Device.Type(p[0], p.Length > 1 ? p[1] : "");
                    }
                case "drag":
                    {
                        var p = rest.Split(' ', StringSplitOptions.RemoveEmptyEntries);
                        var inv = System.Globalization.CultureInfo.InvariantCulture;
                        if (p.Length < 3 || !float.TryParse(p[1], System.Globalization.NumberStyles.Float, inv, out var dx)
                            || !float.TryParse(p[2], System.Globalization.NumberStyles.Float, inv, out var dy)) return "drag PATH DX DY";
                        return Device.Drag(p[0], dx, dy);
                    }
                case "call":
                    {
                        var p = rest.Split(new[] { ' ' }, 3);
                        if (p.Length < 2) return "call PATH Component.method [ARG]";
                        return Device.Call(p[0], p[1], p.Length > 2 ? p[2] : null);
                    }
                case "dialog": return Device.Dialog(rest);
                case "push": return AndroidPlugin.PushyMe.Receive(rest) ? "pushed " + rest : "say push {JSON}";
                case "link": return Device.Link(rest);
                case "scene":
                    return UnityEngine.SceneManagement.SceneManager.LoadSceneAsync(rest, UnityEngine.SceneManagement.LoadSceneMode.Additive) != null ? "opening " + rest : "";
                case "wait":
                    wait = double.TryParse(rest, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out var s) ? s : 1;
                    return "";
                case "quit": return null;
                default: return "commands: screen, tap PATH, type PATH TEXT, drag PATH DX DY, call PATH Component.method [ARG], dialog BUTTON, push {JSON}, link TEXT, scene NAME, wait SECONDS, quit";
            }
        }
    }
}
