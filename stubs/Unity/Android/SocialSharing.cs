// Stand-in for the native plug-in's Java class renvivel.com.hk.renvivelunitynativeplugin.SocialSharing: the share sheet, which records what is shared.
using System.Collections.Generic;
using UnityEngine;

namespace AndroidPlugin
{
    [JavaClass("renvivel.com.hk.renvivelunitynativeplugin.SocialSharing")]
    public static class SocialSharing
    {
        /// <summary>What was shared, oldest first: the image (PNG bytes) and the text.</summary>
        public static readonly List<KeyValuePair<byte[], string>> shared = new List<KeyValuePair<byte[], string>>();

        public static void sharePhoto(string requestId, byte[] image, string text)
        {
            lock (shared) shared.Add(new KeyValuePair<byte[], string>(image, text));
            Debug.Log("[native] shared a picture of " + (image?.Length ?? 0) + " bytes" + (string.IsNullOrEmpty(text) ? "" : " with the text \"" + text + "\""));
            UnityPlayer.Callback(requestId, "success", false);
        }
    }
}
