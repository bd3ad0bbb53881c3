// Stand-in for the native plug-in's Java class renvivel.com.hk.renvivelunitynativeplugin.BleScale: a Bluetooth scale whose reading is the weight in the file that DEVICE_SCALE_FILE names.
using System;
using System.Globalization;
using System.IO;
using System.Text.Json.Nodes;
using UnityEngine;

namespace AndroidPlugin
{
    /// <summary>
    /// The scale file holds the weight in kg (e.g. "72.5"); it is read at each request. The plug-in fires the events
    /// startSearchingScale, scaleDidConnected, then answers {"weight":"72.5"}, then fires scaleDidDisconnected.
    /// Without DEVICE_SCALE_FILE no scale is found: after startSearchingScale it answers hasError with {"errMsg":"disconnectDes"}.
    /// </summary>
    [JavaClass("renvivel.com.hk.renvivelunitynativeplugin.BleScale")]
    public static class BleScale
    {
        public static void getData(string requestId)
        {
            UnityPlayer.FireEvent("startSearchingScale", null);
            string path = Environment.GetEnvironmentVariable("DEVICE_SCALE_FILE");
            if (string.IsNullOrEmpty(path)) { Fail(requestId, "disconnectDes"); return; }
            if (!File.Exists(path)) { Debug.LogError("[native] DEVICE_SCALE_FILE not found: " + path); Fail(requestId, "disconnectDes"); return; }
            var text = File.ReadAllText(path).Trim().Split(new[] { ' ', '\t', '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries);
            if (text.Length == 0 || !double.TryParse(text[0], NumberStyles.Float, CultureInfo.InvariantCulture, out var kg) || kg <= 0)
            {
                Debug.LogError("[native] DEVICE_SCALE_FILE holds no weight in kg: " + path);
                Fail(requestId, "disconnectDes");
                return;
            }
            string weight = kg.ToString("0.0#", CultureInfo.InvariantCulture);
            Debug.Log("[native] scale reading: " + weight + " kg");
            UnityPlayer.FireEvent("scaleDidConnected", null);
            UnityPlayer.Callback(requestId, new JsonObject { ["weight"] = weight }.ToJsonString(UnityPlayer.Json), false);
            UnityPlayer.FireEvent("scaleDidDisconnected", null);
        }

        static void Fail(string requestId, string errMsg)
        {
            Debug.Log("[native] scale: " + errMsg);
            UnityPlayer.Callback(requestId, new JsonObject { ["errMsg"] = errMsg }.ToJsonString(UnityPlayer.Json), true);
        }
    }
}
