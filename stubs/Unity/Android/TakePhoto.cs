// Stand-in for the native plug-in's Java class renvivel.com.hk.renvivelunitynativeplugin.TakePhoto: the camera permission of a device whose camera sees the picture that DEVICE_CAMERA_PICTURE names.
using System;
using System.IO;
using UnityEngine;

namespace AndroidPlugin
{
    [JavaClass("renvivel.com.hk.renvivelunitynativeplugin.TakePhoto")]
    public static class TakePhoto
    {
        /// <summary>The full path of the picture the camera takes; null on a device without a camera (DEVICE_CAMERA_PICTURE unset or missing).</summary>
        public static string PicturePath
        {
            get
            {
                string path = Environment.GetEnvironmentVariable("DEVICE_CAMERA_PICTURE");
                return string.IsNullOrEmpty(path) || !File.Exists(path) ? null : Path.GetFullPath(path);
            }
        }

        /// <summary>Answers "granted" when the device has a camera, else hasError with "denied".</summary>
        public static void askForTakePhotoPermission(string requestId)
        {
            bool granted = PicturePath != null;
            Debug.Log("[native] camera permission " + (granted ? "granted" : "denied"));
            UnityPlayer.Callback(requestId, granted ? "granted" : "denied", !granted);
        }
    }
}
