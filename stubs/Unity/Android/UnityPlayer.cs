// Stand-in for Java's com.unity3d.player.UnityPlayer as the native plug-in uses it: UnitySendMessage to a named GameObject.
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;
using UnityEngine;

namespace AndroidPlugin
{
    [JavaClass("com.unity3d.player.UnityPlayer")]
    public static class UnityPlayer
    {
        /// <summary>Delivers the message on the frame loop to the active GameObject of that name: every component
        /// that has a method of that name (any visibility) is called with the message, as Unity's SendMessage does.</summary>
        public static void UnitySendMessage(string gameObjectName, string methodName, string message)
        {
            UnityLoop.Post(() =>
            {
                var go = GameObject.Find(gameObjectName);
                if (go == null) { Debug.LogError("SendMessage: object " + gameObjectName + " not found!"); return; }
                bool received = false;
                foreach (var c in go.GetComponents<MonoBehaviour>())
                {
                    if (Lifecycle.Find(c.GetType(), methodName) == null) continue;
                    received = true;
                    Lifecycle.Call(c, methodName, message);
                }
                if (!received) Debug.LogError("SendMessage " + methodName + " has no receiver!");
            });
        }

        // ---- how the plug-in answers the app (NativePlugin on the GameObject "TaldeDor") ----

        internal static readonly JsonSerializerOptions Json = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

        /// <summary>GeneralCallbackFromNative with {requestId, content, hasError}.</summary>
        internal static void Callback(string requestId, string content, bool hasError)
        {
            var o = new JsonObject { ["requestId"] = requestId, ["content"] = content, ["hasError"] = hasError };
            UnitySendMessage("TaldeDor", "GeneralCallbackFromNative", o.ToJsonString(Json));
        }

        /// <summary>fireEvent with {eventName, content}; content is a JSON object.</summary>
        internal static void FireEvent(string eventName, JsonObject content)
        {
            var o = new JsonObject { ["eventName"] = eventName, ["content"] = content ?? new JsonObject() };
            UnitySendMessage("TaldeDor", "fireEvent", o.ToJsonString(Json));
        }
    }
}
