/*
 * Runs a home screen with four pages (diary, food, exercise, weight), each made of a detail panel
 * and a chart panel. Data loads in a chain: refreshData asks for health data,
 * userHealthDataCallback fills the diary, exercise and weight series and then asks for food logs,
 * foodDataCallback builds daily calorie totals and then asks for lesson data, and
 * SavesController_I_onLessonLoaded raises this class's two events and hides the sync indicator.
 * showPanel and toggleChartPanel animate between pages and between history and stat modes using
 * DOTween sequences, with one running sequence of each kind at a time. Update limits the main
 * scroll position every frame and moves the control button group between the scroll content and
 * the viewport. Subscriptions made in Awake and Start are removed in OnDestroy.
 */
using System;

using DG.Tweening;


using AlreDex;

using TaldeDor;

using System.Collections.Generic;

using DG.Tweening.Core;

using TMPro;

using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

using ChartAndGraph;

public class BaseHomeSceneManager : BaseMenuSceneManager
{
    /// <summary>
    /// Raised only at the end of the load chain. It passes the data stored by
    /// userHealthDataCallback, whose caloriesConsumedToday has by then been overwritten by
    /// foodDataCallback.
    /// </summary>
    public event Action<UserHealthData> userHealthDataDidLoad;
    /// <summary>
    /// Raised at the same point as userHealthDataDidLoad. It passes the list last stored by
    /// foodDataCallback, which stays null until a food load succeeds with a non-null list.
    /// </summary>
    public event Action<List<FoodLog>> FoodLogDidLoad;

    /// <summary>
    /// Returns a copy of the page's date series, so callers cannot change the stored list. Any page
    /// value not matched falls back to the diary series. Index i here pairs with index i of
    /// getDataSourceList for the same page. For the health-based series the two lengths come from
    /// separate source arrays and are not compared.
    /// </summary>
    public DateTime[] getDateSourceList(HomeMainPage pageType)
    {
        if (pageType == HomeMainPage.Diary)
            return diaryDateSourceList.ToArray();
        else if (pageType == HomeMainPage.Food)
            return foodDateSourceList.ToArray();
        else if (pageType == HomeMainPage.Exercise)
            return exerciseDateSourceList.ToArray();
        else if (pageType == HomeMainPage.Weight)
            return weightDateSourceList.ToArray();
        return diaryDateSourceList.ToArray();
    }

    /// <summary>
    /// Same page-to-series mapping and diary fallback as getDateSourceList, again returned as a
    /// copy.
    /// </summary>
    public float[] getDataSourceList(HomeMainPage pageType)
    {
        if (pageType == HomeMainPage.Diary)
            return diaryDataSourceList.ToArray();
        else if (pageType == HomeMainPage.Food)
            return foodDataSourceList.ToArray();
        else if (pageType == HomeMainPage.Exercise)
            return exerciseDataSourceList.ToArray();
        else if (pageType == HomeMainPage.Weight)
            return weightDataSourceList.ToArray();
        return diaryDataSourceList.ToArray();
    }

    /// <summary>
    /// Paired date and value series. Diary, exercise and weight are filled by
    /// userHealthDataCallback, and food by foodDataCallback. Each pair is cleared before it is
    /// refilled, so a reload replaces the points instead of adding to them.
    /// </summary>
    private List<DateTime> diaryDateSourceList = new List<DateTime>();
    private List<float> diaryDataSourceList = new List<float>();

    private List<DateTime> foodDateSourceList = new List<DateTime>();
    private List<float> foodDataSourceList = new List<float>();

    private List<DateTime> exerciseDateSourceList = new List<DateTime>();
    private List<float> exerciseDataSourceList = new List<float>();

    private List<DateTime> weightDateSourceList = new List<DateTime>();
    private List<float> weightDataSourceList = new List<float>();

    /// <summary>
    /// Flipped by toggleChartPanel and read by showPanel, so a newly shown page opens in the same
    /// history or stat mode as the page it replaces.
    /// </summary>
    [HideInInspector] public bool isShowingHistoryChart = false;
    private bool _isChartMode;
    protected bool isChartMode
    {
        get
        {
            return _isChartMode;
        }
    }

    /// <summary>
    /// refreshData shows this indicator and fades it in. Each callback in the load chain updates
    /// its child Text. SavesController_I_onLessonLoaded fades it out and then shows youBurntText in
    /// its place.
    /// </summary>
    public RectTransform syncDataIndicator;
    public GameObject youBurntText;

    //panel controllers
    public List<BaseHomeDetailPanelController> detailPanelControllers;
    public List<BaseHomeChartPanelController> chartPanelControllers;

    /// <summary>
    /// Hidden by OnSceneLoaded when another scene loads additively. Shown again by onSceneUnloaded
    /// when any scene unloads.
    /// </summary>
    public List<GameObject> disableGameObjectWhenNotActive;

    [Space(10)]
    [Header("Config")]

    public float changePanelDuration = 0.5f;
    public float toggleModeDuration = 0.5f;

    [Space(10)]
    public HomePanelController homePanelController;
    public ExercisePanelController exercisePanelController;

    public RectTransform controlButtonGroup;
    public ScrollRect mainScrollView;

    /// <summary>
    /// Filled on first use by canvasWidth or canvasHeight and then shared by both.
    /// </summary>
    private RectTransform canvas;

    public GameObject loadingPanel;

    public EmptyStateContentController emptyStateContentPrefab;

    /// <summary>
    /// Looks for a Canvas in the parents, then on this object, then in the children. If none is
    /// found it returns 1080 without caching anything, so the next call searches again.
    /// </summary>
    public float canvasWidth
    {
        get
        {
            if (canvas == null)
            {
                if (GetComponentInParent<Canvas>() != null)
                {
                    canvas = GetComponentInParent<Canvas>().GetComponent<RectTransform>();
                }
                else if (GetComponent<Canvas>() != null)
                {
                    canvas = GetComponent<Canvas>().GetComponent<RectTransform>();
                }
                else if (GetComponentInChildren<Canvas>() != null)
                {
                    canvas = GetComponentInChildren<Canvas>().GetComponent<RectTransform>();
                }
                else
                {
                    return 1080f;
                }
            }

            return canvas.rect.width;
        }
    }

    /// <summary>
    /// Searches only the parents, unlike canvasWidth. Whichever getter runs first sets the shared
    /// cached canvas.
    /// </summary>
    public float canvasHeight
    {
        get
        {
            if (canvas == null)
            {
                canvas = GetComponentInParent<Canvas>().GetComponent<RectTransform>();
            }
            return canvas.rect.height;
        }
    }

    public WalkThroughPanelController walkThroughPanelController;

    private bool isDragging = false;
    /// <summary>
    /// Update resets this to zero whenever the content moves less than 3 units in one frame.
    /// </summary>
    private float accScrollOffset = 0f;
    private bool isShowingButtonGroup = false;

    /// <summary>
    /// The content's y position from the previous frame. Update subtracts it from the current y to
    /// get the per-frame scroll change.
    /// </summary>
    private float lastY;
    private bool showingPanelDetails = false;
    /// <summary>
    /// The running page-switch and mode-toggle sequences. Each is non-null only while it runs. A
    /// new request first completes the running one, and each completion callback sets its field
    /// back to null.
    /// </summary>
    private Sequence panelTransiteSeq = null;
    private Sequence chartPanelToogleSeq = null;

    /// <summary>
    /// Replaced only when a health load succeeds.
    /// </summary>
    private UserHealthData _homeSceneData;

    private void OnEnable()
    {
        Debug.Log("homescene OnEnable");

        // Awake has already subscribed the load callbacks, because Unity calls Awake before
        // OnEnable, so the first health result is not missed.
        refreshData();
    }

    private void OnApplicationFocus(bool hasFocus)
    {
        // Reloads all data whenever the app regains focus.
        if (hasFocus)
        {
            refreshData();
        }
    }

    /// <summary>
    /// Starts the load chain: health data, then food logs, then lesson data. Each callback updates
    /// the indicator text and requests the next step. A failed step shows an alert and stops the
    /// chain, so the indicator stays visible.
    /// </summary>
    public void refreshData()
    {
        syncDataIndicator.gameObject.SetActive(true);
        youBurntText.SetActive(false);
        syncDataIndicator.GetComponent<CanvasGroup>().DOFade(1f, .3f);
        Text infoText = syncDataIndicator.GetComponentInChildren<Text>();
        infoText.text = LocalizationManager.I.getVal("syncingHealthData");
        // If exercisePanelController.refreshData returns true, health data is not requested here.
        // The chain then starts only when something else raises the health callback.
        if (!exercisePanelController.refreshData())
            HealthManager.I.GetUserHealthData();
    }

    protected override void Start()
    {
        base.Start();
        Debug.Log("homescene start");

        homePanelController.showPanel();

        Vector2 pos = mainScrollView.content.anchoredPosition;
        // Moves the content to minus the home panel height. This is the same lower bound that
        // checkAndlimitMainScrollViewScrollingPosition clamps to, so the home panel starts fully
        // in view.
        pos.y = -homePanelController.GetComponent<RectTransform>().rect.height;
        mainScrollView.content.anchoredPosition = pos;

        loadingPanel.SetActive(false);

        // This event is static, so OnDestroy removes this handler again.
        StepsTrackerSceneManager.onUserSetTrackerDone += StepsTrackerSceneManager_onUserSetTrackerDone;
    }

    /// <summary>
    /// Runs when the tracker selection scene reports it is done. Unloading that scene also raises
    /// onSceneUnloaded, which re-enables the hidden objects. With no tracker it shows the
    /// disconnect panel. Otherwise it may send a connect event and then refreshes exercise data. An
    /// event is sent only for the default health tracker, or for a Validic choice that has a
    /// selected tracker.
    /// </summary>
    void StepsTrackerSceneManager_onUserSetTrackerDone()
    {
        SceneManager.UnloadSceneAsync("StepsTrackerScene");
        if (User.I.SelectedStepTracker == StepTracker.None)
        {
            this.exercisePanelController.showDisconnectPanel(true);
        }
        else
        {
            var trackEvent = new JSONObject();
            if (User.I.SelectedStepTracker == StepTracker.DefaultHealth)
            {
                trackEvent.AddField("name", "Google Fit");
                NativePlugin.I.track("tracker_connected", trackEvent, null);
            }
            else if (User.I.SelectedStepTracker == StepTracker.Validic && User.I.SelectedValidicStepTracker != null)
            {
                trackEvent.AddField("name", User.I.SelectedValidicStepTracker.name);
                NativePlugin.I.track("tracker_connected", trackEvent, null);
            }
            this.exercisePanelController.refreshData();
        }
    }

    /// <summary>
    /// The final step of the load chain. If a FoodLogDidLoad handler throws, the health event and
    /// the indicator fade are skipped and the exception is only logged.
    /// </summary>
    void SavesController_I_onLessonLoaded()
    {
        try
        {
            if (FoodLogDidLoad != null)
                FoodLogDidLoad(loadedFoodlogs);
        

            if (userHealthDataDidLoad != null)
                this.userHealthDataDidLoad(_homeSceneData);

            syncDataIndicator.gameObject.SetActive(true);
            youBurntText.SetActive(false);
            // The fade starts from whatever alpha the indicator has. Hiding it and showing
            // youBurntText waits until the fade has finished.
            syncDataIndicator.GetComponent<CanvasGroup>().DOFade(0f, .3f).OnComplete(() =>
                {
                    syncDataIndicator.gameObject.SetActive(false);
                    youBurntText.SetActive(true);
                });
        }
        catch (Exception ex)
        {
            AlreDex.Logger.Log(ex.Message + ", " + ex.StackTrace, AlreDex.LogLevel.Error);
        }
    }

    /// <summary>
    /// Every subscription made in Awake and Start is removed here. The SceneManager and
    /// StepsTrackerSceneManager events are static and would otherwise keep calling into this
    /// destroyed object.
    /// </summary>
    protected override void OnDestroy()
    {
        base.OnDestroy();
        foreach (var detailPanel in this.detailPanelControllers)
        {
            detailPanel.OnDestroy();
        }
        foreach (var chartPanel in this.chartPanelControllers)
        {
            chartPanel.OnDestroy();
        }

        SceneManager.sceneLoaded -= OnSceneLoaded;
        SceneManager.sceneUnloaded -= onSceneUnloaded;

        HealthManager.I.userHealthDataDidLoaded -= this.userHealthDataCallback;
        FoodLogManager.I.FoodLogDidLoaded -= this.foodDataCallback;

        SavesController.I.onLessonLoaded -= SavesController_I_onLessonLoaded;

        StepsTrackerSceneManager.onUserSetTrackerDone -= StepsTrackerSceneManager_onUserSetTrackerDone;
    }

    /// <summary>
    /// On success it stores the data and converts each Unix timestamp array and value array into
    /// the three series. The date and value loops are independent, so each list's length follows
    /// its own source array. It then requests the food log. On failure msg is used as a
    /// localization key for the alert text.
    /// </summary>
    private void userHealthDataCallback(bool success, string msg, UserHealthData homeSceneData)
    {
        try
        {
            if (success)
            {
                this._homeSceneData = homeSceneData;

                diaryDateSourceList.Clear();
                diaryDataSourceList.Clear();
                for (int i = 0; i < this._homeSceneData.healthScoreHistoryDates.Length; i++)
                {
                    diaryDateSourceList.Add(Helper.UnixTimeStampToDateTime(_homeSceneData.healthScoreHistoryDates[i]));
                }
                for (int i = 0; i < this._homeSceneData.healthScoreHistoryValues.Length; i++)
                {
                    diaryDataSourceList.Add((float)_homeSceneData.healthScoreHistoryValues[i]);
                }

                exerciseDateSourceList.Clear();
                exerciseDataSourceList.Clear();
                for (int i = 0; i < this._homeSceneData.stepHistoryDates.Length; i++)
                {
                    exerciseDateSourceList.Add(Helper.UnixTimeStampToDateTime(_homeSceneData.stepHistoryDates[i]));
                }
                for (int i = 0; i < this._homeSceneData.stepHistorValues.Length; i++)
                {
                    exerciseDataSourceList.Add((float)_homeSceneData.stepHistorValues[i]);
                }

                weightDateSourceList.Clear();
                weightDataSourceList.Clear();
                for (int i = 0; i < this._homeSceneData.weightHistoryDates.Length; i++)
                {
                    weightDateSourceList.Add(Helper.UnixTimeStampToDateTime(_homeSceneData.weightHistoryDates[i]));
                }
                for (int i = 0; i < this._homeSceneData.weightHistoryValues.Length; i++)
                {
                    weightDataSourceList.Add(this._homeSceneData.weightHistoryValues[i]);
                }

                Text infoText = syncDataIndicator.GetComponentInChildren<Text>();
                // The next step of the chain. foodDataCallback continues it.
                infoText.text = LocalizationManager.I.getVal("syncingFoodData");
                FoodLogManager.I.GetFoodLog();
            }
            else
            {
                Debug.Log("userHealthDataCallback fail: " + msg);
                NativePlugin.I.showAlertDialog(string.Empty,
                      LocalizationManager.I.getVal(msg),
                      null,
                      LocalizationManager.I.getVal("confirm"), null);
            }
        }
        catch (Exception ex)
        {
            AlreDex.Logger.Log("error: " + ex.Message + ", " + ex.StackTrace, AlreDex.LogLevel.Error);
            NativePlugin.I.showAlertDialog(string.Empty,
                  LocalizationManager.I.getVal(ex.Message),
                  null,
                  LocalizationManager.I.getVal("confirm"), null);
        }
    }

    /// <summary>
    /// Set by foodDataCallback only when the food list is not null. Handed to FoodLogDidLoad
    /// subscribers.
    /// </summary>
    List<FoodLog> loadedFoodlogs;

    /// <summary>
    /// Groups consecutive logs into per-day calorie totals, in list order. For example, logs Mon
    /// 200, Mon 300, Tue 150 make Mon run to 500; Tue differs, so (Mon, 500) is pushed and a Tue
    /// run starts at 150; after the loop (Tue, 150) is pushed. Only adjacent logs merge, so a day
    /// that appears twice apart gives two points.
    /// </summary>
    private void foodDataCallback(bool success, string msg, List<FoodLog> listFoodLog)
    {
        try
        {
            if (success)
            {
                int totalCalories = 0;

                foodDateSourceList.Clear();
                foodDataSourceList.Clear();
                DateTime currentDay = DateTime.Today;
                // With a null list, success leaves the food series empty and does not request
                // lesson data, so the chain stops here.
                if (listFoodLog != null)
                {
                    if (listFoodLog.Count > 0)
                    {
                        FoodLog first = listFoodLog[0];

                        currentDay = first.createDate;
                    }
                    float total = 0;
                    foreach (FoodLog log in listFoodLog)
                    {
                        try
                        {
                            // A same-day log without calories is skipped entirely.
                            if (Helper.isSameDay(log.createDate, currentDay) && log.hasCalories)
                            {
                                // totalCalories counts only logs dated today that continue a run.
                                // The log that opens a new run sets total but is not added to
                                // totalCalories.
                                if (Helper.isToday(log.createDate))
                                {
                                    totalCalories += log.calories;
                                }
                                total += log.calories;
                            }
                            else if (!Helper.isSameDay(log.createDate, currentDay))
                            {
                                foodDateSourceList.Add(currentDay);
                                foodDataSourceList.Add(total);
                                currentDay = log.createDate;
                                total = log.calories;
                            }
                        }
                        catch (Exception ex)
                        {
                            // A failing log is logged and skipped, and the loop goes on with the
                            // rest.
                            Debug.Log("error 1: " + ex.Message + ", " + ex.StackTrace);
                        }
                    }
                    // The last open run is pushed here because the loop pushes a run only when the
                    // next day begins.
                    if (listFoodLog.Count > 0)
                    {
                        foodDateSourceList.Add(currentDay);
                        foodDataSourceList.Add(total);
                    }
                    this._homeSceneData.caloriesConsumedToday = totalCalories;
                    // Also keeps today's total in PlayerPrefs under this key.
                    PlayerPrefs.SetInt("temploggedTotalCalories", totalCalories);

                    loadedFoodlogs = listFoodLog;

                    Text infoText = syncDataIndicator.GetComponentInChildren<Text>();
                    infoText.text = LocalizationManager.I.getVal("syncingLessonData");
                    SavesController.I.GetUserLessonData();
                }
            }
            else
            {
                Debug.Log("foodDataCallback fail: foodDataCallback");
                // Unlike the health failure alert, msg is shown as it is, without localization.
                NativePlugin.I.showAlertDialog(string.Empty,
                    msg, null,
                    LocalizationManager.I.getVal("confirm"), null);
            }
        }
        catch (Exception ex)
        {
            Debug.LogError("Error: " + ex.Message + ",  " + ex.StackTrace);
            NativePlugin.I.showAlertDialog(string.Empty,
                      ex.Message,
                      null,
                      LocalizationManager.I.getVal("confirm"), null);
        }
    }

    /// <summary>
    /// Ignores the menu scene. On additive loads, such as the DNA report or coach chat scenes, it
    /// hides the listed objects. The loading panel is hidden after any other load.
    /// </summary>
    private void OnSceneLoaded(Scene scene, LoadSceneMode mode)
    {
        Debug.Log("homeScenePanel OnSceneLoaded:" + scene.name);

        if (scene.name.Equals("MenuScene"))
        {
            return;
        }

        if (mode == LoadSceneMode.Additive)
        {
            foreach (var go in this.disableGameObjectWhenNotActive)
            {
                if (go != null)
                {
                    go.SetActive(false);
                }
            }
        }
        if (loadingPanel != null)
        {
            loadingPanel.SetActive(false);
        }
    }

    /// <summary>
    /// Re-enables the listed objects when any scene unloads, whichever scene it is.
    /// </summary>
    private void onSceneUnloaded(Scene scene)
    {
        foreach (var go in this.disableGameObjectWhenNotActive)
        {
            if (go != null)
            {
                go.SetActive(true);
            }
        }
    }

    /// <summary>
    /// Null while no page is shown, since the index is -1 after Awake until showPanel sets it, or
    /// when the index is out of range.
    /// </summary>
    protected BaseHomeDetailPanelController activePanelController
    {
        get
        {
            if (activePanelIndex >= 0 && activePanelIndex < detailPanelControllers.Count)
                return this.detailPanelControllers[activePanelIndex];
            return null;
        }
    }

    /// <summary>
    /// Sets the subscriptions that the OnEnable refresh relies on. It prepares every panel hidden
    /// and then shows page 0.
    /// </summary>
    protected override void Awake()
    {
        base.Awake();

        SceneManager.sceneLoaded += OnSceneLoaded;
        SceneManager.sceneUnloaded += onSceneUnloaded;

        HealthManager.I.userHealthDataDidLoaded += this.userHealthDataCallback;
        FoodLogManager.I.FoodLogDidLoaded += this.foodDataCallback;

        SavesController.I.onLessonLoaded += SavesController_I_onLessonLoaded;

        // -1 means no page is shown. The showPanel(0) call below then takes its branch that has no
        // source page.
        _activePanelIndex = -1;

        // Auto-rotation with both landscape orientations turned off.
        Screen.orientation = ScreenOrientation.AutoRotation;
        bool flippable = false;
        Screen.autorotateToLandscapeRight = flippable;
        Screen.autorotateToLandscapeLeft = flippable;

        foreach (var panelController in this.detailPanelControllers)
        {
            Debug.Log("init panel: " + panelController);
            panelController.init(this);
            // Every panel starts inactive. showPanel activates only the pair it shows.
            panelController.gameObject.SetActive(false);
        }

        foreach (var chartPanelController in this.chartPanelControllers)
        {
            chartPanelController.init(this);
            // Both groups start hidden. showPanel and toggleChartPanel enable only the group that
            // matches isShowingHistoryChart.
            chartPanelController.historyGroup.gameObject.SetActive(false);
            chartPanelController.statGroup.gameObject.SetActive(false);
            chartPanelController.gameObject.SetActive(false);
        }

        homePanelController.init(this);

        if (User.I.shouldShowTutorPanel)
        {
            walkThroughPanelController.init(this);
            walkThroughPanelController.showPanel(null);
        }
        else
        {
            walkThroughPanelController.gameObject.SetActive(false);
        }

        showPanel(0);
    }

    /// <summary>
    /// Flips the active page's pair between history and stat mode. The hiding tweens start at 0,
    /// and the showing tweens start at the chart panel's toggleModeDuration: with 0.5, the new
    /// group begins appearing half a second in. Both groups stay active during the animation, and
    /// the completion callback deactivates the hidden one.
    /// </summary>
    public virtual void toggleChartPanel(TweenCallback finishedCallback = null)
    {
        try
        {
            if (activePanelIndex < 0 || activePanelIndex >= chartPanelControllers.Count)
            {
                Debug.Log("index is not within panel size");
                return;
            }

            if (chartPanelToogleSeq != null)
            {
                // Completing with callbacks runs the earlier toggle's cleanup first, so group
                // visibility matches the flag before it flips again.
                chartPanelToogleSeq.Complete(true);
            }

            chartPanelToogleSeq = DOTween.Sequence();

            BaseHomeChartPanelController chartPanel = this.chartPanelControllers[activePanelIndex];
            BaseHomeDetailPanelController mainPanel = this.detailPanelControllers[activePanelIndex];

            if (activePanelIndex >= 0)
            {
                // The flag flips before any tween is built. This makes showPanel and the
                // completion callback see the new mode.
                isShowingHistoryChart = !isShowingHistoryChart;

                if (isShowingHistoryChart)
                {
                    chartPanelToogleSeq.Insert(0f, chartPanel.hideStatPanel());
                    chartPanelToogleSeq.Insert(0f, mainPanel.hideStatPanel());
                    chartPanelToogleSeq.Insert(chartPanel.toggleModeDuration, chartPanel.showHistoryPanel());
                    chartPanelToogleSeq.Insert(chartPanel.toggleModeDuration, mainPanel.showHistoryPanel());
                }
                else
                {
                    chartPanelToogleSeq.Insert(0f, chartPanel.hideHistoryPanel());
                    chartPanelToogleSeq.Insert(0f, mainPanel.hideHistoryPanel());
                    chartPanelToogleSeq.Insert(chartPanel.toggleModeDuration, chartPanel.showStatPanel());
                    chartPanelToogleSeq.Insert(chartPanel.toggleModeDuration, mainPanel.showStatPanel());
                }

                chartPanelToogleSeq.OnComplete(() =>
                    {
                        if (isShowingHistoryChart)
                        {
                            chartPanel.statGroup.gameObject.SetActive(false);
                            mainPanel.statGroup.gameObject.SetActive(false);
                        }
                        else
                        {
                            chartPanel.historyGroup.gameObject.SetActive(false);
                            mainPanel.historyGroup.gameObject.SetActive(false);
                        }

                        chartPanelToogleSeq = null;

                        if (finishedCallback != null)
                        {
                            finishedCallback();
                        }
                    });
            }
            else
            {
                chartPanelToogleSeq.Append(chartPanel.showStatPanel());
                chartPanelToogleSeq.OnComplete(() =>
                    {
                        panelTransiteSeq = null;

                        if (finishedCallback != null)
                        {
                            finishedCallback();
                        }
                    });
            }

            mainPanel.resizePanelContainer();

            if (isShowingHistoryChart)
            {
                chartPanel.historyGroup.gameObject.SetActive(true);
                mainPanel.historyGroup.gameObject.SetActive(true);
            }
            else
            {
                chartPanel.statGroup.gameObject.SetActive(true);
                mainPanel.statGroup.gameObject.SetActive(true);
            }
            chartPanelToogleSeq.Play();
        }
        catch (Exception e)
        {
            Debug.LogError("error occur: " + e.Message + ", " + e.StackTrace);
        }
    }

    /// <summary>
    /// Switches to page index, moving the detail and chart panels together. The guard rejects the
    /// current page and any index outside either list. When a page is already shown, the leave,
    /// show and mode tweens all start at time 0. The direction flag is true when moving to a higher
    /// index.
    /// </summary>
    public virtual void showPanel(Int32 index)
    {
        try
        {
            if (index == activePanelIndex || index < 0 || index >= detailPanelControllers.Count ||
                index >= chartPanelControllers.Count)
            {
                Debug.Log("index is not within panel size");
                return;
            }

            if (panelTransiteSeq != null)
            {
                // Completing with callbacks hides the previous source panels and sets the field
                // back to null before the new sequence is built.
                panelTransiteSeq.Complete(true);
            }

            int fromIndex = activePanelIndex, toIndex = index;

            panelTransiteSeq = DOTween.Sequence();

            BaseHomeDetailPanelController targetPanel = this.detailPanelControllers[index];
            BaseHomeChartPanelController targetChartPanel = this.chartPanelControllers[index];

            if (activePanelIndex >= 0)
            {
                BaseHomeDetailPanelController srcPanel = this.detailPanelControllers[activePanelIndex];

                BaseHomeChartPanelController srcChartPanel = chartPanelControllers[activePanelIndex];

                // Moving the action-done handler from the source pair to the target pair means
                // only the visible page can move on to the next one.
                srcPanel.onActionDone -= this.onPanelActionDone;
                srcChartPanel.onActionDone -= this.onPanelActionDone;

                panelTransiteSeq.Insert(0f, srcPanel.leavePanel(targetPanel, index > activePanelIndex));
                panelTransiteSeq.Insert(0f, targetPanel.showPanel(srcPanel));

                panelTransiteSeq.Insert(0f, srcChartPanel.leavePanel(targetChartPanel, index > activePanelIndex));
                panelTransiteSeq.Insert(0f, targetChartPanel.showPanel(srcChartPanel));

                if (isShowingHistoryChart)
                {
                    panelTransiteSeq.Insert(0f, srcChartPanel.hideHistoryPanel());
                    panelTransiteSeq.Insert(0f, targetChartPanel.showHistoryPanel());
                    panelTransiteSeq.Insert(0f, srcPanel.hideHistoryPanel());
                    panelTransiteSeq.Insert(0f, targetPanel.showHistoryPanel());
                }
                else
                {
                    panelTransiteSeq.Insert(0f, srcChartPanel.hideStatPanel());
                    panelTransiteSeq.Insert(0f, targetChartPanel.showStatPanel());
                    panelTransiteSeq.Insert(0f, srcPanel.hideStatPanel());
                    panelTransiteSeq.Insert(0f, targetPanel.showStatPanel());
                }

                panelTransiteSeq.OnComplete(() =>
                    {
                        this.onPanelDidDisappear(srcPanel);
                        this.onPanelDidDisappear(srcChartPanel);
                        srcPanel.gameObject.SetActive(false);
                        srcChartPanel.gameObject.SetActive(false);
                        this.onPanelDidAppear(targetPanel);
                        this.onPanelDidAppear(targetChartPanel);
                        panelTransiteSeq = null;
                    });
            }
            else
            {
                panelTransiteSeq.Append(targetPanel.showPanel(null));
                panelTransiteSeq.Append(targetChartPanel.showPanel(null));
                panelTransiteSeq.OnComplete(() =>
                    {
                        this.onPanelDidAppear(targetPanel);
                        this.onPanelDidAppear(targetChartPanel);
                        panelTransiteSeq = null;
                    });
            }

            // The target panels and the group matching the current mode are activated before the
            // tweens play, so they are visible while animating in.
            targetPanel.gameObject.SetActive(true);
            targetChartPanel.gameObject.SetActive(true);

            if (isShowingHistoryChart)
            {
                targetChartPanel.historyGroup.gameObject.SetActive(true);
                targetChartPanel.statGroup.gameObject.SetActive(false);
                targetPanel.historyGroup.gameObject.SetActive(true);
                targetPanel.statGroup.gameObject.SetActive(false);
            }
            else
            {
                targetChartPanel.historyGroup.gameObject.SetActive(false);
                targetChartPanel.statGroup.gameObject.SetActive(true);
                targetPanel.historyGroup.gameObject.SetActive(false);
                targetPanel.statGroup.gameObject.SetActive(true);
            }

            targetPanel.onActionDone += this.onPanelActionDone;
            targetChartPanel.onActionDone += this.onPanelActionDone;

            // Subclasses receive the sequence before it plays, so they can add their own tweens.
            // fromIndex is -1 on the first show.
            onPanelWillChange(fromIndex, toIndex, panelTransiteSeq);

            panelTransiteSeq.Play();
          
            // Set right after Play, not on completion, so a quick second call works from the new
            // index after completing this sequence.
            _activePanelIndex = index;
        }
        catch (Exception e)
        {
            Debug.LogError("error occur: " + e.Message + ", " + e.StackTrace);
        }
    }

    protected virtual void onPanelWillChange(int fromIndex, int toIndex, Sequence seq)
    {
      
    }

    protected virtual void onPanelDidAppear(BaseHomeDetailPanelController panelController)
    {
       
    }

    protected virtual void onPanelDidDisappear(BaseHomeDetailPanelController panelController)
    {
       
    }

    protected virtual void onPanelDidAppear(BaseHomeChartPanelController panelController)
    {

    }

    protected virtual void onPanelDidDisappear(BaseHomeChartPanelController panelController)
    {

    }

    /// <summary>
    /// Moves to the next page. On the last page showPanel rejects the index and only logs.
    /// </summary>
    protected virtual void onPanelActionDone()
    {
        Debug.Log("Panel Action Done. Showing next panel");
        this.showPanel(activePanelIndex + 1);
    }

    /// <summary>
    /// Does nothing on the first page or when no page is shown.
    /// </summary>
    public virtual void backClicked()
    {
        if (_activePanelIndex <= 0)
        {
            return;
        }
        showPanel(_activePanelIndex - 1);
    }

    protected virtual void Update()
    {
        // On Android, Unity reports the back key as Escape.
        if (Input.GetKeyUp(KeyCode.Escape))
        {
            backClicked();
        }

        // scrolling reading
        float scrollOffset;
        scrollOffset = mainScrollView.content.anchoredPosition.y;

        // Clamping runs first, and the snap check then rereads the position so that it sees the
        // clamped value.
        checkAndlimitMainScrollViewScrollingPosition(scrollOffset - lastY);

        // refresh offset reading after limitation
        scrollOffset = mainScrollView.content.anchoredPosition.y;

        checkAndSnapMainControlButton(scrollOffset - lastY);

        // Movement under 3 units per frame counts as stopped.
        if (Mathf.Abs(lastY - scrollOffset) < 3f)
        {
            accScrollOffset = 0;
        }

        lastY = scrollOffset;
    }

    /// <summary>
    /// 1920 is a fixed reference screen height. The content never goes below minus the home panel
    /// height. A panel shorter than the remaining space pins the content so the home panel shows.
    /// For a taller panel the top bound is panel height minus 1920 plus the button group height
    /// plus 1: a 3000 panel with a 150 group gives 1231. This needs a page shown, which Awake
    /// ensures.
    /// </summary>
    private void checkAndlimitMainScrollViewScrollingPosition(float scrollOffset)
    {
        float homeHeight = homePanelController.GetComponent<RectTransform>().rect.height;
        float screenHeight = 1920f;
        // limit scroll view position
        if (mainScrollView.content.anchoredPosition.y < -homeHeight)
        {
            Vector2 pos = mainScrollView.content.anchoredPosition;
            pos.y = -homeHeight;
            mainScrollView.content.anchoredPosition = pos;
        }

        RectTransform panal = detailPanelControllers[activePanelIndex].GetComponent<RectTransform>();
        if (panal.sizeDelta.y < screenHeight - homePanelController.GetComponent<RectTransform>().sizeDelta.y)
        {
            Vector2 pos = mainScrollView.content.anchoredPosition;
            pos.y = -homePanelController.GetComponent<RectTransform>().sizeDelta.y;
            mainScrollView.content.anchoredPosition = pos;
        }
        else
        {
            if (mainScrollView.content.anchoredPosition.y + screenHeight - controlButtonGroup.rect.height > panal.rect.height + 1f)
            {
                Vector2 pos = mainScrollView.content.anchoredPosition;
                pos.y = panal.rect.height - screenHeight + controlButtonGroup.rect.height + 1f;
                mainScrollView.content.anchoredPosition = pos;
            }
        }
    }

    /// <summary>
    /// When the content reaches y 0 or above, the home panel has scrolled out. The button group
    /// then moves into the viewport at sibling 0 so it stays fixed, the home panel is disabled, and
    /// the page's own ScrollRects are enabled. Below 0 the reverse happens. The parent checks make
    /// the move happen only on the frame the boundary is crossed.
    /// </summary>
    void checkAndSnapMainControlButton(float scrollOffset)
    {
        BaseHomeDetailPanelController activePanel = detailPanelControllers[activePanelIndex];

        if (shouldMainFunctionPanelSnapped)
        {
            if (!controlButtonGroup.IsChildOf(mainScrollView.viewport.transform))
            {
                ScrollRect[] scrollRect = activePanel.GetComponentsInChildren<ScrollRect>();
                foreach (ScrollRect panelScroll in scrollRect)
                {
                    panelScroll.enabled = true;
                }
                homePanelController.gameObject.SetActive(false);
                controlButtonGroup.SetParent(mainScrollView.viewport, false);
                Vector3 pos = controlButtonGroup.localPosition;
                pos.y = 0f;
                controlButtonGroup.localPosition = pos;
                controlButtonGroup.SetSiblingIndex(0);
            }
        }
        else
        {
            if (controlButtonGroup.transform.IsChildOf(mainScrollView.viewport))
            {
                ScrollRect[] scrollRect = activePanel.GetComponentsInChildren<ScrollRect>();
                foreach (ScrollRect panelScroll in scrollRect)
                {
                    panelScroll.enabled = false;
                }
                homePanelController.gameObject.SetActive(true);
                controlButtonGroup.SetParent(mainScrollView.content, false);
                Vector3 pos = controlButtonGroup.localPosition;
                pos.y = 0f;
                controlButtonGroup.localPosition = pos;
                controlButtonGroup.SetSiblingIndex(0);
            }
        }
    }

    bool shouldMainFunctionPanelSnapped
    {
        get
        {
            return mainScrollView.content.anchoredPosition.y >= 0;
        }
    }

    bool shouldSummaryPanelSnapped
    {
        get
        {
            return mainScrollView.content.anchoredPosition.y > controlButtonGroup.rect.height;
        }
    }

    /// <summary>
    /// false animates the content over 1 second back to minus the home panel height. true animates
    /// it over 0.5 seconds to just past the button group height, which is above 0, so Update then
    /// snaps the group into the viewport.
    /// </summary>
    public void showActivePanel(bool show)
    {
        if (!show)
        {
            mainScrollView.content.GetComponent<RectTransform>().
                DOAnchorPosY(-homePanelController.GetComponent<RectTransform>().rect.height, 1f);
        }
        else
        {
            mainScrollView.content.GetComponent<RectTransform>().
                DOAnchorPosY(controlButtonGroup.rect.height + 1, .5f);
        }
    }

    public void ShowLoadingPanel()
    {
        loadingPanel.SetActive(true);
    }

    /// <summary>
    /// OnSceneLoaded hides the loading panel again once the additive scene has loaded.
    /// </summary>
    public void didClickDNAReportButton()
    {
        this.ShowLoadingPanel();
        SceneManager.LoadSceneAsync("DNAReportScene", LoadSceneMode.Additive);
    }

    public void didClickLessonsButton()
    {
      
    }

    public void didClickCoachButton()
    {
      
        
            // No loading panel is shown here, but OnSceneLoaded still hides the listed objects for
            // this additive load.
            SceneManager.LoadSceneAsync("CoachChatScene", LoadSceneMode.Additive);
       
    }

  
}
