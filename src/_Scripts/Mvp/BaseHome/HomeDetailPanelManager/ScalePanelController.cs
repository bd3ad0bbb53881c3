/*
 * Drives the weight detail panel of the home screen: it slides in from the right edge, lists
 * weight records in a stat view and a history view, and takes new weights from a scale or from
 * manual entry. init positions the panel and subscribes to HealthManager weight updates and to the
 * manager's health-data load event, and OnDestroy unsubscribes both. A scale reading goes from
 * didClickLogWeightButton to weightDidUpdatedHandler, with a 30-second timeOut covering a reply
 * that never comes, and good readings are submitted through HealthManager. Both list views rebuild
 * through the inherited updateRecordListView and then resize the panel to fit the shown list.
 */
using DG.Tweening;
using AlreDex;
using AlreDex.Utils;
using TaldeDor;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class ScalePanelController : BaseHomeDetailPanelController
{
    /// <summary>
    /// Set in init. OnDestroy and the list updates dereference it, so init must run before them.
    /// </summary>
    BaseHomeSceneManager _manager;
    UserHealthData _userHealthData;

    public LogWeightPanelController logWeightPanelController;
    public CustomNumberPad customNumberPad;

    #region Stat Panel
    [Header("Stat Panel")]
    public Transform weightStepsStatLogContainer;
    public LogChartGroupTitleController weightStatLogTitlePrefab;
    public LogChartGroupBodyController weightStatLogContentPrefab;
    public int statDefaultRecordCount = 14;
    List<GameObject> createdStatDataListingObjects = new List<GameObject>();
    #endregion

    #region History Panel
    [Header("History Panel")]
    [Space(10)]
    public Transform weightStepsHistoryLogContainer;
    public LogChartGroupTitleController weightHistoryLogTitlePrefab;
    public LogChartGroupBodyController weightHistoryLogContentPrefab;
    public int historyDefaultRecordCount = 14;
    List<GameObject> createdHistoryDataListingObjects = new List<GameObject>();
    /// <summary>
    /// Cleared when a scale reading starts and set when any weight result arrives, so timeOut can
    /// tell whether the scale answered.
    /// </summary>
    private bool didGetCallback;
    #endregion

    float weight = 60f;
    private static APICallback ut;

    public override void init(BaseHomeSceneManager manager)
    {
        base.init(manager);
        _manager = manager;

        // Parks the panel one parent-width to the right, off screen, until showPanel slides it to
        // x = 0.
        RectTransform rectTransform = GetComponent<RectTransform>();
        Vector2 position = rectTransform.anchoredPosition;
        position.x = transform.parent.GetComponent<RectTransform>().rect.width;
        rectTransform.anchoredPosition = position;

        HealthManager.I.WeightDidUpdated += weightDidUpdatedHandler;
        _manager.userHealthDataDidLoad += DisplayScaleLogData;
    }


    protected override void Start()
    {
        base.Start();
        StartCoroutine(resizeContainer());
    }

    public override void OnDestroy()
    {
        base.OnDestroy();
        HealthManager.I.WeightDidUpdated -= weightDidUpdatedHandler;
        _manager.userHealthDataDidLoad -= DisplayScaleLogData;
    }

    public override void resizePanelContainer()
    {
        base.resizePanelContainer();
        StartCoroutine(resizeContainer());
    }

    /// <summary>
    /// Waits for the end of the frame so the list containers have their laid-out size. The
    /// container used depends on _manager.isShowingHistoryChart. Panel height is that container's
    /// height minus its anchored y, never below 1920: height 1500 at y -200 gives 1700, raised to
    /// 1920, while height 2500 at y -100 gives 2600.
    /// </summary>
    IEnumerator resizeContainer()
    {
        yield return new WaitForEndOfFrame();
        Vector2 size = GetComponent<RectTransform>().sizeDelta;
        if (_manager.isShowingHistoryChart)
        {
            size.y = weightStepsHistoryLogContainer.GetComponent<RectTransform>().rect.height -
                        weightStepsHistoryLogContainer.GetComponent<RectTransform>().anchoredPosition.y;
        }
        else
        {
            size.y = weightStepsStatLogContainer.GetComponent<RectTransform>().rect.height -
                        weightStepsStatLogContainer.GetComponent<RectTransform>().anchoredPosition.y;
        }
        if (size.y < 1920)
        {
            size.y = 1920;
        }
        GetComponent<RectTransform>().sizeDelta = size;
    }

    /// <summary>
    /// Handles both real scale results and the synthetic one from timeOut. An error shows a
    /// localized alert keyed by errMsg, except bluetoothnotavailable in any letter case, which
    /// stays silent. A good reading is submitted, and only a failed submit raises an alert. The
    /// weight parameter hides the field of the same name.
    /// </summary>
    private void weightDidUpdatedHandler(bool hasError, string errMsg, float weight)
    {
        didGetCallback = true;
        // Stops the pending timeOut so the timer cannot report a second error after a real reply.
        CancelInvoke("timeOut");
        Debug.Log("renvivel Unity: Weight did got: " + weight + " hasError? " + hasError);
        if (hasError)
        {
            if (!errMsg.ToLower().Equals("bluetoothnotavailable"))
            {
                NativePlugin.I.showAlertDialog(string.Empty, Singleton<LocalizationManager>.I.getVal(errMsg), null,
                  Singleton<LocalizationManager>.I.getVal("confirm"), null);
            }
        }
        else
        {
            HealthManager.I.SubmitWeight(weight, delegate (bool success1, string errMsg1)
            {
                if (!success1)
                    NativePlugin.I.showAlertDialog(string.Empty, Singleton<LocalizationManager>.I.getVal(errMsg1), null,
                      Singleton<LocalizationManager>.I.getVal("confirm"), null);
            });
        }
    }

    private void updateUI()
    {
        Debug.Log("ScalePanelController updateUI");
        updateStatListView();
        updateHistoryListView(historyDefaultRecordCount);
    }

    #region AnimateTransition
    /// <summary>
    /// When arriving from another panel, the start position is first reset off screen. With a null
    /// fromPanel, the slide starts wherever the panel sits. Both lists are refreshed only after the
    /// slide completes.
    /// </summary>
    public override Sequence showPanel(BaseHomeDetailPanelController fromPanel)
    {
        if (fromPanel != null)
        {
            RectTransform rectTransform = GetComponent<RectTransform>();
            Vector2 position = rectTransform.anchoredPosition;
            Rect parentRect = transform.parent.GetComponent<RectTransform>().rect;
            position.x = parentRect.width;
            rectTransform.anchoredPosition = position;
        }
        Sequence sequence = DOTween.Sequence();
        sequence.Append(GetComponent<RectTransform>().DOAnchorPosX(0, changePanelDuration))
            .SetEase(Ease.InOutCubic)
            .OnComplete(() =>
            {
                updateUI();
            });

        return sequence;
    }

    /// <summary>
    /// Slides back to the off-screen x used in init. toPanel and isForward do not change the
    /// animation.
    /// </summary>
    public override Sequence leavePanel(BaseHomeDetailPanelController toPanel, bool isForward)
    {
        Sequence sequence = DOTween.Sequence();

        RectTransform rectTransform = GetComponent<RectTransform>();
        Vector2 position = rectTransform.anchoredPosition;
        position.x = transform.parent.GetComponent<RectTransform>().rect.width;
        sequence.Append(GetComponent<RectTransform>().DOAnchorPosX(position.x, changePanelDuration))
            .SetEase(Ease.InOutCubic);

        return sequence;
    }
    #endregion

    public void didClickLogWeightButton()
    {
        Debug.Log("renvivel Unity: start to get weight from scale");
        HealthManager.I.getWeightFromScale();

        // The flag is cleared after the scale request is made. The timer is scheduled by method
        // name, so the string must match timeOut exactly.
        didGetCallback = false;
        Invoke("timeOut", 30f);
    }

    void timeOut()
    {
        if (!didGetCallback)
        {
             // Sends the missing reply through the normal error path, using the localization key
             // disconnectDes and a weight of 0.
             weightDidUpdatedHandler(true, "disconnectDes", 0);
        }
    }

    public void didClickWeightHistoryButton()
    {
        SceneManager.LoadScene("HistoryDetailScene", LoadSceneMode.Additive);
    }

    public void didClickLogManuallyButton()
    {
        logWeightPanelController.gameObject.SetActive(true);
        customNumberPad.Show(logWeightPanelController.weightInputField);
    }

    /// <summary>
    /// Works in two steps. First the user profile is saved with the new weight and every other
    /// field passed from User.I as it stands; then the weight is submitted. callback receives the
    /// submit result, or false if the profile update failed, and is skipped when null.
    /// </summary>
    public void logWeight(float weight, Action<bool> callback)
    {

        UserManager.I.updateUserInfo(User.I.lastname, User.I.firstname, User.I.gender, User.I.birthday, User.I.phone, User.I.height, weight, User.I.waistCircumference, (success, response) =>
        {
            if (success)
            {
                HealthManager.I.SubmitWeight(weight, (success1, errMsg1) =>
                {
                    if (success1)
                    {
                    }
                    else
                    {
                        AlreDex.Logger.Log(errMsg1, LogLevel.Error);
                        NativePlugin.I.showAlertDialog(string.Empty, Singleton<LocalizationManager>.I.getVal(errMsg1), null,
                Singleton<LocalizationManager>.I.getVal("confirm"), null);
                    }
                    if (callback != null) callback(success1);
                });
            }
            else
            {
                // On profile failure the callback runs before the alert, and the weight is never
                // submitted.
                if (callback != null) callback(success);
                NativePlugin.I.showAlertDialog(string.Empty, Singleton<LocalizationManager>.I.getVal(response), null,
                    Singleton<LocalizationManager>.I.getVal("confirm"), null);
            }
        });
    }

    #region Load Data From _manager
    /// <summary>
    /// Runs when the manager's health data loads. The lists read the manager's weight data sources,
    /// not the stored healthData.
    /// </summary>
    void DisplayScaleLogData(UserHealthData healthData)
    {
        _userHealthData = healthData;
        updateStatListView();
        updateHistoryListView(historyDefaultRecordCount);

    }
    #endregion

    #region Stat Page Update

    /// <summary>
    /// Does nothing while the panel is inactive; showPanel's completion refreshes both lists again.
    /// Rebuilds the stat container from the manager's weight values and dates, passing
    /// statDefaultRecordCount as the record count.
    /// </summary>
    public void
        updateStatListView()
    {
        if (!gameObject.activeSelf)
        {
            return;
        }

        // Chooses the localization key for the user's unit. Any unit other than lbs uses the kg
        // format.
        string weightFormat = "kgFormat";
        if (User.I.SelectedWeightUnit == WeightUnitType.lbs)
        {
            weightFormat = "lbsFormat";
        }

        updateRecordListView(statDefaultRecordCount, weightFormat,
                    ref createdStatDataListingObjects,
                    ref weightStepsStatLogContainer, weightStatLogTitlePrefab, weightStatLogContentPrefab,
                    _manager.getDataSourceList(HomeMainPage.Weight), _manager.getDateSourceList(HomeMainPage.Weight),
                    () =>
                    {
                        Debug.Log("createdStatDataListingObjects.Count: " + createdStatDataListingObjects.Count);
                        // When the rebuild created no objects, an empty-state entry is added to
                        // the same list and container instead.
                        if (createdStatDataListingObjects.Count == 0)
                        {
                            updateEmptyView(ref createdStatDataListingObjects,
                                ref weightStepsStatLogContainer, "homeWeightEmptyStateTitle",
                                "homeWeightEmptyStateDescription", _manager.emptyStateContentPrefab);
                        }

                        // The active check is repeated because StartCoroutine cannot run on an
                        // inactive object.
                        if (gameObject.activeSelf)
                        {
                            StartCoroutine(resizeContainer());
                        }
                    }, true,
                    false, "weekTitlechange", "thisWeekChange", "lastWeekChange");
    }

    /// <summary>
    /// Follows the same flow as updateStatListView but on the history container, with the record
    /// count taken from dayCount. updateUI and DisplayScaleLogData pass historyDefaultRecordCount.
    /// </summary>
    public void updateHistoryListView(int dayCount)
    {
        if (!gameObject.activeSelf)
        {
            return;
        }
        string weightFormat = "kgFormat";
        if (User.I.SelectedWeightUnit == WeightUnitType.lbs)
        {
            weightFormat = "lbsFormat";
        }
        updateRecordListView(dayCount, weightFormat,
                ref createdHistoryDataListingObjects,
                ref weightStepsHistoryLogContainer, weightHistoryLogTitlePrefab,
                weightHistoryLogContentPrefab,
                _manager.getDataSourceList(HomeMainPage.Weight), _manager.getDateSourceList(HomeMainPage.Weight),
                () =>
                {
                    if (createdHistoryDataListingObjects.Count == 0)
                    {
                        updateEmptyView(ref createdHistoryDataListingObjects,
                            ref weightStepsHistoryLogContainer, "homeWeightEmptyStateTitle",
                            "homeWeightEmptyStateDescription", _manager.emptyStateContentPrefab);
                    }
                    if (gameObject.activeSelf)
                    {
                        StartCoroutine(resizeContainer());
                    }
                }, true,
                false, "weekTitlechange", "thisWeekChange", "lastWeekChange");

    }
    #endregion
}
