// Stand-in for the native plug-in's Java class renvivel.com.hk.renvivelunitynativeplugin.Mixpanel: analytics events, recorded and logged.
using System.Collections.Generic;
using UnityEngine;

namespace AndroidPlugin
{
    [JavaClass("renvivel.com.hk.renvivelunitynativeplugin.Mixpanel")]
    public static class Mixpanel
    {
        /// <summary>The project token given to Init, null before.</summary>
        public static string token;
        /// <summary>The tracked events, oldest first: name and properties (JSON text, null when none).</summary>
        public static readonly List<KeyValuePair<string, string>> tracked = new List<KeyValuePair<string, string>>();

        public static void Init(string token)
        {
            Mixpanel.token = token;
            Debug.Log("[native] Mixpanel init " + token);
        }

        public static void track(string eventName) => Record(eventName, null);

        public static void trackWithEvent(string eventName, string properties) => Record(eventName, properties);

        public static void reset()
        {
            Debug.Log("[native] Mixpanel reset");
        }

        static void Record(string eventName, string properties)
        {
            lock (tracked) tracked.Add(new KeyValuePair<string, string>(eventName, properties));
            Debug.Log("[native] Mixpanel track " + eventName + (properties == null ? "" : " " + properties));
        }
    }
}
