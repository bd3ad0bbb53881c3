// Stand-in for the native plug-in's Java class renvivel.com.hk.renvivelunitynativeplugin.RealtimeChat: the Intercom messenger, recorded and logged.
using System.Collections.Generic;
using System.Text.Json.Nodes;
using UnityEngine;

namespace AndroidPlugin
{
    [JavaClass("renvivel.com.hk.renvivelunitynativeplugin.RealtimeChat")]
    public static class RealtimeChat
    {
        /// <summary>Every call the app made, as "method arg, arg, ...", oldest first.</summary>
        public static readonly List<string> calls = new List<string>();
        /// <summary>The signed-in Intercom user (the email argument), null when disconnected.</summary>
        public static string user;
        /// <summary>Unread conversations, answered to connectIntercom.</summary>
        public static int unreadCount;

        static void Record(string method, params object[] args)
        {
            string line = method + " " + string.Join(", ", args);
            lock (calls) calls.Add(line);
            Debug.Log("[native] Intercom " + line);
        }

        // NativePlugin passes (email, userID, apiKey, appID, language) in this order.
        public static void connectIntercom(string requestId, string email, string userId, string apiKey, string appId, string language)
        {
            Record("connectIntercom", email, userId, apiKey, appId, language);
            user = email;
            UnityPlayer.Callback(requestId, unreadCount.ToString(), false);
        }

        public static void addIntercomDietianTag(string requestId, string dietian)
        {
            Record("addIntercomDietianTag", dietian);
            UnityPlayer.Callback(requestId, "success", false);
        }

        public static void updateUserAttributes(string requestId, string json)
        {
            Record("updateUserAttributes", json);
            UnityPlayer.Callback(requestId, "success", false);
        }

        public static void disconnectIntercom(string requestId)
        {
            Record("disconnectIntercom");
            user = null;
            UnityPlayer.Callback(requestId, "success", false);
        }

        public static void showIntercomMessenger(string requestId, string apiKey, string appId, string userId)
        {
            Record("showIntercomMessenger", apiKey, appId, userId);
            UnityPlayer.Callback(requestId, "success", false);
        }

        /// <summary>Opens the messenger; the app passes no request, so nothing is answered.</summary>
        public static void showMessenger()
        {
            Record("showMessenger");
        }

        public static void sendMessage(string requestId, string toUser, string fromUser, string msg)
        {
            Record("sendMessage", toUser, fromUser, msg);
            UnityPlayer.Callback(requestId, "success", false);
        }

        /// <summary>New messages arrive from the coach: the plug-in fires updateUnreadChatCount with {"unreadCount":"N"}.</summary>
        public static void SetUnreadCount(int count)
        {
            unreadCount = count;
            Debug.Log("[native] Intercom unread conversations: " + count);
            UnityPlayer.FireEvent("updateUnreadChatCount", new JsonObject { ["unreadCount"] = count.ToString() });
        }
    }
}
