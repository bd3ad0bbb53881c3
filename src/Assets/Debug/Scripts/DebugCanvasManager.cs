namespace AlreDex.OnDeviceDebug
{
    using AlreDex.Utils;
    using System.Collections;
    using System.Collections.Generic;
    using UnityEngine;
    using UnityEngine.SceneManagement;
    using UnityEngine.UI;

    // Singleton to deal with the debug functions. Saves console log entries into an on-screen list
    // In development builds, show a debug panel after the user has clicked "(+)" 7 times
    // In that Panel , user can see a list of console messages
    // The panel captures errors and exceptions (include stack trace)
    public class DebugCanvasManager : Singleton<DebugCanvasManager>
    {
        public delegate void OnToggleDebugFunctions(bool userEnableDebug);
        public OnToggleDebugFunctions onToggleDebugFunctions;

        public Button debugTrigger;
        public Button showDebugPanelButton;
        public GameObject debugTextLabelPrefab;
        public GameObject logListParent;

        private int debugTriggerCount = 0;

        /// <summary>
        /// ToggleDebugUI is subscribed before onToggleDebugFunctions is invoked further down. With
        /// no subscriber the delegate would be null and invoking it would throw.
        /// </summary>
        protected override void Init()
        {
            base.Init();
            Singleton<DebugCanvasManager>.I.onToggleDebugFunctions += ToggleDebugUI;

            // On Device , only allow development build to see debug screen

            bool allowDebug = (Debug.isDebugBuild || Application.isEditor) ? true : false;
            Debug.LogError("allowDebug " + allowDebug);
            debugTrigger.interactable = allowDebug;

            Application.logMessageReceived += HandleLog;

            // The log handler is removed before Destroy, so a destroyed object never stays
            // attached to the static logMessageReceived event.
            if (!allowDebug)
            {
                Application.logMessageReceived -= HandleLog;
                Destroy(this.gameObject);
            }
            else
            {
                // Only a stored 1 means on. A missing key (default 0) or any other value means
                // off.
                bool toggle = PlayerPrefs.GetInt("debugModeOn", 0) == 1 ? true : false;
                onToggleDebugFunctions(toggle);
            }

        }

        public void OnDebugModeOn(bool triggerOn)
        {
            // Trigger Debug Panel with click (+) button
            if (triggerOn)
            {
                debugTriggerCount++;

                // Seven presses turn debug mode on and persist it. The count resets only here, so
                // the off branch leaves a partial count in place.
                if (debugTriggerCount >= 7)
                {
                    debugTriggerCount = 0;
                    onToggleDebugFunctions(true);
                    PlayerPrefs.SetInt("debugModeOn", 1);
                }
            }
            else
            {
                onToggleDebugFunctions(false);
                PlayerPrefs.SetInt("debugModeOn", 0);
            }

        }
      

        public void ToggleDebugUI(bool show)
        {
            // The trigger and the panel button are always in opposite states.
            debugTrigger.gameObject.SetActive(!show);
            showDebugPanelButton.gameObject.SetActive(show);
        }

        private void Update()
        {
            // Check all children under logListParent , if the number of children exceed 50 , delete the FIRST child
            int numLogEntry = logListParent.transform.childCount;
            // At most one entry is removed per frame, and Destroy is deferred, so a burst of logs
            // can stay above 50 for several frames.
            if (numLogEntry > 50)
            {
                Transform childToDelete = logListParent.transform.GetChild(0);
                Destroy(childToDelete.gameObject);
            }
        }

        // Queue the message into a log list
        public void HandleLog(string logString, string stackTrace, LogType type)
        {

            // Failures are swallowed so that building a label never throws back into Unity's log
            // callback.
            if (type != LogType.Warning)
            {
                try
                {
                    // Instantiate log string
                    GameObject go = Instantiate(debugTextLabelPrefab, logListParent.transform);
                    Text textLabel = go.GetComponent<Text>();
                    textLabel.text = "[" + type.ToString() + "]\t\t" + logString;

                    // Display error red 
                    if (type == LogType.Error || type == LogType.Exception)
                    {
                        textLabel.color = Color.red;
                        textLabel.text += "\n[stacktrace]\t\t" + stackTrace;
                    }
                }
                catch (System.Exception)
                {
                }
            }
        }

        public void clearLog()
        {
            // Temporarily disable listener 
            Singleton<DebugCanvasManager>.I.onToggleDebugFunctions -= ToggleDebugUI;

            for (int i = logListParent.transform.childCount - 1; i >= 0; --i)
            {
                Transform childToDelete = logListParent.transform.GetChild(i);
                Destroy(childToDelete.gameObject);
            }

            Singleton<DebugCanvasManager>.I.onToggleDebugFunctions += ToggleDebugUI;
        }


    }
}
