using UnityEngine;
using System;
using BestHTTP.Forms;

public class IntercomManager : AlreDex.Utils.Singleton<IntercomManager> {
    
    public delegate void onUnreadChatCounUpdatedDelegate (int updatedCount);    
    public event onUnreadChatCounUpdatedDelegate onUnreadChatCounUpdated;
    
    private bool intercomDidInit = false;

    private void Start() {
        TaldeDor.NativePlugin.onEventFired += TaldeDor_NativePlugin_onEventFired;
    }

    private void OnDestroy() {
        base.OnDestroy();
        TaldeDor.NativePlugin.onEventFired -= TaldeDor_NativePlugin_onEventFired;
    }

    private void TaldeDor_NativePlugin_onEventFired(string eventName, JSONObject para) {
        if (eventName.Equals("updateUnreadChatCount")) {
            try {
                Debug.Log("TaldeDor_NativePlugin_onEventFired" + para.ToString());
                int unreadCount = 0;
                string unreadCountString = "0";
                para.GetField(out unreadCountString, "unreadCount", "0");
                Debug.Log(unreadCountString);
                unreadCount = int.Parse(unreadCountString);

                Debug.Log("updateUnreadChatCount: " + unreadCount);
                PlayerPrefs.SetInt("updateUnreadChatCount", unreadCount);

                if (unreadCount > 0) {
                    PlayerPrefs.SetInt("showUnreadChatNotification", 1);
                    // show dot notification
                }

                if (onUnreadChatCounUpdated != null) {
                    onUnreadChatCounUpdated(unreadCount);
                }
            } catch (Exception e) {
                AlreDex.Logger.Log("TaldeDor_NativePlugin_onEventFired e.Message: " + e.Message + " e.StackTrace: " + e.StackTrace, AlreDex.LogLevel.Error);
            }
        }
    }

    public void init(bool showMessenger = false) {
        IntercomConfig config = AlreDex.Utils.Singleton<SystemConfigManager>.I.currentConfiguration.thirdPartyConfig.intercom;
        string apiKey = string.Empty;
        if (Application.platform == RuntimePlatform.IPhonePlayer) {
            apiKey = (!string.IsNullOrEmpty(config.iosKey) ? config.iosKey : "YOUR_INTERCOM_IOS_API_KEY");
        } else {
            apiKey = config.androidKey;
        }
        
        string nickname = string.Empty;
        if (!string.IsNullOrEmpty(User.I.email)) {
            nickname = User.I.email;
        } else if (!string.IsNullOrEmpty(User.I.nickname)) {
            nickname = User.I.nickname;
        } else {
            nickname = User.I.serviceAccount;
        }

        if (User.I.serviceAccount != null) {
            // connect intercom
            TaldeDor.NativePlugin.I.connectIntercom(nickname, User.I.serviceAccount, apiKey, (!string.IsNullOrEmpty(config.appId) ? config.appId : "YOUR_INTERCOM_APP_ID"), getIntercomLangaugeNames(), (unreadConversationCount, hasError) => {
                Debug.Log("connectIntercom callback getUnreadConversationCount: " + unreadConversationCount + " hasError: " + hasError);
                PlayerPrefs.SetInt("updateUnreadChatCount", int.Parse(unreadConversationCount));

                if (!hasError) {

                    // if message count is more than 0, show dot
                    if (int.Parse(unreadConversationCount) > 0) {
                        PlayerPrefs.SetInt("showUnreadChatNotification", 1);
                    }

                    if (onUnreadChatCounUpdated!= null) {
                        onUnreadChatCounUpdated(int.Parse(unreadConversationCount));
                    }
                    intercomDidInit = true;
                    setDietianTag(User.I.selectedCoach);
                    if (showMessenger)
                        this.showMessengerNow();
                }
            });
        }
        Debug.Log("intercomManager nickname: " + nickname + " userID: " + User.I.serviceAccount + " tempAppId: " + config.appId);
    }

    public void setDietianTag (string coachId) {
        Debug.Log("setDietianTag");
        updateUserAttributes(null);
    }

    public bool isLocalNotificationActive () {
        return PlayerPrefs.GetInt("updateUnreadChatCount", 0) > 0;
    }

    public void updateUserAttributes (Action<string, bool> Callback = null) {
        IntercomData data = new IntercomData();
        data.init();
        Debug.Log(JsonUtility.ToJson(data));

        TaldeDor.NativePlugin.I.updateUserAttributes(JsonUtility.ToJson(data), Callback);
    }
    
    private void showMessengerNow () {
        PlayerPrefs.SetInt("updateUnreadChatCount", 0);
        TaldeDor.NativePlugin.I.showMessenger((arg1, arg2) => {
            Debug.Log("intercom show messenger callback arg1: " + arg1 + " arg2: " + arg2);
        });
    }

    public void showIntercomMessenger() {
        if (!intercomDidInit) {
            this.init(true);
        } else {
            this.showMessengerNow();
        }
    }

    public void logoutIntercom() {
        if (this.intercomDidInit) {
            this.intercomDidInit = false;
            TaldeDor.NativePlugin.I.disconnectIntercom(null);
        }
    }

    string getIntercomLangaugeNames() {
        switch (AlreDex.Utils.Singleton<LocalizationManager>.I.currentLanguage) {
            case AppLanguage.TraditionalChinese :
                return "zh-TW";
            case AppLanguage.SimplifiedChinese :
                return "zh-CN";
            case AppLanguage.English :
                return "en-US";
            default :
                return AlreDex.Utils.Singleton<LocalizationManager>.I.currentLanguage.ToString();
        }
    }
}
