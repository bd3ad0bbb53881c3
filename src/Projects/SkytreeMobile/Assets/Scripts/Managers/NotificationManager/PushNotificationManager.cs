/*
 * Registers the device for push notifications through the native plugin, stores the resulting
 * token, and passes incoming notification events on to subscribers. initPushNotification hooks a
 * static handler onto NativePlugin.onEventFired, starts token registration, and arms a 30-second
 * timeout. Whichever of the native callback or the timeout runs first goes through
 * pushyMeCallback, which saves the token on success, then initializes Intercom and refreshes the
 * app badge.
 */
using System;
using System.Diagnostics;
using UnityEngine;
using AlreDex.Utils;
using TaldeDor;
using AlreDex;
using Logger = AlreDex.Logger;

public class PushNotificationManager : Singleton<PushNotificationManager>
{
    public static event Action<JSONObject> onNotificationReceived;

    private static Action<string, JSONObject> initPushNotificationHandler;

    public void initPushNotification()
    {
        UnityEngine.Debug.Log("PushNotificationManager: initPushNotification");
        if (initPushNotificationHandler == null)
        {
            initPushNotificationHandler = initPushNotificationHandle;
        }
        NativePlugin.onEventFired += initPushNotificationHandler;

        NativePlugin.I.initPushyMe(this.pushyMeCallback);

        // skip pushy token after 30 sec if user does not response to the dialog.
        this.Invoke("PushyTimeOut", 30f);
    }

    void PushyTimeOut()
    {
        // PushyTimeOut is scheduled by its name string in initPushNotification, so renaming this
        // method silently stops the timeout. The "pushy time out" text with hasError true is how
        // pushyMeCallback recognises this path.
        this.pushyMeCallback("pushy time out", true);
    }

    private void pushyMeCallback(string token, bool hasError)
    {
        // Cancelling first means a native answer that arrives within 30 seconds stops the pending
        // timeout call.
        this.CancelInvoke("PushyTimeOut");

        UnityEngine.Debug.Log("initPushyMe callback");

        if (!hasError)
        {
            Logger.Log("pushyMeCallback, token: " + token + " hasError: " + hasError, LogLevel.Info);

            PlayerPrefs.SetString("pushyToken", token);
            User.I.deviceToken = token;
            UserManager.I.appendUserDeviceToken ();
        }
        else if(token.Equals("pushy time out"))
		{
			Logger.Log ("user denied push notification request", LogLevel.Debug);
		}
		else
        {
            UnityEngine.Debug.LogError("pushyMeCallback, token: " + token + " hasError: " + hasError);
            Logger.Log("pushyMeCallback, token: " + token + " hasError: " + hasError, LogLevel.Error);
        }

        // This runs after success, timeout and error alike, so Intercom setup and the badge
        // refresh do not wait on push permission.
        AlreDex.Utils.Singleton<IntercomManager>.I.init(false);
        UnityEngine.Debug.LogError("intercom inited");

        // tag dietian after user login
        if (!string.IsNullOrEmpty(User.I.selectedCoach))
        {
            AlreDex.Utils.Singleton<IntercomManager>.I.setDietianTag(User.I.selectedCoach);
        }

        // update app push notification badge count
        this.setBadgeValue(FoodLogManager.I.getUpdatedFoodlogCount());
    }

    public void setBadgeValue(int i)
    {
        // The native result is only logged; an error is not retried.
        NativePlugin.I.setBadgeValue(i, delegate (string msg, bool hasError)
        {
            if (!hasError)
            {
                Logger.Log("setBadgeValue, msg: " + msg + " hasError: " + hasError, LogLevel.Info);
            }
            else
            {
                Logger.Log("setBadgeValue, msg: " + msg + " hasError: " + hasError, LogLevel.Error);
            }
        });
    }

    private void OnApplicationFocus(bool hasFocus)
    {
        // The badge is refreshed when focus is lost, so the icon shows the current updated
        // food-log count while the app is in the background.
        if (!hasFocus)
        {
            // update app push notification badge count
            this.setBadgeValue(FoodLogManager.I.getUpdatedFoodlogCount());
        }
    }

    static void initPushNotificationHandle(string eventName, JSONObject args)
    {
        // Other native events are ignored here; only this event name is re-raised, with its args
        // JSON passed on unchanged.
        if ("pushNotificationReceived".Equals(eventName))
        {
            UnityEngine.Debug.Log("push notification received from PushNotificationManager: " + args);

            if (onNotificationReceived != null)
            {
                onNotificationReceived(args);
            }
        }
    }
}
