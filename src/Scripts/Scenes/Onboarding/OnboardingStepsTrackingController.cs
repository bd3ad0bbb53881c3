using DG.Tweening;
using AlreDex.Utils;
using TaldeDor;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class OnboardingStepsTrackingController : BasePanelController
{
    private bool showingTrackerScene;
    public Text exerciseText;
    public Button notNowButton;
    public Text nextBtnTitle;
    public GameObject loadingPanel;

    bool gotCallback;

    private bool isConnectedTracker()
    {
        return !(User.I.SelectedStepTracker == StepTracker.None);
    }

    public override void init(BaseSceneManager manager)
    {
        base.init(manager);
        showingTrackerScene = false;
        setObjectX(gameObject, canvasWidth);
        SceneManager.sceneUnloaded += SceneManager_sceneUnloaded;
        SceneManager.sceneLoaded += SceneManager_sceneLoaded;
        StepsTrackerSceneManager.onUserSetTrackerDone += StepsTrackerSceneManager_onUserSetTrackerDone;

    }

    public override void OnDestroy()
    {
        base.OnDestroy();
        SceneManager.sceneUnloaded -= SceneManager_sceneUnloaded;
        SceneManager.sceneLoaded -= SceneManager_sceneLoaded;
        StepsTrackerSceneManager.onUserSetTrackerDone -= StepsTrackerSceneManager_onUserSetTrackerDone;
    }

    private void SceneManager_sceneLoaded(Scene arg0, LoadSceneMode arg1)
    {
        if (arg0.name.Equals("StepsTrackerScene"))
        {
            showingTrackerScene = true;
        }
    }

    private void SceneManager_sceneUnloaded(Scene arg0)
    {
        if (arg0.name.Equals("StepsTrackerScene"))
        {
            showingTrackerScene = false;
        }
    }

    public override bool shouldHandleBackButton()
    {
        if (showingTrackerScene)
        {
            SceneManager.UnloadSceneAsync("StepsTrackerScene");
            return false;
        }

        return true;
    }

    private void StepsTrackerSceneManager_onUserSetTrackerDone()
    {
        JSONObject jsonData = new JSONObject();
        if (User.I.SelectedStepTracker == StepTracker.DefaultHealth)
        {
            jsonData.AddField("name", "Google Fit");
            NativePlugin.I.track("tracker_connected_on_sign_in", jsonData);
        }
        else if (User.I.SelectedStepTracker == StepTracker.Validic && User.I.SelectedValidicStepTracker != null)
        {
            jsonData.AddField("name", User.I.SelectedValidicStepTracker.name);
            NativePlugin.I.track("tracker_connected_on_sign_in", jsonData);
        }
    }

    public override Sequence showPanel(BasePanelController fromPanel)
    {
        loadingPanel.SetActive(false);
        if (isConnectedTracker())
        {
            exerciseText.text = Singleton<LocalizationManager>.I.getVal("trackMyStepsConnectedDetails");
            notNowButton.gameObject.SetActive(false);
            
            nextBtnTitle.text = Singleton<LocalizationManager>.I.getVal("getStarted");

        }
        else {
            exerciseText.text = Singleton<LocalizationManager>.I.getVal("trackMyStepsDetails");

            notNowButton.gameObject.SetActive(true);
            nextBtnTitle.text = Singleton<LocalizationManager>.I.getVal("trackMySteps");
        }


        Sequence sequence = DOTween.Sequence();
        sequence.Insert(0, GetComponent<RectTransform>().DOAnchorPosX(0, 0.5f));
        return sequence;
    }

    public override Sequence leavePanel(BasePanelController toPanel, bool isForward)
    {
        loadingPanel.SetActive(false);
        showLoadingIndicator(false);
        Sequence sequence = DOTween.Sequence();
        sequence.Insert(0, GetComponent<RectTransform>().DOAnchorPosX(isForward ? -canvasWidth : canvasWidth, 0.5f));
        return sequence;
    }

    public void onNextClicked()
    {

        if (isConnectedTracker())
        {
           
            toHomeScene();
        }
        else {
            showLoadingIndicator(true);
            didClickDefaultTracker();
        }
    }

    public void didClickNotNowButton()
    {
        toHomeScene();
    }

    private void toHomeScene()
    {
        showLoadingIndicator(true);
        SceneManager.LoadSceneAsync("HomeScene");
    }

    private void didClickDefaultTracker()
    {
        getHealthPermission();
    }

    private void getHealthPermission()
    {
        showLoadingIndicator(true);
        NativePlugin.I.getHealthKitStepsDataDefault(getHealthKitStepsDataCallback);
        Invoke("timeOut", 30);
    }

    void timeOut() {
        showLoadingIndicator(false);

        if (!gotCallback)
        {
            if (User.I.SelectedStepTracker != StepTracker.DefaultHealth)
                getHealthKitStepsDataCallback("timeOut", true);
        }
        else
            CancelInvoke();
    }

    private void getHealthKitStepsDataCallback(string content, bool isHasError)
    {
        gotCallback = true;
        showLoadingIndicator(false);
        if (isHasError)
        {
           
            Debug.Log("getHealthKitStepsDataCallback error: " + content);
            if ("timeOut".Equals(content))
            {
                NativePlugin.I.showAlertDialog(string.Empty, Singleton<LocalizationManager>.I.getVal("timeOut"), string.Empty,
                Singleton<LocalizationManager>.I.getVal("confirm"), null);
            }else if ("googleFitNotInstalled".Equals(content))
            {
                NativePlugin.I.showAlertDialog(string.Empty, Singleton<LocalizationManager>.I.getVal("googleFitNotInstalled"), Singleton<LocalizationManager>.I.getVal("goAndDownload"),
                   Singleton<LocalizationManager>.I.getVal("cancel"), (button, isError) =>
                   {
                       if (Singleton<LocalizationManager>.I.getVal("goAndDownload").Equals(button))
                       {
                           Application.OpenURL("https://play.google.com/store/apps/details?id=com.google.android.apps.fitness");
                       }
                   });
            }
            else {
                NativePlugin.I.showAlertDialog(string.Empty, Singleton<LocalizationManager>.I.getVal("allowAccessAndroid"), string.Empty,
                Singleton<LocalizationManager>.I.getVal("confirm"), null);
            }
            NativePlugin.I.track("tracker_not_connected_on_sign_in");
        }
        else
        {
            if (content != null)
            {
                JSONObject jsonData = new JSONObject(content);
                foreach(var key in jsonData.keys)
                {
                    Debug.Log("key: " + key + ", value: " + jsonData.GetField(key).i);
                    if(jsonData.GetField(key).i > 0)
                    {
                        User.I.SelectedValidicStepTracker = null;
                        User.I.SelectedStepTracker = StepTracker.DefaultHealth;
                        JSONObject jsonObject = new JSONObject();
                        jsonObject.AddField("tracker_type", "default_health_tracker");
                        string tracker_name = "apple_health";
#if UNITY_ANDROID
                        tracker_name = "google_fit";
#endif
                        jsonObject.AddField("tracker_name", tracker_name);
                        NativePlugin.I.track("tracker_connected_on_sign_in",jsonObject);
                        NativePlugin.I.track("tracker_connected", jsonObject);
                        NativePlugin.I.showAlertDialog(string.Empty, Singleton<LocalizationManager>.I.getVal("onboardingConnectedSuccess"), null,
                                Singleton<LocalizationManager>.I.getVal("confirm"), (buttonPressed, dummy) => {
                                    toHomeScene();
                                });
                        return;
                    }
                }
            }

            NativePlugin.I.track("tracker_not_connected_on_sign_in");
            toHomeScene();
        }
    }
    private void showLoadingIndicator(bool isShow)
    {
        loadingPanel.SetActive(isShow);
    }
}
