/*
 * Drives the home screen's tab bar and header. Four function buttons select a page by index, and a
 * toggle switches between the today view and a history chart. The selected index is held in a
 * static field read by ActivePage, the title and the chart code. The scene manager supplies canvas
 * size, durations, the history flag and chart data, so init must run before Start, which reads it.
 * A red-dot badge counts food logs that are both updated and closed, and it refreshes on enable
 * and on each successful food log load.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using AlreDex;
using AlreDex.Utils;

using UnityEngine;
using UnityEngine.UI;

public class HomePanelController : MonoBehaviour
{
    public Text titleText;
    public CustomButton statBtn;
    public CustomButton historyBtn;
    public FitChartController fitChartController;

    public List<Color> themeColor;
    public List<CustomButton> mainFuncControlButtons;
    public RawImage mainFuncControlHighlightLine;
    /// <summary>
    /// Static, so every instance shares the selected tab and it persists after this panel is
    /// destroyed.
    /// </summary>
    public static int activeBtnIndex = 0;
    public HistoryPeriodPanelController historyPeriodControlPanel;
    public GameObject pinker;
    public GameObject pointsRuleInstructionPanel;
    public GameObject redDot;
    public Text redDotText;

    BaseHomeSceneManager _sceneManager;

    /// <summary>
    /// Indexes outside 0 to 3 fall back to Diary.
    /// </summary>
    public HomeMainPage ActivePage
    {
        get
        {
            switch (activeBtnIndex)
            {
                case 0: return HomeMainPage.Diary;
                case 1: return HomeMainPage.Food;
                case 2: return HomeMainPage.Exercise;
                case 3: return HomeMainPage.Weight;
                default: return HomeMainPage.Diary;
            }
        }
    }

    void Start()
    {
        historyPeriodControlPanel.onHistoryPeriodButtonsClicked += OnHistoryPeriodPanelChanged;
        AlreDex.Utils.Singleton<FoodLogManager>.I.FoodLogDidLoaded += updateFoodCount;
        pointsRuleInstructionPanel.SetActive(false);

        if (mainFuncControlButtons != null && mainFuncControlButtons.Count > 0)
        {
            // The highlight line is a quarter of the canvas wide and centred on the first of four
            // equal slots; e.g. a canvas of 1080 gives width 270 at x 135.
            var size = mainFuncControlHighlightLine.GetComponent<RectTransform>().sizeDelta;
            mainFuncControlHighlightLine.GetComponent<RectTransform>().sizeDelta = new Vector2(_sceneManager.canvasWidth / 4, size.y);
            mainFuncControlHighlightLine.GetComponent<RectTransform>().DOAnchorPosX(_sceneManager.canvasWidth / 8, 0);
        }
    }

    public void showPointsRule()
    {
        pointsRuleInstructionPanel.SetActive(true);
    }
    public void hidePointsRule()
    {
        pointsRuleInstructionPanel.SetActive(false);
    }

    /// <summary>
    /// Removes the handlers added in Start, so the long-lived event sources stop calling into a
    /// destroyed object.
    /// </summary>
    void OnDestroy()
    {
        historyPeriodControlPanel.onHistoryPeriodButtonsClicked -= OnHistoryPeriodPanelChanged;
        AlreDex.Utils.Singleton<FoodLogManager>.I.FoodLogDidLoaded -= updateFoodCount;
    }

    public float getHomePanelHeight()
    {
        return GetComponent<RectTransform>().sizeDelta.y;
    }

    public void init(BaseHomeSceneManager manager)
    {
        _sceneManager = manager;
        // Scale zero hides a button: the stat button shows only in history mode, and the history
        // button only in today mode.
        statBtn.GetComponent<RectTransform>().DOScale(_sceneManager.isShowingHistoryChart ? Vector3.one : Vector3.zero, 0);
        historyBtn.GetComponent<RectTransform>().DOScale(!_sceneManager.isShowingHistoryChart ? Vector3.one : Vector3.zero, 0);
        pinker.SetActive(!_sceneManager.isShowingHistoryChart);
        historyPeriodControlPanel.init(themeColor[0]);
        historyPeriodControlPanel.gameObject.SetActive(_sceneManager.isShowingHistoryChart);
        // The pinker starts opaque and the period panel transparent, which matches the today view;
        // changeToggleChart fades from these values.
        pinker.GetComponent<CanvasGroup>().alpha = 1;
        historyPeriodControlPanel.GetComponent<CanvasGroup>().alpha = 0;
        updateTitleText();
    }

    private void activeMainFuncButton()
    {
        // Animation
        Sequence ss = DOTween.Sequence();
        int index = 0;
        float duration = _sceneManager.changePanelDuration;
        foreach (var go in mainFuncControlButtons)
        {
            // Inactive labels turn a fixed grey and the active one takes its theme colour;
            // themeColor needs an entry for every button index.
            ss.Insert(0, go.GetComponentInChildren<Text>().DOColor(index != activeBtnIndex ? new Color(185f / 255f, 185f / 255f, 185f / 255f, 255f / 255f) : themeColor[index], duration));
            if (index == activeBtnIndex)
            {
                float x = go.GetComponent<RectTransform>().anchoredPosition.x;
                // An anchored x of 0 falls back to canvasWidth / 8, the first slot's centre.
                ss.Insert(0, mainFuncControlHighlightLine.GetComponent<RectTransform>().DOAnchorPosX(x != 0 ? x : _sceneManager.canvasWidth / 8, duration));
                ss.Insert(0, mainFuncControlHighlightLine.DOColor(themeColor[index], duration));
            }
            index++;
        }


        if (_sceneManager.isShowingHistoryChart)
        {
            historyPeriodControlPanel.didChangeMainColor(themeColor[activeBtnIndex]);
        }

        // The page switch is requested right away, while the tab animation is still running.
        _sceneManager.showPanel(activeBtnIndex);

        ss.SetEase(Ease.InOutCubic);

        // Set chart screen
        ss.AppendCallback(() =>
        {
            Transform historyGroupTransform = _sceneManager.chartPanelControllers[(int)ActivePage].historyGroup.transform;
            fitChartController.transform.parent = historyGroupTransform;
            fitChartController.transform.localPosition = new Vector3(0, -150, 0);
        });
        ss.Play();
    }

    private void changeToggleChart()
    {
        float duration = _sceneManager.toggleModeDuration;
        // Both objects are activated so that both can fade out before the mode flips.
        pinker.SetActive (true);
        historyPeriodControlPanel.gameObject.SetActive (true);
        Sequence ss = DOTween.Sequence();
        ss.Insert(0, pinker.GetComponent<CanvasGroup>().DOFade(0, duration));
        ss.Insert(0, historyPeriodControlPanel.GetComponent<CanvasGroup>().DOFade(0, duration));
        ss.Play();
        // Inside this callback isShowingHistoryChart already holds the new mode, so each fade and
        // scale targets the new state.
        _sceneManager.toggleChartPanel(() =>
        {
            Sequence ss1 = DOTween.Sequence();
            ss1.Insert(0, statBtn.GetComponent<RectTransform>().DOScale(_sceneManager.isShowingHistoryChart ? Vector3.one : Vector3.zero, duration));
            ss1.Insert(0, historyBtn.GetComponent<RectTransform>().DOScale(!_sceneManager.isShowingHistoryChart ? Vector3.one : Vector3.zero, duration));
            ss1.Insert(0, pinker.GetComponent<CanvasGroup>().DOFade(_sceneManager.isShowingHistoryChart ? 0 : 1, duration));
            ss1.Insert(0, historyPeriodControlPanel.GetComponent<CanvasGroup>().DOFade(!_sceneManager.isShowingHistoryChart ? 0 : 1, duration));
            if (_sceneManager.isShowingHistoryChart)
            {
                historyPeriodControlPanel.didChangeMainColor(themeColor[activeBtnIndex]);
            }
            // The hidden group is deactivated only after its fade ends, and then the chart is
            // redrawn for the new mode.
            ss1.OnComplete(() =>
            {
                pinker.SetActive(!_sceneManager.isShowingHistoryChart);
                historyPeriodControlPanel.gameObject.SetActive(_sceneManager.isShowingHistoryChart);
                UpdateGraph();
            });
            ss1.SetEase(Ease.InOutCubic);
            ss1.Play();
        });
    }

    private void activeMainFuncButton(int index)
    {
        activeBtnIndex = index;
        activeMainFuncButton();
    }

    public void showPanel()
    {
        Sequence ss = DOTween.Sequence();
        // The background fades in over one second, and only then does the tab highlight animate.
        float duration = 1;
        ss.Insert(0, GetComponent<Image>().DOFade(1, duration));
        ss.OnComplete(() =>
        {
            activeMainFuncButton();
        });
        ss.SetEase(Ease.InOutCubic);
        ss.Play();
    }

    public void didSelectFuncButton(int index)
    {
        activeMainFuncButton(index);
        // The title must be updated after the index changes, because history-mode titles depend on
        // activeBtnIndex.
        updateTitleText();
    }

    public void didSelectToggleChartButton()
    {
        changeToggleChart();
        updateTitleText();
    }

    private void updateTitleText()
    {
        if (!_sceneManager.isShowingHistoryChart)
        {
            titleText.text = LocalizationManager.I.getVal("today") + ", " + DateTime.Today.ToString("d MMM yyyy", LocalizationManager.I.currentCulture);
        }
        else
        {
            // History mode
            switch (activeBtnIndex)
            {
                case 0: titleText.text = LocalizationManager.I.getVal("titlePoints"); break;
                case 1: titleText.text = LocalizationManager.I.getVal("titleCaloriesConsumption"); break;
                case 2: titleText.text = LocalizationManager.I.getVal("titleSteps"); break;
                case 3: titleText.text = LocalizationManager.I.getVal("titleWeight"); break;
                // Unlike the today title above, this fallback formats the date without the
                // localized culture.
                default: titleText.text = LocalizationManager.I.getVal("today") + ", " + DateTime.Today.ToString("d MMM yyyy"); break;
            }
        }
    }

    public void UpdateGraph()
    {
        // In today mode the chart is neither activated nor refreshed.
        if (_sceneManager.isShowingHistoryChart)
        {
            fitChartController.gameObject.SetActive(true);
            // The chart takes the active page's values, dates and selected period, and uses the
            // theme colour at that page's enum index.
            fitChartController.Refresh(_sceneManager.getDataSourceList(ActivePage), _sceneManager.getDateSourceList(ActivePage), historyPeriodControlPanel.selectedPeriod, ActivePage, themeColor[(int)ActivePage]);
        }
    }

    public void OnHistoryPeriodPanelChanged(HomeHistoryPeriod periodNow)
    {
        // Fit chart
        UpdateGraph();
    }

    void OnEnable()
    {
        // The badge is recomputed on enable, and the health data handler is attached only while
        // this panel is enabled.
        updateFoodCount ();
        HealthManager.I.userHealthDataDidLoaded += onUserHealthDataDidLoaded;
    }
    void OnDisable()
    {
        HealthManager.I.userHealthDataDidLoaded -= onUserHealthDataDidLoaded;
    }

    public void onUserHealthDataDidLoaded(bool success, string msg, UserHealthData healthData)
    {
        UpdateGraph();
    }

    public void updateFoodCount () {
        // The dot is hidden first, so a count of zero or a missing log list leaves no stale badge.
        if (redDot != null)
            redDot.SetActive(false);

        if (Singleton<FoodLogManager>.I.lastLoadedFoodlog != null) {
            var count = 0;
            foreach (var log in Singleton<FoodLogManager>.I.lastLoadedFoodlog) {
                // Only logs that are both updated and closed count; e.g. three such logs show "3".
                if (log.hasUpdated && log.isClosed) {
                    count++;
                }
            }

            if (count > 0 && redDot != null) {
                redDot.SetActive (true);
                redDotText.text = count.ToString ();
            }
        }
    }

    /// <summary>
    /// This overload matches the FoodLogDidLoaded event, and a failed load leaves the badge as it
    /// was.
    /// </summary>
    public void updateFoodCount (bool success, string msg, List<FoodLog> foodlogList) {
        if (success) {
            updateFoodCount ();
        }
    }
}
