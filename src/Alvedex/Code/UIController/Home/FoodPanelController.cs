/*
 * Drives the food detail panel on the home screen. It subscribes to the scene manager's food-log
 * load event, and on each load it rebuilds both the per-day stat list and the history chart list.
 * It then resizes its own RectTransform to fit whichever list the manager is showing. Panel
 * transitions slide the panel horizontally using DOTween sequences that the caller plays. init
 * must run before Start and before any load event, because resizing, the empty views and the
 * history data all read the manager stored there.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

using AlreDex;
using AlreDex.Utils;

using DG.Tweening;
using AlreDex.UI;
using UnityEngine.SceneManagement;


public class FoodPanelController : BaseHomeDetailPanelController
{
    private BaseHomeSceneManager _manager;
    UserHealthData _userHealthData;
    List<FoodLog> logs;

    [Header ("Stat Panel")]
    public Transform foodLogStatContainer;
    /// <summary>
    /// Holds every title bar and log row instantiated into the stat container, so the next rebuild
    /// can destroy them.
    /// </summary>
    List<GameObject> createdFoodLogStatGameObject = new List<GameObject>();
    public GameObject titleBarPrefab;
    public GameObject foodLogPrefab;
    [Header ("History Panel")]
    public Transform foodLogHistoryContainer;
    public LogChartGroupTitleController foodHistoryLogTitlePrefab;
    public LogChartGroupBodyController foodHistoryLogContentPrefab;
    public int historyDefaultRecordCount = 14;
    List<GameObject> createdFoodLogHistoryGameObject = new List<GameObject>();

    public override void init(BaseHomeSceneManager manager)
    {
        base.init(manager);
        _manager = manager;
        Debug.Log ("foodPanelController foodlog init");
        // Each load event replaces the stored logs and rebuilds both lists; OnDestroy removes this
        // handler.
        _manager.FoodLogDidLoad += foodLogDidLoaded;
    }

    void OnDestroy () {
        // Removing the handler keeps the manager from calling back into a destroyed panel.
        _manager.FoodLogDidLoad -= foodLogDidLoaded;
    }

    void foodLogDidLoaded (List<FoodLog> logs) {
        Debug.Log ("foodPanelController foodlog did loaded");
        this.logs = logs;
        refreshUI ();
    }

    protected override void Start()
    {
        base.Start();
        StartCoroutine(resizeContainer());
    }

    public override void resizePanelContainer()
    {
        base.resizePanelContainer();
        StartCoroutine(resizeContainer());
    }

    IEnumerator resizeContainer()
    {
        // Waiting until the end of the frame lets layout settle after the lists are rebuilt, so
        // the container rect heights read below include the new children.
        yield return new WaitForEndOfFrame();

        Vector2 size = GetComponent<RectTransform>().sizeDelta;
        // Height follows the visible list plus 200 units of padding, with a floor of 1920. For
        // example, a 1500-high history list gives 1700, which is raised to 1920, while a 2000-high
        // list gives 2200. Width is left unchanged.
        if (_manager.isShowingHistoryChart) {
            Rect historyRect = foodLogHistoryContainer.GetComponent<RectTransform>().rect;
            size.y = historyRect.height + 200;
        } else {
            size.y = foodLogStatContainer.GetComponent<RectTransform>().rect.height + 200;
        }

        if (size.y < 1920)
            size.y = 1920;

        GetComponent<RectTransform>().sizeDelta = size;
    }
  

    void refreshUI () {
        updateStatListView ();
        updateHistoryListView (historyDefaultRecordCount);

    }

    public override Sequence showPanel(BaseHomeDetailPanelController fromPanel)
    {
        RectTransform rt = GetComponent<RectTransform>();
        Vector2 anchoredPosition = rt.anchoredPosition;
        Rect parentRect = transform.parent.GetComponent<RectTransform>().rect;
        // The panel starts one parent-width off to the right and slides to x = 0. When the
        // previous panel sits later in the manager's list, it starts on the left instead, so a
        // width of 1080 gives a start of -1080.
        anchoredPosition.x = parentRect.width;
        if (fromPanel != null && _manager.detailPanelControllers.IndexOf(fromPanel) > _manager.detailPanelControllers.IndexOf(this))
        {
            anchoredPosition.x = anchoredPosition.x * -1;
        }
        rt.anchoredPosition = anchoredPosition;

        Sequence ss = DOTween.Sequence();
        ss.Append(GetComponent<RectTransform>().DOAnchorPosX(0, changePanelDuration));
        ss.SetEase(Ease.InOutCubic);
        return ss;
    }

    public override Sequence leavePanel(BaseHomeDetailPanelController toPanel, bool isForward)
    {
        Sequence ss = DOTween.Sequence();
        RectTransform rt = GetComponent<RectTransform>();
        Vector2 anchoredPosition = rt.anchoredPosition;
        Rect parentRect = transform.parent.GetComponent<RectTransform>().rect;
        // Exits to the right by default and to the left when moving forward, mirroring the entry
        // direction in showPanel.
        anchoredPosition.x = parentRect.width;
        if (isForward)
        {
            anchoredPosition.x = anchoredPosition.x * -1;
        }
        ss.Insert(0, GetComponent<RectTransform>().DOAnchorPosX(anchoredPosition.x, changePanelDuration));
        ss.SetEase(Ease.InOutCubic);
        return ss;
    }

    public void didClickViewInsightsButton()
    {
        // Loaded additively, so the current scene stays loaded underneath.
        SceneManager.LoadSceneAsync("ViewInsightsScene", LoadSceneMode.Additive);
    }

    public void updateStatListView()
    {
        string lastTime = null;
        // Rebuilds from scratch: every object from the previous pass is destroyed before the new
        // ones are created.
        foreach (var go in createdFoodLogStatGameObject)
            DestroyImmediate(go);
        createdFoodLogStatGameObject.Clear();

        if (logs != null) {
            foreach (var log in logs) {
                var date = log.createDate;
                var title = log.createDate.ToString("dd-MM");
                var today = DateTime.Today;
                var yesterday = DateTime.Today.AddDays (-1);
                // Logs from today or yesterday get a localized title instead of the day-month
                // text. Comparing the year as well as the day of year keeps the same date in
                // another year from matching.
                if (date.DayOfYear == today.DayOfYear && date.Year == today.Year) {
                    title = LocalizationManager.I.getVal("today");
                }

                if (date.DayOfYear == yesterday.DayOfYear && date.Year == yesterday.Year) {
                    title = LocalizationManager.I.getVal("yesterday");
                }

                // A title bar is added only when the title differs from the previous log's, so
                // logs must arrive grouped by day to get one header per day. For example, titles
                // today, today, 03-05 yield two bars and three rows.
                if (!title.Equals (lastTime)) {
                    lastTime = title;
                    var titleBar = Instantiate (titleBarPrefab);
                    // Assigning parent this way keeps the world position; local scale is reset to
                    // one afterwards so rows match the container's scale.
                    titleBar.transform.parent = foodLogStatContainer;
                    titleBar.transform.localScale = Vector3.one;
                    titleBar.GetComponentInChildren<Text> ().text = lastTime;
                    createdFoodLogStatGameObject.Add (titleBar);
                }
        
                var go = Instantiate (foodLogPrefab);
                go.transform.parent = foodLogStatContainer;
                go.transform.localScale = Vector3.one;
                go.GetComponent<FoodLogHistoryUIController>().foodLog = log;
                createdFoodLogStatGameObject.Add (go);
            }
        }

        // With no logs, the empty state is shown in both containers.
        if (createdFoodLogStatGameObject.Count == 0)
        {
            updateEmptyView(ref createdFoodLogHistoryGameObject, ref foodLogHistoryContainer, "homeFoodStatEmptyStateTitle", "homeFoodStatEmptyStateDescription", _manager.emptyStateContentPrefab);

            updateEmptyView(ref createdFoodLogStatGameObject, ref foodLogStatContainer, "homeFoodStatEmptyStateTitle", "homeFoodStatEmptyStateDescription", _manager.emptyStateContentPrefab);
        }

        if (gameObject.activeSelf)
        {
            StartCoroutine(resizeContainer());
        }
    }

    public void updateHistoryListView(int dayCount)
    {
        // Chart data comes from the manager's food data source. The callback adds the empty state
        // if no rows were created, and resizes the panel while it is active.
        updateRecordListView(dayCount,
                             "kcalAvgFormat",
                             ref createdFoodLogHistoryGameObject,
                             ref foodLogHistoryContainer,
                             foodHistoryLogTitlePrefab,
                             foodHistoryLogContentPrefab,
                             _manager.getDataSourceList(HomeMainPage.Food),
                             _manager.getDateSourceList(HomeMainPage.Food),
                             () =>
                             {
                                 // If the list is empty and need to show the empty content
                                 if (createdFoodLogHistoryGameObject.Count == 0)
                                 {
                                     updateEmptyView(ref createdFoodLogHistoryGameObject, ref foodLogHistoryContainer, "homeFoodHistoryEmptyStateTitle", "homeFoodHistoryEmptyStateDescription", _manager.emptyStateContentPrefab);
                                 }

                                 if (gameObject.activeSelf)
                                 {
                                     StartCoroutine(resizeContainer());
                                 }
                             }, false, true, string.Empty, "THIS_WEEK", "lastWeek");
    }
}
