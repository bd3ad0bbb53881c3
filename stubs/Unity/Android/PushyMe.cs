// Stand-in for the native plug-in's Java class renvivel.com.hk.renvivelunitynativeplugin.PushyMe: Pushy push notifications (device token, received notifications).
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json.Nodes;
using UnityEngine;

namespace AndroidPlugin
{
    /// <summary>
    /// A received notification reaches the app as the event pushNotificationReceived, whose content is the notification's
    /// data (e.g. {"title":..,"message":..,"action":"view_dna_report"}) plus "isForeground": "1" when it arrived while the
    /// app was in front, "0" when the user opened it from the notification bar. Notifications that arrive before PushyInit
    /// wait, and are delivered after it (or by getPendingPushNotifications).
    /// </summary>
    [JavaClass("renvivel.com.hk.renvivelunitynativeplugin.PushyMe")]
    public static class PushyMe
    {
        static readonly List<JsonObject> pending = new List<JsonObject>();
        static bool listening;

        /// <summary>The device token Pushy gave this install: made once, kept under Application.persistentDataPath.</summary>
        public static string token
        {
            get
            {
                string file = Path.Combine(Application.persistentDataPath, "native-pushy-token.txt");
                if (File.Exists(file)) { var t = File.ReadAllText(file).Trim(); if (t.Length > 0) return t; }
                string made = Guid.NewGuid().ToString("N").Substring(0, 22);
                File.WriteAllText(file, made);
                return made;
            }
        }

        /// <summary>The notifications not yet delivered to the app, as their event content (JSON).</summary>
        public static IReadOnlyList<string> Pending { get { lock (pending) return pending.ConvertAll(p => p.ToJsonString(UnityPlayer.Json)); } }

        public static void PushyInit(string requestId)
        {
            string t = token;
            Debug.Log("[native] Pushy registered, device token " + t);
            UnityPlayer.Callback(requestId, t, false);
            listening = true;
            getPendingPushNotifications();
        }

        public static void getPendingPushNotifications()
        {
            List<JsonObject> list;
            lock (pending) { list = new List<JsonObject>(pending); pending.Clear(); }
            foreach (var n in list) UnityPlayer.FireEvent("pushNotificationReceived", n);
        }

        /// <summary>A push notification arrives with its data (a JSON object, e.g. {"action":"view_foodlog"}); opened by
        /// the user from the notification bar unless appInForeground. False when the data is not a JSON object.</summary>
        public static bool Receive(string dataJson, bool appInForeground = false)
        {
            JsonObject data;
            try { data = JsonNode.Parse(dataJson) as JsonObject; }
            catch (Exception) { data = null; }
            if (data == null) { Debug.LogError("[native] a push notification's data must be a JSON object: " + dataJson); return false; }
            data["isForeground"] = appInForeground ? "1" : "0";
            Debug.Log("[native] push notification received: " + data.ToJsonString(UnityPlayer.Json));
            if (listening) UnityPlayer.FireEvent("pushNotificationReceived", data);
            else lock (pending) pending.Add(data);
            return true;
        }
    }
}
