/*
 * Runs app startup once, in a fixed order: load the system configuration, then the localization
 * file, then compare the app version with the latest released one, and finally download scene
 * asset bundles when asked to. Init creates a helper GameObject whose callbacks chain these steps.
 * A config or localization failure shows a native alert whose button retries that step, while a
 * failed asset download is retried at once. Status text goes out through
 * OnSystemInitializerStatusUpdated. At the end OnSystemInitialized fires, didInit is set and the
 * helper is destroyed, and the static flags make any later Init call return straight away.
 */
using UnityEngine;
using System;
using AlreDex.Utils;
using TaldeDor;

public class SystemInitializer : MonoBehaviour
{

    private bool isUploadedDeviceToken;
    private bool isCompletedReport;
    private bool reportLoaded;
    /// <summary>
    /// Set by Init and read after the version check to choose between downloading assets and
    /// finishing straight away.
    /// </summary>
    private static bool shouldDownloadAssetBundle;
    public static bool didInit;
    private static bool initializing;
    private static SystemInitializer instance;

    public static event Action<string> OnSystemInitializerStatusUpdated;
    public static event Action OnSystemInitialized;

    public static void Init(bool shouldDownloadAssetBundle = true)
    {
        if (didInit || initializing)
        {
            return;
        }
        SystemInitializer.shouldDownloadAssetBundle = shouldDownloadAssetBundle;
        AlreDex.Logger.Log("SystemInitializer Init", AlreDex.LogLevel.Debug);
        initializing = true;
        GameObject go = new GameObject("SystemInitializer");
        instance = go.AddComponent<SystemInitializer>();
        instance.initScreenSettings();
        // Subscribing before the request means that even a result delivered during getSystemConfig
        // reaches configDidLoaded.
        SystemConfigManager.onSystemConfigLoaded += instance.configDidLoaded;
        Singleton<SystemConfigManager>.I.getSystemConfig();
    }

    private void fireStatusUpdateEvent(string eventName)
    {
        if (OnSystemInitializerStatusUpdated != null)
        {
            OnSystemInitializerStatusUpdated(eventName);
        }
    }

    void OnDestroy()
    {
        SystemConfigManager.onSystemConfigLoaded -= configDidLoaded;
    }

    private void initScreenSettings()
    {
        // With vSyncCount set to 1, Unity ignores targetFrameRate and renders once per display
        // refresh.
        Application.targetFrameRate = -1;
        QualitySettings.antiAliasing = 0;
        QualitySettings.vSyncCount = 1;
        QualitySettings.shadows = ShadowQuality.Disable;
        int maxHeight = 1716;
        // Caps the height at 1716 pixels and keeps the current aspect ratio. For example, a
        // 1440x2960 screen gives (int)(1440/2960*1716) = 834 wide at 1716 high.
        if (Screen.currentResolution.height > maxHeight)
        {
            int width = (int)((float)Screen.width / (float)Screen.height * maxHeight);
            Screen.SetResolution(width, maxHeight, true);
        }
    }

    private void configDidLoaded(bool success, string errMsg)
    {
        AlreDex.Logger.Log("SystemInitializer configDidLoaded success: " + success + " errMsg: " + errMsg, AlreDex.LogLevel.Info);
        if (success)
        {
            Singleton<LocalizationManager>.I.updateLocalizationFile(localizationFileDidUpdated);
        }
        else
        {
            // Retry requests the config again, and because the subscription made in Init remains,
            // the result comes back to this method.
            NativePlugin.I.showAlertDialog(string.Empty, "Sorry, something went wrong! Please restart the app and try again. Talk to us at care@support.example", null, "Retry", (string buttonPressed, bool dummy) =>
            {
                Singleton<SystemConfigManager>.I.getSystemConfig();
            });
        }
    }

    private void localizationFileDidUpdated(bool isSuccess)
    {
        AlreDex.Logger.Log("SystemInitializer localizationFileDidUpdated success: " + isSuccess, AlreDex.LogLevel.Info);
        if (isSuccess)
        {
            try
            {
                AppVersionInfo latest = Singleton<SystemConfigManager>.I.currentConfiguration.latestReleasedAppVersion;
                if (latest != null && latest.version != null)
                {
                    // Compares the numeric parts left to right, only as far as the shorter list.
                    // Current 1.4.2 against latest 1.5.0 gives 1=1, then 4<5, so needUpdate is
                    // set. Current 1.5.0 against 1.4.9 stops at 5>4 with no update. A non-numeric
                    // part makes int.Parse throw, which lands in the catch below.
                    string[] latestParts = latest.version.Split('.');
                    string[] currentParts = Application.version.Split('.');
                    bool needUpdate = false;
                    for (int i = 0; i < currentParts.Length && i < latestParts.Length; i++)
                    {
                        int current = int.Parse(currentParts[i]);
                        int latestNumber = int.Parse(latestParts[i]);
                        if (current < latestNumber)
                        {
                            needUpdate = true;
                        }
                        else if (current > latestNumber)
                        {
                            break;
                        }
                    }
                    AlreDex.Logger.Log("current Version: " + Application.version + ", latest version: " + latest.version + ", need update: " + needUpdate + " update url: " + Singleton<SystemConfigManager>.I.currentConfiguration.updateLink, AlreDex.LogLevel.Debug);
                    if (needUpdate)
                    {
                        // For a forced update the Later button is passed as null.
                        string laterButton = latest.forceUpdate ? null : Singleton<LocalizationManager>.I.getVal("later2");
                        string message = string.Format(Singleton<LocalizationManager>.I.getVal("forceUpdateDesc2"), latest.version);
                        NativePlugin.I.showAlertDialog(Singleton<LocalizationManager>.I.getVal("updateAvailable"), message, laterButton, Singleton<LocalizationManager>.I.getVal("gotoAppStore2"), (string button, bool error) =>
                        {
                            // The pressed button is identified by comparing its label with the
                            // localized store label, so any other button continues startup.
                            if (button.Equals(Singleton<LocalizationManager>.I.getVal("gotoAppStore2")))
                            {
                                Application.OpenURL(Singleton<SystemConfigManager>.I.currentConfiguration.updateLink);
                                // The app quits right after opening the store link, so startup
                                // never completes on this path.
                                Application.Quit();
                            }
                            else if (shouldDownloadAssetBundle)
                            {
                                fireStatusUpdateEvent(Singleton<LocalizationManager>.I.getVal("updatingAsset"));
                                Singleton<AssetBundleManager>.I.downloadAsset(AssetType.sceneAssets, downloadAssetCallback, downloadAssetProgressUpdated);
                            }
                            else
                            {
                                if (OnSystemInitialized != null)
                                {
                                    OnSystemInitialized();
                                }
                                didInit = true;
                                instance = null;
                                DestroyImmediate(gameObject);
                            }
                        });
                        // Startup continues only from the dialog callback above.
                        return;
                    }
                }
                if (shouldDownloadAssetBundle)
                {
                    fireStatusUpdateEvent(Singleton<LocalizationManager>.I.getVal("updatingAsset"));
                    Singleton<AssetBundleManager>.I.downloadAsset(AssetType.sceneAssets, downloadAssetCallback, downloadAssetProgressUpdated);
                }
                else
                {
                    if (OnSystemInitialized != null)
                    {
                        OnSystemInitialized();
                    }
                    didInit = true;
                    // DestroyImmediate also runs OnDestroy, which unsubscribes from config load
                    // events.
                    instance = null;
                    DestroyImmediate(gameObject);
                }
            }
            catch (Exception e)
            {
                // Any exception in the version check or in starting the download leads to an alert
                // that retries from the localization step.
                AlreDex.Logger.Log(e);
                NativePlugin.I.showAlertDialog(string.Empty, Singleton<LocalizationManager>.I.getVal("connectToServerFail"), null, Singleton<LocalizationManager>.I.getVal("Retry"), (string buttonPressed, bool dummy) =>
                {
                    Singleton<LocalizationManager>.I.updateLocalizationFile(localizationFileDidUpdated);
                });
            }
        }
        else
        {
            NativePlugin.I.showAlertDialog(string.Empty, Singleton<LocalizationManager>.I.getVal("connectToServerFail"), null, Singleton<LocalizationManager>.I.getVal("Retry"), (string buttonPressed, bool dummy) =>
            {
                Singleton<LocalizationManager>.I.updateLocalizationFile(localizationFileDidUpdated);
            });
        }
    }

    private void downloadAssetCallback(bool success, string response)
    {
        AlreDex.Logger.Log("SystemInitializer downloadAssetCallback success: " + success + " response: " + response, AlreDex.LogLevel.Info);
        if (success)
        {
            if (OnSystemInitialized != null)
            {
                OnSystemInitialized();
            }
            didInit = true;
            instance = null;
            DestroyImmediate(gameObject);
        }
        else
        {
            fireStatusUpdateEvent(Singleton<LocalizationManager>.I.getVal("downloadAssetFailAndRetry"));
            // Retries right after posting the failure text, and repeats this until a download
            // succeeds.
            Singleton<AssetBundleManager>.I.downloadAsset(AssetType.sceneAssets, downloadAssetCallback, downloadAssetProgressUpdated);
        }
    }

    private void downloadAssetProgressUpdated(float progress)
    {
        Debug.Log("progress: " + Singleton<LocalizationManager>.I.getVal("updatingAsset") + " " + (progress * 100f).ToString("F0") + "%");
        // Progress is a 0–1 fraction. For example, 0.456 gives 45.6, which F0 rounds to "46%".
        fireStatusUpdateEvent(Singleton<LocalizationManager>.I.getVal("updatingAsset") + " " + (progress * 100f).ToString("F0") + "%");
    }
}
