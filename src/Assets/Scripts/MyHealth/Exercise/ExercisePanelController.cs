/*
 * Drives a home-screen detail panel for step counts. It slides in and out with DOTween sequences
 * and fills two lists, a recent "stat" list and a history list, from data the scene manager loads.
 * Step data comes either from the device health source through NativePlugin or, for the Validic
 * tracker, through a chain of ValidicManager calls (user id, optional user creation, access token,
 * steps). A successful result is posted to HealthManager, which then rebuilds the stat list. init
 * must run first, since it stores the manager and subscribes updateUI to the manager's data-loaded
 * event.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using UnityEngine.SceneManagement;
using TaldeDor;

public class ExercisePanelController : BaseHomeDetailPanelController {
    /// <summary>
    /// Set only in init and used by OnDestroy to unsubscribe, so destroying the panel before init
    /// has run would dereference null.
    /// </summary>
    private BaseHomeSceneManager _manager;
    private UserHealthData _userHealthData;
    public ExerciseChartPanelController chartPanelController;

    [Header("Stat Panel")]
    public Transform exerciseStepsStatLogContainer;
    public LogChartGroupTitleController exerciseStatLogTitlePrefab;
    public LogChartGroupBodyController exerciseStatLogContentPrefab;
    
    public GameObject exerciseDisconnectContent;
    public Text disconnectConnectBtnText;
    public Text disconnectInstructionText;
    
    public LoadingAnimation loadingIndicator;
    public CustomButton connectButton;
    
    public GameObject exerciseLoadingContent;

    /// <summary>
    /// Number of records the stat list asks updateRecordListView for.
    /// </summary>
    public int statDefaultRecordCount = 14;
    /// <summary>
    /// Passed by ref to updateRecordListView and updateEmptyView, so they can track and replace the
    /// rows they instantiate; its count decides whether the empty state is shown.
    /// </summary>
    List<GameObject> createdStatDataListingObjects = new List<GameObject>();

    [Space(10)]
    [Header("History Panel")]
    public Transform exerciseStepsHistoryLogContainer;
    public LogChartGroupTitleController exerciseHistoryLogTitlePrefab;
    public LogChartGroupBodyController exerciseHistoryLogContentPrefab;

    public int historyDefaultRecordCount = 14;
    List<GameObject> createdHistoryDataListingObjects = new List<GameObject>();

    /// <summary>
    /// The panel starts in the disconnected state. Real content appears only after the manager
    /// raises userHealthDataDidLoad or a fetch succeeds.
    /// </summary>
    public override void init(BaseHomeSceneManager manager) {
        base.init(manager);

        _manager = manager;
        
        showDisconnectPanel(true);
        
        //Listening to data load by _manager
        _manager.userHealthDataDidLoad += DisplayExerciseLogData;
    }
    
    /// <summary>
    /// Removes the handler added in init, so the manager's event does not call back into a
    /// destroyed panel.
    /// </summary>
    public override void OnDestroy() {
        base.OnDestroy();
        _manager.userHealthDataDidLoad -= DisplayExerciseLogData;
    }
    
    protected override void Start(){
        base.Start();
        
        StartCoroutine(resizeContainer());
    }

    public override void resizePanelContainer() {
        base.resizePanelContainer();
        StartCoroutine(resizeContainer());
    }
    
    /// <summary>
    /// Waits for the end of the frame so the containers' layout reflects newly built rows. It then
    /// sets the panel height to the visible container's height, with a floor of 1920 and the width
    /// kept. For example, a 1500-high history container gives 1920, while a 2600-high one gives
    /// 2600.
    /// </summary>
    IEnumerator resizeContainer() {
        yield return new WaitForEndOfFrame();
        Vector2 size;
        size = GetComponent<RectTransform>().sizeDelta;
 
        if(_manager.isShowingHistoryChart){
            Rect newLogRect = exerciseStepsHistoryLogContainer.GetComponent<RectTransform>().rect;
            size.y = newLogRect.height;
        }else {
            size.y = exerciseStepsStatLogContainer.GetComponent<RectTransform>().rect.height;
        }

        if (size.y < 1920){
            size.y = 1920;
        }
        GetComponent<RectTransform>().sizeDelta = size;
    }

    /// <summary>
    /// The history list is always rebuilt. The stat list is rebuilt only when a step tracker is
    /// selected; otherwise the disconnect content is shown instead.
    /// </summary>
    void updateUI() {
        updateHistoryListView(historyDefaultRecordCount);
        if (User.I.SelectedStepTracker.Equals(StepTracker.None)) {
            showDisconnectPanel(true);
            return;
        }
        updateStatListView();
    }   
    
    /// <summary>
    /// Places the panel one parent-width to the right, then tweens it to x = 0. If the previous
    /// panel sits later in the manager's panel list, it starts on the left instead. For example,
    /// with a parent width of 1080, coming from index 3 to this panel at index 1 starts at -1080.
    /// Disconnect texts are reset from localization on every show.
    /// </summary>
    public override Sequence showPanel(BaseHomeDetailPanelController fromPanel) {
        disconnectConnectBtnText.text = LocalizationManager.I.getVal("connectToFinessTracker");
        disconnectInstructionText.text = LocalizationManager.I.getVal("exerciseDisconnect");

        RectTransform panelRect = this.GetComponent<RectTransform>();
        Vector2 toPos = panelRect.anchoredPosition;
        Rect parentRect = transform.parent.GetComponent<RectTransform>().rect;
        toPos.x = parentRect.width;
        
        if (fromPanel != null && 
            _manager.detailPanelControllers.IndexOf(fromPanel) >
            _manager.detailPanelControllers.IndexOf(this)){
            toPos.x *= -1;
        }
        
        panelRect.anchoredPosition = toPos;
        
        Sequence seq = DOTween.Sequence();
        seq.Append(GetComponent<RectTransform>().DOAnchorPosX(0, changePanelDuration));
        seq.SetEase(Ease.InOutCubic);

        return seq;
    }

    /// <summary>
    /// Slides out to +parent width, or to -parent width when isForward is true, mirroring
    /// showPanel's entry side.
    /// </summary>
    public override Sequence leavePanel(BaseHomeDetailPanelController toPanel, bool isForward) {
        Sequence seq = DOTween.Sequence();
        
        RectTransform panelRect = this.GetComponent<RectTransform>();
        Vector2 toPos = panelRect.anchoredPosition;
        toPos.x = transform.parent.GetComponent<RectTransform>().rect.width;
        if (isForward){
            toPos.x *= -1;
        }
        seq.Append(GetComponent<RectTransform>().DOAnchorPosX(toPos.x, changePanelDuration));
        seq.SetEase(Ease.InOutCubic);
        
        return seq;
    }

    /// <summary>
    /// Returns true when a fetch has been started. Validic goes through the user-id step if either
    /// the stored id or the access token is null; otherwise it requests a token directly. Any other
    /// tracker shows the disconnect content and returns false.
    /// </summary>
    public bool refreshData() {
        StepTracker selectedTracker = User.I.SelectedStepTracker;
        
        if (selectedTracker.Equals(StepTracker.DefaultHealth)){
            getHealthKitStepsData();
            return true;
        }
        if (User.I.SelectedStepTracker.Equals(StepTracker.Validic)){
            if (User.I.ValidicUserId == null || User.I.ValidicUserAccessToken == null) {
                getValidicUserId();
                return true;
            }
            
            getValidicAccessToken();
            return true;
            
        }
        
        showDisconnectPanel(true);
        return false;

    }

    /// <summary>
    /// Starts a 15-second timer before calling native code. If no reply arrives, timeOut feeds a
    /// "timeOut" error into the same callback.
    /// </summary>
    void getHealthKitStepsData() {
          Debug.Log("robin: getHealthKitStepsData");
          Invoke("timeOut",15f);
        showExerciseLoadingContent(true);
        
        NativePlugin.I.getHealthKitStepsDataDefault(getHealthKitStepsDataCallback);
    }

    /// <summary>
    /// Routes the timeout through the normal callback, so cleanup and the disconnect state are
    /// shared with real errors.
    /// </summary>
    public void timeOut() {
        Debug.Log("Robin: time out");
        getHealthKitStepsDataCallback("timeOut",true);
    }

    /// <summary>
    /// Loads the tracker scene additively, so this scene stays loaded underneath. The static flag
    /// is set before the load begins.
    /// </summary>
    public void didClickConnectButton() {
        StepsTrackerSceneManager.showSkipButton = false;
        SceneManager.LoadSceneAsync(nameof(ScreenName.StepsTrackerScene),LoadSceneMode.Additive);
    }

    void showExerciseLoadingContent(bool isShow) {
        exerciseLoadingContent.SetActive(isShow);
    }

    /// <summary>
    /// KillAll(true) completes every running DOTween tween, not only this panel's, before
    /// cross-scaling the connect button and indicator over 0.15 s. The indicator is zeroed before
    /// activation so it grows from nothing. On hide it is deactivated only after it has shrunk.
    /// </summary>
    void showLoadingIndicator(bool isShow) {
        DOTween.KillAll(true);
        
        Sequence seq = DOTween.Sequence();
        if (isShow) {
            loadingIndicator.GetComponent<RectTransform>().localScale = Vector3.zero; 
            loadingIndicator.gameObject.SetActive(true);
        }
        seq.Insert(0, connectButton.GetComponent<RectTransform>().DOScale( isShow ? Vector3.zero : Vector3.one, 0.15f));
        seq.Insert(0, loadingIndicator.GetComponent<RectTransform>().DOScale( isShow ? Vector3.one : Vector3.zero, 0.15f));
        
        if (!isShow) {
            seq.OnComplete(()=> {
                loadingIndicator.gameObject.SetActive(false);
            });
        }
            
        seq.Play();
    }

    
    /// <summary>
    /// Cancels the pending timeout first, so a real reply is not followed by a late timeOut call.
    /// </summary>
    void getHealthKitStepsDataCallback(string content, bool isHasError) {
           CancelInvoke("timeOut");
        showLoadingIndicator(false);
        showExerciseLoadingContent(false);
        
        if (isHasError) {
            // The alert and instruction changes apply only while the disconnect content is already
            // visible.
            if (exerciseDisconnectContent.activeSelf) {
                if (content.Equals("timeOut")){
                        NativePlugin.I.showAlertDialog(string.Empty,LocalizationManager.I.getVal("timeOut"),null,LocalizationManager.I.getVal("confirm"),null);
                    }
                else if (content.Equals("googleFitNotInstalled")) {
                    disconnectInstructionText.text = LocalizationManager.I.getVal("googleFitNotInstalled");
                }
                else {
                    disconnectInstructionText.text = LocalizationManager.I.getVal("allowAccessAndroid");
                }
            }
            showDisconnectPanel(true);
        }
        else {
            showDisconnectPanel(false);
            Debug.Log("Robin: stepsContents: \n" + content);

            string todayDateStr;
            todayDateStr = DateTime.Today.ToString("yyyy-MM-dd");
            Debug.Log("todayDateStr: " + todayDateStr);

            // The payload is parsed as a JSON object whose fields are logged as integers and then
            // sent as-is to the server.
            JSONObject stepsRecord = new JSONObject(content);
            Debug.Log("obj: " + stepsRecord);
            
            foreach (string x in stepsRecord.keys){
                Debug.Log("key: " + x + ", value: " + stepsRecord.GetField(x).i);
            }
            
            submitStepsToServer(stepsRecord);
         }
    }
    
    /// <summary>
    /// On success, the stat container is re-enabled and the stat list is rebuilt. On failure, msg
    /// is used as a localization key for the alert.
    /// </summary>
    void submitStepsToServer(JSONObject stepsRecord) {
        Debug.Log("submitStepsToServer: " + stepsRecord.ToString());
        
        HealthManager.I.SubmitSteps(stepsRecord, (bool success, string msg) => {
            if (success) {
                Debug.Log("submitStepsToServer success: " + stepsRecord);
                exerciseStepsStatLogContainer.gameObject.SetActive(true);
                updateStatListView();
            }
            else {
                Debug.Log("submitStepsToServer fail");
                
                NativePlugin.I.showAlertDialog(string.Empty, LocalizationManager.I.getVal(msg),null, LocalizationManager.I.getVal("confirm"), null);
            }
        });
    }
    
    /// <summary>
    /// Keeps the stat container and the disconnect content mutually exclusive.
    /// </summary>
    public void showDisconnectPanel(bool isShow){ 
        exerciseStepsStatLogContainer.gameObject.SetActive(!isShow);
        exerciseDisconnectContent.SetActive(isShow);
    }

    /// <summary>
    /// Handler for the manager's userHealthDataDidLoad event; stores the data and rebuilds both
    /// lists.
    /// </summary>
    void DisplayExerciseLogData(UserHealthData healthData) {
        _userHealthData = healthData;
        updateUI();
    }
    
    #region  Validic 
    /// <summary>
    /// First step of the Validic chain. A null or empty id after success leads to user creation;
    /// otherwise the chain moves on to the access token. Both routes end in getValidicStepsData.
    /// </summary>
    void getValidicUserId() {
        showLoadingIndicator(true);
        
        ValidicManager.I.getValidicUserId((bool success, string response) => {
            showLoadingIndicator(false);
            
            if(success){
                if (User.I.ValidicUserId == null || User.I.ValidicUserId.Length == 0) {
                    createValidicUser();
                }
                else{
                    getValidicAccessToken();
                }
                
            }else{
                // On failure, the tracker is reset to None, and dismissing the alert reloads
                // health data through HealthManager.
                User.I.SelectedStepTracker = StepTracker.None;
                showDisconnectPanel(true);
                NativePlugin.I.showAlertDialog(string.Empty,LocalizationManager.I.getVal("failGetValidicId") + response,null,LocalizationManager.I.getVal("confirm") , (buttonPressed, dummy) => {
                    
                 HealthManager.I.GetUserHealthData();
                });
            }
        });
    }
    
    void createValidicUser() {
        showLoadingIndicator(true);
        
        ValidicManager.I.createUser((bool success, string response) => {
            showLoadingIndicator(false);
            if (success) {
                getValidicStepsData();
            }
            else{
                // Same failure handling as the user-id step, with its own alert key.
                User.I.SelectedStepTracker = StepTracker.None;
                showDisconnectPanel(true);
                NativePlugin.I.showAlertDialog(string.Empty,LocalizationManager.I.getVal("failCreateValidicAccount")+response,null,LocalizationManager.I.getVal("confirm") , (buttonPressed, dummy) => {
                    HealthManager.I.GetUserHealthData();
                });
            }
        });
    }
    
    void getValidicAccessToken() {
        showLoadingIndicator(true);
        
        ValidicManager.I.getValidicAccessToken((bool success, string response) => {
            showLoadingIndicator(false);
            if (success) {
                getValidicStepsData();
            }else{
                // Same failure handling as the earlier Validic steps, with its own alert key.
                User.I.SelectedStepTracker = StepTracker.None;
                showDisconnectPanel(true);
                NativePlugin.I.showAlertDialog(string.Empty,LocalizationManager.I.getVal("failGetValidicToken")+response,null,LocalizationManager.I.getVal("confirm") , (buttonPressed, dummy) => {
                    HealthManager.I.GetUserHealthData();
                });
            }
        });
    }

    void getValidicStepsData() {
        showLoadingIndicator(true);
        
        string startDate;
        // Requests a window from 29 days before today to 2 days after, in ISO 8601 round-trip
        // format.
        startDate = DateTime.Today.AddDays(-29).ToString("O");

        string endDate;
        endDate = DateTime.Today.AddDays(2).ToString("O");
                
        ValidicManager.I.getValidicStepsBySelectedSource(User.I.SelectedValidicStepTracker.subname, startDate, endDate,(bool isSuccess, string response) => {
            getValidicStepsDataCallback(isSuccess,response);
        });
    }

    /// <summary>
    /// A failure with any content other than "timeOut", including null, resets the tracker and
    /// shows the generic Validic alert. A "timeOut" failure resets it with the timeout alert. In
    /// both cases the dismiss button reloads health data.
    /// </summary>
    void getValidicStepsDataCallback(bool isSuccess, string content) {
        showLoadingIndicator(false);
        if (!isSuccess) {
            showDisconnectPanel(true);
          if (!"timeOut".Equals(content)) {
                User.I.SelectedStepTracker = StepTracker.None;
                NativePlugin.I.showAlertDialog(string.Empty,LocalizationManager.I.getVal("failGetValidicStepInstruction"),null,LocalizationManager.I.getVal("confirm") ,  (buttonPressed, dummy) => {

                    HealthManager.I.GetUserHealthData();
                });
            }
            
            else if (content.Equals("timeOut")){
                User.I.SelectedStepTracker = StepTracker.None;
                showDisconnectPanel(true);
                NativePlugin.I.showAlertDialog(string.Empty,LocalizationManager.I.getVal("timeOut"),null,LocalizationManager.I.getVal("confirm") , (buttonPressed, dummy) => {

                    HealthManager.I.GetUserHealthData();
                });
            }
        }
           
        
        else if (content != null) {
            showDisconnectPanel(false);
            JSONObject obj = new JSONObject(content);
            Debug.Log("obj: " + obj);
            submitStepsToServer(obj);
        }
        
        else {
            // Success with null content re-enters this method as a failure, so it takes the
            // generic-alert branch.
            getValidicStepsDataCallback(false,"get data format error");
        }
    }
#endregion
   
    
    #region list view functionality
        /// <summary>
        /// Runs only when a tracker is selected. Its completion callback shows the empty state when
        /// no rows were created and resizes the panel afterwards.
        /// </summary>
        public void updateStatListView(){
        if (!User.I.SelectedStepTracker.Equals(StepTracker.None)) {
            updateRecordListView(statDefaultRecordCount,
                "stepsFormat",
                ref createdStatDataListingObjects,
                ref exerciseStepsStatLogContainer,
                exerciseStatLogTitlePrefab,
                exerciseStatLogContentPrefab,
                _manager.getDataSourceList(HomeMainPage.Exercise),
                _manager.getDateSourceList(HomeMainPage.Exercise),
                () => {
                    Debug.Log("updateStatListView createdStatDataListingObjects: " + createdStatDataListingObjects.Count);
                    if (createdStatDataListingObjects.Count==0){
                        updateEmptyView(ref createdStatDataListingObjects, ref exerciseStepsStatLogContainer,"homeExerciseEmptyStateTitle", "homeExerciseEmptyStateDescription", _manager.emptyStateContentPrefab);
                    }
                    // Coroutines cannot start on an inactive GameObject, so the resize happens
                    // only while the panel is active.
                    if (gameObject.activeSelf){
                        StartCoroutine(resizeContainer());
                     }
                    
                    },false,false,string.Empty,"THIS_WEEK","lastWeek");
        }
    }
    /// <summary>
    /// Same flow as the stat list, but the row count comes from the caller. It also runs without a
    /// selected tracker.
    /// </summary>
    public void updateHistoryListView(int dayCount){
        updateRecordListView(dayCount,
            "stepsFormat",
            ref createdHistoryDataListingObjects,
            ref exerciseStepsHistoryLogContainer,
            exerciseHistoryLogTitlePrefab,
            exerciseHistoryLogContentPrefab,
            _manager.getDataSourceList(HomeMainPage.Exercise),
            _manager.getDateSourceList(HomeMainPage.Exercise),
            () => {
                Debug.Log("updateHistoryListView createdHistoryDataListingObjects: " + createdHistoryDataListingObjects.Count);
                if (createdHistoryDataListingObjects.Count==0){
                    updateEmptyView(ref createdHistoryDataListingObjects, ref exerciseStepsHistoryLogContainer,"homeExerciseEmptyStateTitle", "homeExerciseEmptyStateDescription", _manager.emptyStateContentPrefab);
                }
                if (gameObject.activeSelf){
                    StartCoroutine(resizeContainer());
                 }
                
                },false,false,string.Empty,"THIS_WEEK","lastWeek");
    }
    #endregion
}
