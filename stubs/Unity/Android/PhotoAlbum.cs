// Stand-in for the native plug-in's Java class renvivel.com.hk.renvivelunitynativeplugin.PhotoAlbum: the album picker, which picks the picture that DEVICE_ALBUM_PICTURE names.
using System;
using System.IO;
using UnityEngine;

namespace AndroidPlugin
{
    [JavaClass("renvivel.com.hk.renvivelunitynativeplugin.PhotoAlbum")]
    public static class PhotoAlbum
    {
        /// <summary>Answers the full path of the picked picture file (read it with File.ReadAllBytes, then Texture2D.LoadImage).
        /// Without DEVICE_ALBUM_PICTURE (or when the file is missing) the album has nothing to pick and the user backs out:
        /// hasError with "cancel".</summary>
        public static void selectPhotoFromAlbum(string requestId)
        {
            string path = Environment.GetEnvironmentVariable("DEVICE_ALBUM_PICTURE");
            if (string.IsNullOrEmpty(path) || !File.Exists(path))
            {
                if (!string.IsNullOrEmpty(path)) Debug.LogError("[native] DEVICE_ALBUM_PICTURE not found: " + path);
                Debug.Log("[native] album picker: nothing picked");
                UnityPlayer.Callback(requestId, "cancel", true);
                return;
            }
            path = Path.GetFullPath(path);
            Debug.Log("[native] album picker: " + path);
            UnityPlayer.Callback(requestId, path, false);
        }
    }
}
