/*
 * Fetches the application configuration from the Skytree API, keeps the last successful result,
 * and exposes numeric limits from it. getSystemConfig posts an "appConfiguration" request and
 * stores the response's application section. It then raises onSystemConfigLoaded with the success
 * flag and raw text whether or not the call succeeded. Regaining focus marks the configuration as
 * needing a refresh, and each fetch clears that mark.
 */
using System;
using System.Net;
using AlreDex;
using AlreDex.Utils;
using UnityEngine;

public class SystemConfigManager : Singleton<SystemConfigManager>
{
    public static event Action<bool, string> onSystemConfigLoaded;
    
    /// <summary>
    /// This is null until the first successful load; a failed request keeps the previous value.
    /// </summary>
    private SystemConfig lastLoadedConfig = null;
    private bool needUpdateSystemConfig = true;

    public SystemConfig currentConfiguration
    {
        get
        {
            return this.lastLoadedConfig;
        }
    }
    
    private void OnApplicationFocus(bool focus)
    {
        if (focus)
        {
            this.needUpdateSystemConfig = true;
        }
    }

    public void getSystemConfig()
    {
        this.needUpdateSystemConfig = false;

        RequestSystemConfigParam appConfigParam = new RequestSystemConfigParam();

        API.I.postRequest(delegate (bool success, string responseText) {
            if (success)
            {
                // JsonUtility maps the JSON key "application" onto
                // SystemConfigApiResponse.application; other top-level keys are not read into the
                // object.
                SystemConfigApiResponse configObj = JsonUtility.FromJson<SystemConfigApiResponse>(responseText);

                JSONObject configJSON = new JSONObject(responseText);

                this.lastLoadedConfig = configObj.application;

                UnityEngine.Debug.Log("System Configuration " + this.lastLoadedConfig.productCode + this.lastLoadedConfig.currentAppVersion.forceUpdate);
            }
            // The event is raised on failure too, so listeners check the flag before relying on
            // currentConfiguration.
            if (onSystemConfigLoaded != null)
                onSystemConfigLoaded(success, responseText);

        }, "appConfiguration", appConfigParam, APIHost.Skytree);
    }

    string getIPAddress()
    {
        string strHostName = string.Empty;
        strHostName = System.Net.Dns.GetHostName();
        IPHostEntry ipEntry = System.Net.Dns.GetHostEntry(strHostName);
        IPAddress[] addr = ipEntry.AddressList;

        if (addr.Length > 0)
        {
            // Returns the last entry of the host's address list, or an empty string when the list
            // has no entries.
            return addr[addr.Length - 1].ToString();
        }
        else
        {
            return string.Empty;
        }
    }

    public float getValue(SystemConfigValue scv)
    {
        // A config must be loaded first: before the first successful getSystemConfig,
        // lastLoadedConfig is null and each named case throws a NullReferenceException. Any other
        // value returns -1 without reading the config.
        switch (scv)
        {
            case SystemConfigValue.MinWeight:
                return this.lastLoadedConfig.AppMinWeight;
            case SystemConfigValue.MaxWeight:
                return this.lastLoadedConfig.AppMaxWeight;
            case SystemConfigValue.MinHeight:
                return this.lastLoadedConfig.AppMinHeight;
            case SystemConfigValue.MaxHeight:
                return this.lastLoadedConfig.AppMaxHeight;
            case SystemConfigValue.MinWaistCircumference:
                return this.lastLoadedConfig.AppMinWaistCircumference;
            case SystemConfigValue.MaxWaistCircumference:
                return this.lastLoadedConfig.AppMaxWaistCircumference;            
            default:
                return -1f;
        }
    }

    /// <summary>
    /// JsonUtility only fills types marked Serializable, and it fills their public fields.
    /// </summary>
    [Serializable]
    class SystemConfigApiResponse
    {
        public SystemConfig application;
    }
}
