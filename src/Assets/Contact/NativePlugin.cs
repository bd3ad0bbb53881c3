namespace TaldeDor
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using Android;
    using Debug = UnityEngine.Debug;
    using Color32 = UnityEngine.Color32;
    using UnityEngine;
    using AlreDex;

    public class NativePlugin : MonoBehaviour
    {
		/// <summary>
		/// When true, every method from connectIntercom through getPendingNotifications returns at
		/// once without registering its callback or calling the native layer, so that callback
		/// never runs; the alert, album, camera, step, scale and share methods ignore this flag.
		/// </summary>
		bool isSimulatorTest = false;
        private NativePluginImpt pluginImpt;
        /// <summary>
        /// Static, so handlers stay attached even if the singleton is destroyed and recreated; each
        /// handler receives the event name and its content object as parsed by fireEvent.
        /// </summary>
        public static event Action<string, JSONObject> onEventFired;
        private static NativePlugin _instance;
        /// <summary>
        /// Pending callbacks keyed by request id, each waiting for the native reply with the same
        /// id; an entry is removed only when that reply arrives.
        /// </summary>
        private Dictionary<string, Action<string, bool>> stringCallback = new Dictionary<string, Action<string, bool>>();
        private static Action<string, bool> cameraPermissionCallbackAction;
        private static APICallback postPhotoCallback;

        public static NativePlugin I
        {
            get
            {
                // Unity's overloaded equality also treats a destroyed component as null, so a
                // destroyed instance is replaced by a fresh one here.
                if (_instance == null)
                {
                    // Create the Native plug-in Interface object and persist it across scenes
                    GameObject native = new GameObject();
                    native.name = "TaldeDor";
                    _instance = native.AddComponent<NativePlugin>();
                    // pluginImpt is assigned only on this path, so a NativePlugin added to a
                    // GameObject any other way has a null pluginImpt and its request methods throw
                    // NullReferenceException.
                    _instance.pluginImpt = new NativePluginImpt();
                    // Keeps the GameObject, and so the pending callbacks, alive across scene
                    // loads, so replies to requests made in one scene still find their callbacks.
                    DontDestroyOnLoad(native);
                }

                return _instance;
            }
        }

        public void showAlertDialog(string title, string message, string cancelButtonMsg, string confirmButtonMsg, Action<string, bool> buttonPressedAction = null)
        {
            // The dialog is shown only when both strings are non-null and at least one has
            // non-whitespace text: title "  " with message "" gives 0 + 0 and nothing happens,
            // while title "" with message "Hi" gives 2 and the dialog opens; when skipped, the
            // callback is never stored or called.
            if(title != null && message != null && title.Trim().Length + message.Trim().Length > 0)
            {
                // The id is the method name followed by the local time in round-trip ("O") format,
                // which carries seconds to seven decimal places, and it is the only key that links
                // the native reply back to this callback.
                string requestId = "showAlertDialog" + DateTime.Now.ToString("O");

                if (buttonPressedAction != null)
                {
                    // Without a callback nothing is stored, and the later reply for this id is
                    // ignored by GeneralCallbackFromNative.
                    this.stringCallback.Add(requestId, buttonPressedAction);
                }
                Debug.Log("showAlertBox title: " + title + " message: " + message);
                this.pluginImpt.showAlertBox(requestId, title, message, cancelButtonMsg, confirmButtonMsg);
                return;
            }
        }

        public void showAlbumPicker(Action<string,bool> albumPickerCallback = null)
        {
            Debug.Log("Robin: try showAlbumPicker");
            string requestId = "showAlbumPicker" + DateTime.Now.ToString("O");

            if (albumPickerCallback != null)
            {
                this.stringCallback.Add(requestId, albumPickerCallback);
            }

            this.pluginImpt.showAlbumPicker(requestId);
        }

        public void checkCameraPermission(Action<string, bool> cameraPermissionCallback = null)
        {
            Debug.Log("Robin: check camera permission");
            string requestId = "checkCameraPermission" + DateTime.Now.ToString("O");

            if (cameraPermissionCallback != null)
            {
                this.stringCallback.Add(requestId, cameraPermissionCallback);
            }

            this.pluginImpt.checkCameraPermission(requestId);
        }

        public void connectToHealthKit(Action<string, bool> connectionCallback = null)
        {
            string requestId = "connectToHealthKit" + DateTime.Now.ToString("O");

            if (connectionCallback != null)
            {
                this.stringCallback.Add(requestId, connectionCallback);
            }

            this.pluginImpt.connectToHealthKit(requestId);
        }

        public void isConnectedToHealthKit(Action<string, bool> connectionCallback = null)
        {
            string requestId = "isConnectedToHealthKit" + DateTime.Now.ToString("O");

            if (connectionCallback != null)
            {
                this.stringCallback.Add(requestId, connectionCallback);
            }
            this.pluginImpt.isConnectedToHealthKit(requestId);
        }

        public void disconnectHealthKit(Action<string, bool> connectionCallback = null)
        {
            string requestId = "disconnectHealthKit" + DateTime.Now.ToString("O");

            if (connectionCallback != null)
            {
                this.stringCallback.Add(requestId, connectionCallback);
            }

            this.pluginImpt.disconnectHealthKit(requestId);
        }

        public void getHealthKitStepsData(DateTime startDate, DateTime endDate, Action<string, bool> connectionCallback = null)
        {
            string requestId = "getHealthKitStepsData" + DateTime.Now.ToString("O");
            // The stored delegate is the caller's callback combined with a second handler, so only
            // requests that come with a callback get the extra handler.
            if (connectionCallback != null)
            {
                // Delegate += builds a multicast delegate, so one reply first runs the caller's
                // callback and then this handler with the same message and error flag.
                connectionCallback += (string msg, bool hasError) => {
                    Dictionary<string, object> param = new Dictionary<string, object>();
                    param.Add("debug_tag", "MD-605: " + User.I.username);
                    // hasError is negated, so the text reads "success: True" for a reply without
                    // error.
                    param.Add("debug_content", "success: " + !hasError + "message: " + msg);
                    // The response from postRequest is not used here beyond a log line.
                    API.I.postRequest((success, msg1) =>
                    {
                        Debug.Log("MD-605 bug log submitted");
                    }, "submitDebugData", param, APIHost.Skytree, null);
                };


                this.stringCallback.Add(requestId, connectionCallback);
            }
            Debug.Log("native plugin startDate: " + startDate);
            // Only the calendar date is sent, with the time of day dropped, so two DateTime values
            // on the same day give the same string.
            this.pluginImpt.getHealthKitStepsData(requestId, startDate.ToString("yyyy-MM-dd"), endDate.ToString("yyyy-MM-dd"));
        }

        public void getHealthKitStepsDataDefault(Action<string, bool> connectionCallback = null)
        {
            // Start is 29 days before today and end is today, so if today is day 30 of a month,
            // the range sent runs from day 1 to day 30.
            getHealthKitStepsData(DateTime.Today.AddDays(-29), DateTime.Today, connectionCallback);
        }

        public void getHealthKitStepsDataDay(Action<string, bool> connectionCallback = null)
        {
            // Start and end are the same date, which requests a single day.
            getHealthKitStepsData(DateTime.Today, DateTime.Today, connectionCallback);
        }

        public void getBleScaleWeight(Action<string, bool> connectionCallback = null)
        {
            string requestId = "getBleScaleWeight" + DateTime.Now.ToString("O");
            if (connectionCallback != null)
            {
                this.stringCallback.Add(requestId, connectionCallback);
            }

            this.pluginImpt.getWeightFromBleScale(requestId);
        }

        public void GeneralCallbackFromNative(string msg)
        {
            Debug.Log("GeneralCallbackFromNative: " + msg);

            try {
                // JsonUtility maps the JSON fields requestId, content and hasError onto
                // GeneralCallbackResponse by name; malformed JSON throws and is logged by the
                // catch below.
                GeneralCallbackResponse genResponse = UnityEngine.JsonUtility.FromJson<GeneralCallbackResponse>(msg);

                Action<string, bool> callback;
                // A reply whose id has no stored entry, such as a request made without a callback,
                // is dropped silently; a null requestId makes TryGetValue throw
                // ArgumentNullException, which the catch logs.
                if (this.stringCallback.TryGetValue(genResponse.requestId, out callback))
                {
                    callback(genResponse.content, genResponse.hasError);
                    // Removing the entry after the call makes every callback one-shot, so a
                    // repeated reply with the same id is ignored.
                    this.stringCallback.Remove(genResponse.requestId);
                }
            }
            catch(Exception e)
            {
                Debug.LogError(e.Message + ", " + e.StackTrace);
            }
        }

        public void fireEvent(string msg)
        {
            Debug.Log("FireEvent from native: " + msg);

            try
            {
                // Events are not tied to any request id; the message must be JSON with eventName
                // and content fields.
                JSONObject param = new JSONObject(msg);
                Debug.Log("parse event parameter: " + param);

                string eventName = null;
                param.GetField(ref eventName, "eventName");
                var content = param.GetField("content");
                Debug.Log("parse event parameter 2: " + content);

                // Raising an event that has no subscribers would throw NullReferenceException, so
                // the event is skipped when nobody listens.
                if (onEventFired != null)
                {
                    onEventFired(eventName, content);
                }
            }
            catch (Exception e)
            {
                Debug.LogError("error while parsing event paramenter: " + e.Message + ": " + e.StackTrace);
            }
        }

        public void connectIntercom(string email, string userID, string apiKey, string appID, string deviceLanguage, Action<string, bool> connectionCallback = null)
        {
			if (isSimulatorTest) {
				return;
			}

            string requestId = "connectIntercom" + DateTime.Now.ToString("O");

            if (connectionCallback != null)
            {
                this.stringCallback.Add(requestId, connectionCallback);
            }

            // The six arguments are passed to the native side unchanged and in this order.
            this.pluginImpt.connectIntercom(requestId, email, userID, apiKey, appID, deviceLanguage);
        }

        public void addIntercomDietianTag(string dietian, Action<string, bool> connectionCallback = null)
        {
			if (isSimulatorTest) {
				return;
			}

            string requestId = "addIntercomDietianTag" + DateTime.Now.ToString("O");

            if (connectionCallback != null)
            {
                this.stringCallback.Add(requestId, connectionCallback);
            }

            this.pluginImpt.addIntercomDietianTag(requestId, dietian);
        }


        public void updateUserAttributes(string json, Action<string, bool> connectionCallback = null)
        {
			if (isSimulatorTest) {
				return;
			}

            string requestId = "updateUserAttributes" + DateTime.Now.ToString("O");

            if (connectionCallback != null)
            {
                this.stringCallback.Add(requestId, connectionCallback);
            }

            // json is passed through as a string, unparsed and unchecked here.
            this.pluginImpt.updateUserAttributes(requestId, json);
        }

        public void disconnectIntercom(Action<string, bool> connectionCallback = null)
        {
			if (isSimulatorTest) {
				return;
			}

            Debug.Log("disconnect intercom");

            string requestId = "disconnectIntercom" + DateTime.Now.ToString("O");

            if (connectionCallback != null)
            {
                this.stringCallback.Add(requestId, connectionCallback);
            }

            this.pluginImpt.disconnectIntercom(requestId);
        }

        public void showMessenger(Action<string, bool> connectionCallback = null)
        {
			if (isSimulatorTest) {
				return;
			}

            string requestId = "showMessenger" + DateTime.Now.ToString("O");

            if (connectionCallback != null)
            {
                this.stringCallback.Add(requestId, connectionCallback);
            }

            this.pluginImpt.showMessenger(requestId);
        }

        public void initPushyMe(Action<string, bool> connectionCallback = null)
        {
			if (isSimulatorTest) {
				return;
			}
            string requestId = "initPushyMe" + DateTime.Now.ToString("O");

            if (connectionCallback != null)
            {
                this.stringCallback.Add(requestId, connectionCallback);
            }

            this.pluginImpt.initPushyMe(requestId);

        }

        public void checkNotificationOn(Action<string, bool> connectionCallback = null)
        {
			if (isSimulatorTest) {
				return;
			}
            string requestId = "checkNotificationOn" + DateTime.Now.ToString("O");

            if (connectionCallback != null)
            {
                this.stringCallback.Add(requestId, connectionCallback);
            }

            this.pluginImpt.checkNotificationOn(requestId);

        }

        public void setBadgeValue(int value, Action<string, bool> connectionCallback = null)
        {
			if (isSimulatorTest) {
				return;
			}

            string requestId = "setBadgeValue" + DateTime.Now.ToString("O");
            if (connectionCallback != null)
            {
                this.stringCallback.Add(requestId, connectionCallback);
            }

            // value goes through without range checks, so zero and negative numbers reach the
            // native side as given.
            this.pluginImpt.setBadgeValue(requestId, value);
        }

        public void initMixpanel(string token, Action<string, bool> connectionCallback = null)
        {
			if (isSimulatorTest) {
				return;
			}

            string requestId = "initMixpanel" + DateTime.Now.ToString("O");

            if (connectionCallback != null)
            {
                this.stringCallback.Add(requestId, connectionCallback);
            }

            this.pluginImpt.initMixpanelWithToken(requestId, token);
        }

        public void track(string eventName, Action<string, bool> connectionCallback = null)
        {
			if (isSimulatorTest) {
				return;
			}

            string requestId = "track" + DateTime.Now.ToString("O");

            if (connectionCallback != null)
            {
                this.stringCallback.Add(requestId, connectionCallback);
            }

            this.pluginImpt.track(requestId, eventName);
        }

        /// <summary>
        /// Shares the "track" id prefix with the overload above and differs only in forwarding the
        /// parameters object to the native call.
        /// </summary>
        public void track(string eventName, JSONObject parameters, Action<string, bool> connectionCallback = null)
        {
			if( isSimulatorTest ) {
				return;
			}

            string requestId = "track" + DateTime.Now.ToString("O");

            if (connectionCallback != null)
            {
                this.stringCallback.Add(requestId, connectionCallback);
            }

            this.pluginImpt.track(requestId, eventName, parameters);
        }


        public void initFirebase(Action<string, bool> connectionCallback = null)
        {
			if (isSimulatorTest) {
				return;
			}

            Debug.Log("NativePlugin initFirebase");
            string requestId = "initFirebase" + DateTime.Now.ToString("O");

            if (connectionCallback != null)
            {
                this.stringCallback.Add(requestId, connectionCallback);
            }

            this.pluginImpt.initFirebase(requestId);
        }

        public void getPendingNotifications(Action<string, bool> connectionCallback = null)
        {
			if (isSimulatorTest) {
				return;
			}

            Debug.Log("NativePlugin getPendingPushNotifications");
            // The id prefix differs from this method's name, so the stored key starts with
            // getPendingPushNotifications.
            string requestId = "getPendingPushNotifications" + DateTime.Now.ToString("O");

            if (connectionCallback != null)
            {
                this.stringCallback.Add(requestId, connectionCallback);
            }

            this.pluginImpt.getPendingPushNotifications(requestId);
        }

        public void ShareImage2SocialMedia(byte[] image, string text = "", Action<string, bool> connectionCallback = null)
        {
            Debug.Log("NativePlugin ShareImage2SocialMedia");
            string requestId = "ShareImage2SocialMedia" + DateTime.Now.ToString("O");

            if (connectionCallback != null)
            {
                this.stringCallback.Add(requestId, connectionCallback);
            }

            // The image bytes and text go through unchanged; text defaults to an empty string when
            // the caller omits it.
            this.pluginImpt.ShareImage2SocialMedia(requestId, image, text);
        }
    }
}
