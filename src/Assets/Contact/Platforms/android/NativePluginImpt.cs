/*
 * Forwards Unity-side requests to an Android Java plugin through Unity's JNI bridge: each public
 * method builds a Java class name from PackageName plus a feature suffix and invokes a named Java
 * method with the arguments in a fixed order. Every forwarding method first checks the runtime
 * platform, so in the editor or on other platforms it only writes a console log and returns.
 * Nothing is returned to the caller and no state is kept between calls. Each call wraps the Java
 * class in a fresh using block, so the JNI reference is released as soon as that call finishes.
 */
namespace TaldeDor.Android
{
    using System.Diagnostics;
    using Debug = UnityEngine.Debug;
    using Color32 = UnityEngine.Color32;
    using UnityEngine;

    /// <summary>
    /// Holds no instance fields, so any number of instances behave identically; the empty
    /// constructor does no setup.
    /// </summary>
    public class NativePluginImpt
    {
        public NativePluginImpt()
        { 
			
        }
        /// <summary>
        /// Prefix of every Java class used below, joined with "." and a suffix such as "GoogleFit".
        /// The Java lookup is by full class name, so this must match the plugin's package exactly
        /// or every Android call fails to find its class.
        /// </summary>
        private static string PackageName = "renvivel.com.hk.renvivelunitynativeplugin";

        

        #region UI
        /// <summary>
        /// Unlike the other methods, this one goes through an object instance rather than a static
        /// call.
        /// </summary>
        public void showAlertBox(string requestId, string title, string message,string cancelButton, string confirmButton)
        {
            // The JNI wrapper types only work on an Android device, so every other platform takes
            // this log-and-return path instead.
            if (Application.platform != RuntimePlatform.Android)
            {
                Debug.Log("showAlertBox message: " + message);
                return;
            }

           
            // AndroidJavaObject runs the Java constructor of the Dialog class. "showAlertBox" is
            // then called on that new instance, and the instance is disposed when the block exits.
            using (AndroidJavaObject pluginClass = new AndroidJavaObject(PackageName + ".Dialog"))
            {
                // The five values are positional, so their order must match the Java method's
                // parameter list: requestId, title, message, cancel label, confirm label.
                pluginClass.Call("showAlertBox", new object[5] { requestId, title, message, cancelButton, confirmButton });
                // Runs after Call returns. It marks only that the Java method returned, not that
                // the user closed the dialog.
                Debug.Log("Unity showAlertBox end");
            }
        }
        #endregion

        #region Google Fit

        public void connectToHealthKit(string requestId)
        {
            if (Application.platform != RuntimePlatform.Android)
            {
                Debug.Log("connectToHealthKit");
                return;
            }

            // AndroidJavaClass gives access to static members only; the using block disposes the
            // wrapper right after the single CallStatic.
            using (AndroidJavaClass pluginClass = new AndroidJavaClass(PackageName + ".GoogleFit"))
            {
                pluginClass.CallStatic("connect", new object[1] { requestId });
            }
        }

        public void isConnectedToHealthKit(string requestId)
        {
            if (Application.platform != RuntimePlatform.Android)
            {
                Debug.Log("isConnectedToHealthKit");
                return;
            }

            using (AndroidJavaClass pluginClass = new AndroidJavaClass(PackageName + ".GoogleFit"))
            {
                pluginClass.CallStatic("isConnected", new object[1] { requestId });
            }
        }

        public void disconnectHealthKit(string requestId)
        {
            if (Application.platform != RuntimePlatform.Android)
            {
                Debug.Log("disconnectHealthKit");
                return;
            }

            using (AndroidJavaClass pluginClass = new AndroidJavaClass(PackageName + ".GoogleFit"))
            {
                pluginClass.CallStatic("disconnect", new object[1] { requestId });
            }
        }

        public void getHealthKitStepsData(string requestId, string startDate, string endDate)
        {
            if (Application.platform != RuntimePlatform.Android)
            {
                Debug.Log("getHealthKitStepsData");
                return;
            }

            using (AndroidJavaClass pluginClass = new AndroidJavaClass(PackageName + ".GoogleFit"))
            {
                // The start and end dates are passed through as raw strings; nothing here parses
                // or checks them.
                pluginClass.CallStatic("getData", new object[3] { requestId, startDate, endDate });
            }
        }

        #endregion

        #region BLE Scale

        public void getWeightFromBleScale(string requestId)
        {
            if (Application.platform != RuntimePlatform.Android)
            {
                Debug.Log("getWeightFromBleScale");
                return;
            }

            using (AndroidJavaClass pluginClass = new AndroidJavaClass(PackageName + ".BleScale"))
            {
                // Uses a different Java class from the GoogleFit calls, but a Java method with the
                // same name, "getData".
                pluginClass.CallStatic("getData", new object[1] { requestId });
            }
        }

        #endregion





        #region Intercom

        public void connectIntercom(string requestId, string email, string userID, string androidAPIKey, string appID, string deviceLanguage)
        {
            if (Application.platform != RuntimePlatform.Android)
            {
                Debug.Log("connectIntercom");
                return;
            }

            using (AndroidJavaClass pluginClass = new AndroidJavaClass(PackageName + ".RealtimeChat"))
            {
                // Six positional arguments. The order here (email before userID, then key, appID,
                // language) must match the Java signature.
                pluginClass.CallStatic("connectIntercom", new object[6] { requestId, email, userID, androidAPIKey, appID, deviceLanguage });
            }
        }

        public void addIntercomDietianTag(string requestId, string dietian)
        {
            if (Application.platform != RuntimePlatform.Android)
            {
                Debug.Log("addIntercomDietianTag");
                return;
            }

            using (AndroidJavaClass pluginClass = new AndroidJavaClass(PackageName + ".RealtimeChat"))
            {
                pluginClass.CallStatic("addIntercomDietianTag", new object[2] { requestId, dietian });
            }
        }

        public void updateUserAttributes(string requestId, string json)
        {
            if (Application.platform != RuntimePlatform.Android)
            {
                Debug.Log("updateUserAttributes");
                return;
            }

            using (AndroidJavaClass pluginClass = new AndroidJavaClass(PackageName + ".RealtimeChat"))
            {
                pluginClass.CallStatic("updateUserAttributes", new object[2] { requestId, json });
            }
        }

        public void disconnectIntercom(string requestId)
        {
            if (Application.platform != RuntimePlatform.Android)
            {
                Debug.Log("disconnectIntercom");
                return;
            }

            using (AndroidJavaClass pluginClass = new AndroidJavaClass(PackageName + ".RealtimeChat"))
            {
                pluginClass.CallStatic("disconnectIntercom", new object[1] { requestId });
            }
        }

        /// <summary>
        /// Show intercom native messenger
        /// </summary>
        /// <param name="androidAPIKey">Android API key.</param>
        /// <param name="appID">App ID.</param>
        /// <param name="userID">User ID.</param>
        public void showIntercomMessenger(string requestId, string androidAPIKey, string appID, string userID)
        {
            if (Application.platform != RuntimePlatform.Android)
            {
                Debug.Log("showIntercomMessenger");
                
                return;
            }


            using (AndroidJavaClass pluginClass = new AndroidJavaClass(PackageName + ".RealtimeChat"))
            {
                // Same Java class as connectIntercom, but the key, app ID and user ID come in a
                // different order here. Each list must follow its own Java method's signature.
                pluginClass.CallStatic("showIntercomMessenger", new object[4] { requestId, androidAPIKey, appID, userID });
            }
        }

        /// <summary>
        /// Show messenger
        /// </summary>
        public void showMessenger(string requestId)
        {
            if (Application.platform != RuntimePlatform.Android)
            {
                Debug.Log("showMessenger");
                return;
            }

            using (AndroidJavaClass pluginClass = new AndroidJavaClass(PackageName + ".RealtimeChat"))
            {
                // CallStatic with no argument array binds to the zero-parameter Java method of
                // that name.
                pluginClass.CallStatic("showMessenger");
            }
        }

        public void sendChatMessage(string requestId, string toUser, string fromUser, string msg)
        {
            if (Application.platform != RuntimePlatform.Android)
            {
                Debug.Log("sendChatMessage");
                return;
            }

            using (AndroidJavaClass pluginClass = new AndroidJavaClass(PackageName + ".RealtimeChat"))
            {
                // The Java method name differs from the C# one: sendChatMessage maps to
                // "sendMessage" with four positional strings.
                pluginClass.CallStatic("sendMessage", new object[4] { requestId, toUser, fromUser, msg });
            }
        }

        #endregion


        #region Photo Album and Camera

        public void showAlbumPicker(string requestId)
        {
            if (Application.platform != RuntimePlatform.Android)
            {
                Debug.Log("showAlbumPicker");
                return;
            }


            using (AndroidJavaClass pluginClass = new AndroidJavaClass(PackageName + ".PhotoAlbum"))
            {
                // Picking from the album and the camera permission request below live in two
                // separate Java classes, PhotoAlbum and TakePhoto.
                pluginClass.CallStatic("selectPhotoFromAlbum", new object[1] { requestId });
            }
        }

        public void checkCameraPermission(string requestId)
        {
            if (Application.platform != RuntimePlatform.Android)
            {
                Debug.Log("checkCameraPermission");
                return;
            }

            using (AndroidJavaClass pluginClass = new AndroidJavaClass(PackageName + ".TakePhoto"))
            {
                pluginClass.CallStatic("askForTakePhotoPermission", new object[1] { requestId });
            }
        }
        #endregion


        #region pushy
        public void initPushyMe(string requestId)
        {
            if (Application.platform != RuntimePlatform.Android)
            {
                Debug.Log("initPushyMe");
                return;
            }

            using (AndroidJavaClass pluginClass = new AndroidJavaClass(PackageName + ".PushyMe"))
            {
                // JNI method lookup is case-sensitive, so the capitalised "PushyInit" must match
                // the Java declaration exactly.
                pluginClass.CallStatic("PushyInit", new object[1] { requestId });
            }
        }

        public void setBadgeValue(string requestId, int value)
        {
            if (Application.platform != RuntimePlatform.Android)
            {
                Debug.Log("setBadgeValue");
                return;
            }
        }

        public void checkNotificationOn(string requestId)
        {
            if (Application.platform != RuntimePlatform.Android)
            {
                Debug.Log("checkNotificationOn");
                return;
            }

        }


        #endregion


        #region Mixpanel

        public void initMixpanelWithToken(string requestId, string token)
        {
            if (Application.platform != RuntimePlatform.Android)
            {
                Debug.Log("initMixpanel");
                return;
            }

            using (
                AndroidJavaClass pluginClass = new AndroidJavaClass(PackageName + ".Mixpanel")
              )
            {
                // Only the token crosses to Java; requestId stays on the C# side.
                pluginClass.CallStatic("Init", new object[1] { token });
            }
        }

        public void track(string requestId,string eventName)
        {
            if (Application.platform != RuntimePlatform.Android)
            {
                Debug.Log("track event: " + eventName);
                return;
            }

            using (
                AndroidJavaClass pluginClass = new AndroidJavaClass(PackageName + ".Mixpanel")
              )
            {
                // This overload sends only the event name, to the Java method "track".
                pluginClass.CallStatic("track", new object[1] { eventName});
            }
        }

        /// <summary>
        /// The parameters object is converted to text with ToString and sent to the different Java
        /// method "trackWithEvent". A null parameters throws NullReferenceException on both paths,
        /// including the editor log line.
        /// </summary>
        public void track(string requestId, string eventName, JSONObject parameters)
        {
            if (Application.platform != RuntimePlatform.Android)
            {
                // ToString is called here too, so the editor log shows the same text that would be
                // sent on a device.
                Debug.Log("track event: " + eventName + ", " + parameters.ToString());
                return;
            }

            using (
                AndroidJavaClass pluginClass = new AndroidJavaClass(PackageName + ".Mixpanel")
              )
            {
                pluginClass.CallStatic("trackWithEvent", new object[2] { eventName, parameters.ToString()});
            }
        }

        public void resetMixpanel(string requestId)
        {
            if (Application.platform != RuntimePlatform.Android)
            {
                Debug.Log("resetMixpanel");
                return;
            }

            using (
                AndroidJavaClass pluginClass = new AndroidJavaClass(PackageName + ".Mixpanel")
              )
            {
                // Called with no arguments.
                pluginClass.CallStatic("reset");
            }
        }
        #endregion

        #region firebase
        public void initFirebase(string requestId)
        {

        }
        #endregion


        #region Push Notification
        public void getPendingPushNotifications(string requestId)
        {
            if (Application.platform != RuntimePlatform.Android)
            {
                Debug.Log("getPendingPushNotifications");
                return;
            }

            using (AndroidJavaClass pluginClass = new AndroidJavaClass(PackageName + ".PushyMe"))
            {
                // Uses the same PushyMe Java class as initPushyMe and passes no arguments.
                pluginClass.CallStatic("getPendingPushNotifications");
            }
        }
        #endregion


        #region Share
        public void ShareImage2SocialMedia(string requestId, byte[] image, string text)
        {
            if (Application.platform != RuntimePlatform.Android)
            {
                // The logged text is the Java method name, "sharePhoto", not this C# method's
                // name.
                Debug.Log("sharePhoto");
                return;
            }

            using (AndroidJavaClass pluginClass = new AndroidJavaClass(PackageName + ".SocialSharing"))
            {
                // The image bytes, requestId and caption go across in one call as three positional
                // arguments, in the order the Java "sharePhoto" method declares.
                pluginClass.CallStatic("sharePhoto", new object[3] { requestId, image, text});
            }
        }
        #endregion
    }

   


}
