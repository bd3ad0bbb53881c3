// Stand-in for the native plug-in's Java class renvivel.com.hk.renvivelunitynativeplugin.Dialog: a native alert box that waits for the user's answer.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace AndroidPlugin
{
    [JavaClass("renvivel.com.hk.renvivelunitynativeplugin.Dialog")]
    public class Dialog
    {
        /// <summary>An alert on screen: its texts, its buttons (cancel first, then confirm; empty ones are not shown) and the request it answers.</summary>
        public class Alert
        {
            public string requestId, title, message;
            public string[] buttons;
            public override string ToString() =>
                "[alert] " + (string.IsNullOrEmpty(title) ? "" : title + ": ") + message + "  buttons: " + string.Join(" | ", buttons.Select(b => "[" + b + "]"));
        }

        static readonly List<Alert> open = new List<Alert>();

        /// <summary>The alerts on screen, oldest first; the last one is on top and takes the answer.</summary>
        public static IReadOnlyList<Alert> Open { get { lock (open) return open.ToArray(); } }

        public void showAlertBox(string requestId, string title, string message, string cancelButton, string confirmButton)
        {
            var alert = new Alert
            {
                requestId = requestId, title = title ?? "", message = message ?? "",
                buttons = new[] { cancelButton, confirmButton }.Where(b => !string.IsNullOrEmpty(b)).ToArray(),
            };
            lock (open) open.Add(alert);
            Debug.Log("[native] " + alert);
        }

        /// <summary>The user presses the button with that text (any case) on the alert on top: the alert closes and the
        /// plug-in answers its request with the button's text. False when no alert is open or it has no such button.</summary>
        internal static void Reset() { lock (open) open.Clear(); }

        public static bool Answer(string button)
        {
            Alert top; string pressed;
            lock (open)
            {
                top = open.LastOrDefault();
                pressed = top?.buttons.FirstOrDefault(b => string.Equals(b.Trim(), (button ?? "").Trim(), StringComparison.OrdinalIgnoreCase));
                if (pressed != null) open.Remove(top);
            }
            if (top == null) { Debug.LogError("[native] no alert is open"); return false; }
            if (pressed == null) { Debug.LogError("[native] the alert has no button \"" + button + "\": " + top); return false; }
            Debug.Log("[native] alert answered: " + pressed);
            UnityPlayer.Callback(top.requestId, pressed, false);
            return true;
        }
    }
}
