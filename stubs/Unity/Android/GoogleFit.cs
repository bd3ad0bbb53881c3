// Stand-in for the native plug-in's Java class renvivel.com.hk.renvivelunitynativeplugin.GoogleFit: daily step counts read from the file that DEVICE_STEPS_FILE names.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.Json.Nodes;
using UnityEngine;

namespace AndroidPlugin
{
    /// <summary>
    /// The steps file holds one day a line, "yyyy-MM-dd steps" ('#' starts a comment); it is read at each request.
    /// Without DEVICE_STEPS_FILE the device has no Google Fit: requests answer hasError with "googleFitNotInstalled".
    /// The connection (the user's grant) is kept in a file under Application.persistentDataPath, as Google keeps it.
    /// </summary>
    [JavaClass("renvivel.com.hk.renvivelunitynativeplugin.GoogleFit")]
    public static class GoogleFit
    {
        const string NotInstalled = "googleFitNotInstalled";
        static string StepsFile => Environment.GetEnvironmentVariable("DEVICE_STEPS_FILE");
        static bool Installed => !string.IsNullOrEmpty(StepsFile);
        static string FlagFile => Path.Combine(Application.persistentDataPath, "native-googlefit-connected.txt");

        /// <summary>Whether the user has connected the app to Google Fit.</summary>
        public static bool connected
        {
            get => File.Exists(FlagFile);
            set { if (value) File.WriteAllText(FlagFile, "connected"); else if (File.Exists(FlagFile)) File.Delete(FlagFile); }
        }

        public static void connect(string requestId)
        {
            if (!Installed) { UnityPlayer.Callback(requestId, NotInstalled, true); return; }
            connected = true;
            Debug.Log("[native] Google Fit connected");
            UnityPlayer.Callback(requestId, "true", false);
        }

        public static void isConnected(string requestId) =>
            UnityPlayer.Callback(requestId, Installed && connected ? "true" : "false", false);

        public static void disconnect(string requestId)
        {
            connected = false;
            Debug.Log("[native] Google Fit disconnected");
            UnityPlayer.Callback(requestId, "true", false);
        }

        /// <summary>Answers {"yyyy-MM-dd": steps, ...} for every day from startDate to endDate (inclusive, 0 where the file has none).
        /// Asking for data signs the user in (the grant is given), as the plug-in's first request does.</summary>
        public static void getData(string requestId, string startDate, string endDate)
        {
            if (!Installed) { UnityPlayer.Callback(requestId, NotInstalled, true); return; }
            DateTime start, end;
            if (!DateTime.TryParseExact(startDate, "yyyy-MM-dd", CultureInfo.InvariantCulture, DateTimeStyles.None, out start)
                || !DateTime.TryParseExact(endDate, "yyyy-MM-dd", CultureInfo.InvariantCulture, DateTimeStyles.None, out end))
            {
                UnityPlayer.Callback(requestId, "invalid date range: " + startDate + " - " + endDate, true);
                return;
            }
            connected = true;
            var steps = ReadSteps();
            var result = new JsonObject();
            for (var d = start.Date; d <= end.Date; d = d.AddDays(1))
                result[d.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture)] = steps.TryGetValue(d, out var n) ? n : 0;
            Debug.Log("[native] Google Fit steps " + startDate + " to " + endDate + ": " + result.ToJsonString());
            UnityPlayer.Callback(requestId, result.ToJsonString(UnityPlayer.Json), false);
        }

        static Dictionary<DateTime, int> ReadSteps()
        {
            var steps = new Dictionary<DateTime, int>();
            string path = StepsFile;
            if (!File.Exists(path)) { Debug.LogError("[native] DEVICE_STEPS_FILE not found: " + path); return steps; }
            foreach (var raw in File.ReadAllLines(path))
            {
                var line = raw.Split('#')[0].Trim();
                if (line.Length == 0) continue;
                var parts = line.Split(new[] { ' ', '\t', ',', ';', '=' }, StringSplitOptions.RemoveEmptyEntries);
                if (parts.Length >= 2
                    && DateTime.TryParseExact(parts[0], "yyyy-MM-dd", CultureInfo.InvariantCulture, DateTimeStyles.None, out var day)
                    && int.TryParse(parts[1], NumberStyles.Integer, CultureInfo.InvariantCulture, out var n))
                    steps[day.Date] = (steps.TryGetValue(day.Date, out var before) ? before : 0) + n;
                else Debug.LogError("[native] DEVICE_STEPS_FILE: cannot read the line \"" + raw + "\" (expected \"yyyy-MM-dd steps\")");
            }
            return steps;
        }
    }
}
