using System;
using System.Collections.Generic;
using AlreDex.Utils;
using UnityEngine;

public class SceneAssetManager : MonoBehaviour
{
    public GameObject scenePrefab;
    private bool usingLocalPrefab = false;
    [Space(20)]

    public string assetBundleKey;
    public String prefabName;

    public static bool shouldDownloadAssetBundle = true;
    private static List<SceneAssetManager> loadedAssetManager = new List<SceneAssetManager>();

    /// <summary>
    /// Keeps loadedAssetManager holding only live instances.
    /// </summary>
    private void OnDestroy()
    {
        loadedAssetManager.Remove(this);
    }

    private void Start()
    {
        loadedAssetManager.Add(this);
        // The flag is static, so it applies to every instance that starts after it is set.
        if (!shouldDownloadAssetBundle)
        {
            // If not requested by scene load, use default asset configured in Editor
            this.createSceneObjectFromPrefab();
        }
        else
        {
            // Create objects from your-defined asset bundle
            this.createSceneObjectFromAssetBundle();
        }
    }

    private void createSceneObjectFromPrefab()
    {
        GameObject prefab = null;

        if (this.scenePrefab != null)
        {
            prefab = GameObject.Instantiate(this.scenePrefab);
            // Set only on this path; the asset bundle path leaves it false.
            this.usingLocalPrefab = true;
            prefab.transform.SetParent(this.transform, false);
        }
    }

    private void createSceneObjectFromAssetBundle()
    {
        GameObject prefab = null;

        AssetBundle bundle = AssetBundleManager.I.getAssetBundle(this.assetBundleKey);

        if (bundle != null)
        {
            // try to load our target prefab now
            GameObject prefabTemplate = bundle.LoadAsset<GameObject>(this.prefabName);

            // instantiate this asset-prefab and parent it to our scene manager gameObject
            prefab = Instantiate(prefabTemplate);
        }

        // worldPositionStays is false, so the child keeps its prefab local position, rotation and
        // scale under this object.
        if (prefab != null)
            prefab.transform.SetParent(this.transform, false);
    }
}
