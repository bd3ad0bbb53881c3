/*
 * Downloads asset bundles over HTTP and keeps each loaded one in memory under a key made from its
 * AssetType. Each URL is the current app version's assetBundlesUrl plus the key. The callback gets
 * success with the key, or failure with a message. A bundle that is already loaded is not fetched
 * again, and getAssetBundle returns null until downloadAsset has succeeded for that key.
 */
using System;
using System.Collections.Generic;
using AlreDex.Utils;
using BestHTTP;
using UnityEngine;

/// <summary>
/// The asset bundles the app downloads; the key of each is the type's name in lower case.
/// </summary>
public enum AssetType
{
    sceneAssets,
    lessonAssets
}

/// <summary>
/// Downloads the asset bundles found at the assetBundlesUrl of the current app version
/// (from the system configuration) and hands out the loaded ones.
/// </summary>
public class AssetBundleManager : Singleton<AssetBundleManager>
{
    /// <summary>
    /// Entries are added only by a successful download, and nothing here removes them.
    /// </summary>
    private Dictionary<string, AssetBundle> loadedAssetBundles = new Dictionary<string, AssetBundle>();

    public AssetBundle getAssetBundle(AssetType type)
    {
        return getAssetBundle(getKey(type));
    }

    public AssetBundle getAssetBundle(string key)
    {
        AssetBundle bundle;
        loadedAssetBundles.TryGetValue(key, out bundle);
        return bundle;
    }

    public void downloadAsset(AssetType type, APICallback callback, Action<float> progressCallback)
    {
        AssetBundleMetaData metaData = getMetaData(type);

        // A bundle that is already loaded reports success at once with its key and sends no
        // request.
        if (loadedAssetBundles.ContainsKey(metaData.key))
        {
            callback(true, metaData.key);
            return;
        }

        AlreDex.Logger.Log("downloading asset bundle " + metaData.key + " version " + metaData.version + " from " + metaData.url, AlreDex.LogLevel.Debug);

        HTTPRequest request = new HTTPRequest(new Uri(metaData.url), HTTPMethods.Get, (HTTPRequest req, HTTPResponse response) =>
        {
            // Only status 200 counts as success; any other code, even another 2xx, fails without
            // the body being read.
            if (req.State == HTTPRequestStates.Finished && response.StatusCode == 200)
            {
                AssetBundle bundle = AssetBundle.LoadFromMemory(response.Data);
                if (bundle != null)
                {
                    loadedAssetBundles[metaData.key] = bundle;
                    callback(true, metaData.key);
                }
                else
                {
                    callback(false, "cannot load asset bundle " + metaData.key);
                }
            }
            else
            {
                // The status code is added only when a response exists, because the response is
                // null unless the request Finished.
                callback(false, "download of asset bundle " + metaData.key + " ended with " + req.State + (response != null ? " (" + response.StatusCode + ")" : string.Empty));
            }
        });
        request.OnProgress = (HTTPRequest req, long downloaded, long downloadLength) =>
        {
            progressCallback((float)downloaded / downloadLength);
        };
        request.Send();
    }

    private AssetBundleMetaData getMetaData(AssetType type)
    {
        AppVersionInfo appVersion = Singleton<SystemConfigManager>.I.currentConfiguration.currentAppVersion;

        AssetBundleMetaData metaData = new AssetBundleMetaData();
        metaData.key = getKey(type);
        // For lessonAssets the key is "lessonassets" and is appended directly, so assetBundlesUrl
        // must end with its path separator; the version is only logged.
        metaData.url = appVersion.assetBundlesUrl + metaData.key;
        metaData.version = appVersion.assetBundleVersion;
        return metaData;
    }

    private static string getKey(AssetType type)
    {
        return type.ToString().ToLower();
    }
}
