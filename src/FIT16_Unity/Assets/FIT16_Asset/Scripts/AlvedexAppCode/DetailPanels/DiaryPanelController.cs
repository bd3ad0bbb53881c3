/*
 * Shows one day's diary stats (calories, steps, weight, completed lessons) plus a history list,
 * and lets the user step back through earlier days with arrow buttons. Data arrives through two
 * manager events wired in init: health data stores the data and resets to today, and food logs
 * store the list and refresh the current day. Both must have arrived before refreshUIByShowingDate
 * fills the stat and history views; until then only the date title and arrows change.
 * showingDateIndex is the shared day offset that every refresh reads. The resizeContainer
 * coroutine sets the panel height from whichever container is showing.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using AlreDex.Utils;
using AlreDex;
using TaldeDor;
using UnityEngine.SceneManagement;

public class DiaryPanelController : BaseHomeDetailPanelController
{
    [Header("Stat Panel")]
    public Transform diaryStatLogContainer;

    public Image leftbtnImg;
    public Image rightbtnImg;
    public Text showingDateTitleText;
    public Text diaryFoodCaloriesCntText;
    public Text diaryFoodCaloriesFinishGoalCntText;
    public Text diaryStepsCntText;
    public Text diaryStepsBottomText;
    public Text diaryWeightCntText;
    public Text diaryWeightBottomText;
    public Text diaryLessonsCntText;
    public GameObject foodDiaryBox;
    public GameObject foodFinishGoalDiaryBox;
    public GameObject stepDiaryBox;
    public GameObject stepDisconnectDiaryBox;
    public GameObject appleHealthImg;
    public GameObject googleFitImg;

    [Space(10)]
    [Header("History Panel")]
    public Transform diaryHistoryLogContainer;
    public LogChartGroupTitleController diaryLogTitlePrefab;
    public LogChartGroupBodyController diaryLogContentPrefab;
    public int historyDefaultRecordCount = 14;

    /// <summary>
    /// Day offset from today: 0 is today, -1 is yesterday, and so on. The right button stops at 0,
    /// so it never goes positive.
    /// </summary>
    [HideInInspector]
    public int showingDateIndex = 0;
    
    /// <summary>
    /// Rows created for the history list. It is passed by ref to the list and empty-state builders,
    /// and its count decides whether the empty state is shown.
    /// </summary>
    List<GameObject> createdHistoryDataListingObjects = new List< GameObject>();
    
    [Space(10)]
    [Header("Config")]
    public Color activeArrowBtnColor = new Color(56f / 256f, 56f / 256f, 56f / 256f);
    public Color inactiveArrowBtnColor = new Color(185f / 256f, 185f / 256f, 185f / 256f);
    /// <summary>
    /// When true the left button never stops. When false the oldest reachable offset is
    /// -(maxDateCount - 1); for example, 7 gives -6, six days before today.
    /// </summary>
    public bool isInfinitePast = true;
    /// <summary>
    /// Also used as the day count for the history list.
    /// </summary>
    public int maxDateCount = 7;
    /// <summary>
    /// Colour of the steps footer text: the finish colour once steps pass the goal, the normal
    /// colour otherwise.
    /// </summary>
    public Color stepFinishGoalColor = new Color(92f / 256f, 67f / 256f, 100f / 256f);
    public Color stepNormalGoalColor = Color.white;
    /// <summary>
    /// Wrapped as a rich-text size tag around the large number in each stat box.
    /// </summary>
    public int diaryBoxLargeTextFontSize = 46;
    
    /// <summary>
    /// _userHealthData and _foodLogs stay null until the manager events fire, and every display
    /// path checks them first.
    /// </summary>
    BaseHomeSceneManager _manager;
    UserHealthData _userHealthData;
    List<FoodLog> _foodLogs;

    /// <summary>
    /// Must run before the manager raises its load events, or the first data is missed. OnDestroy
    /// removes the same two handlers through _manager, so init must have run before destruction.
    /// </summary>
    public override void init(BaseHomeSceneManager manager)
    {
        base.init(manager);

        _manager = manager; 
        _manager.userHealthDataDidLoad += DisplayDiaryLogData;
        _manager.FoodLogDidLoad += foodLogDidLoaded;

        // The Google Fit image is shown and the Apple Health image hidden on every init.
        appleHealthImg.SetActive(false);
        googleFitImg.SetActive(true);
    }

    // Start is called before the first frame update
    protected override void Start ()
    {
		base.Start ();
        // Without health data there is nothing to size here; OnEnable, which runs before Start,
        // has already queued a resize.
        if (_userHealthData == null)
            return;
		
        StartCoroutine(resizeContainer());
    }

    private void OnEnable()
    {
		// Placeholder state before data loads: dashes for counts and empty format arguments, so
		// the localized footers show without a number.
		if (_userHealthData == null) {
			diaryFoodCaloriesCntText.text = "-";
			diaryFoodCaloriesFinishGoalCntText.text = string.Empty;
			diaryStepsCntText.text = "-";
			diaryStepsBottomText.text = string.Format(Singleton<LocalizationManager>.I.getVal ("stepsToGo"),string.Empty);
			diaryStepsBottomText.color = stepNormalGoalColor;
			diaryWeightCntText.text = "-";
			string weightToGoFormat = Singleton<LocalizationManager>.I.getVal ("X_KG_TO_GO");
			diaryWeightBottomText.text = string.Format (weightToGoFormat, string.Empty);
			diaryLessonsCntText.text = "-";

		  	// Passing true treats the placeholder as today, so the disconnected-step box appears
		  	// when no step tracker is selected. Passing false keeps the normal food box visible.
		  	updateStatPanelStepBoxContent (true);
			updateStatPanelFoodBoxContent (false);

		} else {
			// With data loaded, the stat boxes are filled for today's date, whatever
			// showingDateIndex holds.
			updateStatListView (System.DateTime.Today);
		}

		StartCoroutine (resizeContainer ());
    }

    public override void resizePanelContainer()
    {
        base.resizePanelContainer();
        StartCoroutine(resizeContainer());
    }

    /// <summary>
    /// Waits for end of frame so the container's layout rect is computed, then keeps the panel
    /// width and sets its height. For example, a 1500-high container gives 1920 and a 2400-high one
    /// gives 2400.
    /// </summary>
    IEnumerator resizeContainer()
    {
        
        yield return new WaitForEndOfFrame();

        Vector2 size = GetComponent<RectTransform>().sizeDelta;

        // Sizes against the history container while the manager shows the history chart, and
        // against the stat container otherwise.
        if (_manager.isShowingHistoryChart)
        {
            RectTransform rectTransform = diaryHistoryLogContainer.GetComponent<RectTransform>();
            Rect rect = rectTransform.rect;

            size.y = rect.height;
        }
        else
        {
            RectTransform rectTransform = diaryStatLogContainer.GetComponent<RectTransform>();
            Rect rect = rectTransform.rect;

            size.y = rect.height;
        }

        // 1920 is the minimum panel height.
        if (size.y < 1920)
        {
            size.y = 1920;
        }

        GetComponent<RectTransform>().sizeDelta = size;
    }

    /// <summary>
    /// Unsubscribes so the manager no longer calls into a destroyed panel.
    /// </summary>
    private void OnDestroy()
    {
        _manager.userHealthDataDidLoad -= DisplayDiaryLogData;
        _manager.FoodLogDidLoad -= foodLogDidLoaded;
    }

    /// <summary>
    /// Places the panel one parent width to the left (for example x = -1080 for a 1080-wide
    /// parent), then tweens x to 0 over changePanelDuration. It refreshes only after the slide
    /// completes. fromPanel does not affect direction.
    /// </summary>
    public override Sequence showPanel(BaseHomeDetailPanelController fromPanel)
    {
        //set position to left side outside the screen
        RectTransform thisRect = GetComponent<RectTransform>();
        Vector2 position = thisRect.anchoredPosition;
        Rect parentRect = transform.parent.GetComponent<RectTransform>().rect;
        position.x = -parentRect.width;
        thisRect.anchoredPosition = position;

        Sequence mySequence = DOTween.Sequence();
        mySequence.Append(GetComponent<RectTransform>().DOAnchorPosX(0, changePanelDuration));
        mySequence.SetEase(Ease.OutQuint);
        mySequence.OnComplete(()=>{
            refreshUIByShowingDate();
        });
        return mySequence;
    }

    /// <summary>
    /// Always slides out to the left by one parent width, whatever toPanel and isForward are.
    /// </summary>
    public override Sequence leavePanel(BaseHomeDetailPanelController toPanel, bool isForward)
    {
        Sequence mySequence = DOTween.Sequence();
        RectTransform thisRect = GetComponent<RectTransform>();
        Vector2 position = thisRect.anchoredPosition;
        position.x = -transform.parent.GetComponent<RectTransform>().rect.width;
        mySequence.Append(GetComponent<RectTransform>().DOAnchorPosX(position.x, changePanelDuration));
        mySequence.SetEase(Ease.OutQuint);
        return mySequence;
    }

    #region Stat Panel Listing Controller
    /// <summary>
    /// Moves one day earlier. It is blocked at the oldest offset only when isInfinitePast is false,
    /// matching the arrow tint set in refreshUIByShowingDate.
    /// </summary>
    public void didClickLeftButton()
    {
        if (showingDateIndex == -maxDateCount + 1 && !isInfinitePast)
            return;
        
        showingDateIndex--;
        refreshUIByShowingDate();
    }

    /// <summary>
    /// Moves one day later and stops at today, so future dates are never shown.
    /// </summary>
    public void didClickRightButton()
    {
        if (showingDateIndex == 0)
            return;

        showingDateIndex++;
        refreshUIByShowingDate();
    }

    void resetUI()
    {
        showingDateIndex = 0;
        refreshUIByShowingDate();
    }

    /// <summary>
    /// The log prints the title as it was before this refresh updates it.
    /// </summary>
    void refreshUIByShowingDate()
    {
        Debug.Log("diary panel controller refresh ui by showing date: " + showingDateTitleText.text);
        // The arrow tints mirror the guards in the two click handlers, so a dimmed arrow is one
        // that does nothing.
        rightbtnImg.color = showingDateIndex == 0 ? inactiveArrowBtnColor : activeArrowBtnColor;
        leftbtnImg.color = showingDateIndex == -maxDateCount + 1 && !isInfinitePast ? inactiveArrowBtnColor : activeArrowBtnColor;
        
        if (showingDateIndex == 0)
        {
            showingDateTitleText.text = Singleton<LocalizationManager>.I.getVal("today");
        }
        else
        {
            // Past days show the date in "d MMM yyyy" form in the localization manager's current
            // culture.
            showingDateTitleText.text = System.DateTime.Today.AddDays(showingDateIndex).ToString("d MMM yyyy", Singleton<LocalizationManager>.I.currentCulture);
        }

        if (_userHealthData != null && _foodLogs!=null)
        {
            updateStatListView(System.DateTime.Today.AddDays(showingDateIndex));
            // The history always covers maxDateCount days; it does not follow the shown date.
            updateHistoryListView(maxDateCount);
        }
    }

    /// <summary>
    /// The health-data handler always returns the view to today.
    /// </summary>
    void DisplayDiaryLogData(UserHealthData healthData)
    {
        _userHealthData = healthData;
        resetUI();
    }

    /// <summary>
    /// The food-log handler keeps the current day. The list itself is only null-checked here;
    /// calorie values come from the manager's Food data source.
    /// </summary>
    void foodLogDidLoaded(List<FoodLog> logs)
    {
        _foodLogs = logs;
        refreshUIByShowingDate();
    }

    /// <summary>
    /// Indexes 0 to 3 open Food, Step, Weight and lessons; any other index does nothing.
    /// </summary>
    public void didClickMainContentButton(int index)
    {
        switch(index)
        {
            case 0:
			_manager.homePanelController.didSelectFuncButton (DietTypeHomeMainPageType.Food);
                break;

            case 1:
			_manager.homePanelController.didSelectFuncButton (DietTypeHomeMainPageType.Step);
                break;

            case 2:
			_manager.homePanelController.didSelectFuncButton (DietTypeHomeMainPageType.Weight);
                break;

            case 3:
                // Lessons are refused for users under 18, then refused when lesson data is
                // unavailable; otherwise the lesson scene loads additively so this scene stays
                // loaded.
                if (User.I.age < 18)
                {
                    NativePlugin.I.showAlertDialog(string.Empty, Singleton<LocalizationManager>.I.getVal("underEighteenError"), null, Singleton<LocalizationManager>.I.getVal("confirm"), null);
                    return;
                }

                if (!Singleton<SavesController>.I.lessonAvailable)
                {
                    NativePlugin.I.showAlertDialog(string.Empty, Singleton<LocalizationManager>.I.getVal("LESSON_NOT_AVAILABLE"), 
                        Singleton<LocalizationManager>.I.getVal("cancel"), Singleton<LocalizationManager>.I.getVal("retry"), (buttonPressed, dummy)=>
                    {
                        // The dialog reports the pressed button by its label, so it is compared
                        // with the localized "retry" text.
                        if (buttonPressed.Equals(Singleton<LocalizationManager>.I.getVal("retry")))
                        {
                            Singleton<SavesController>.I.GetUserLessonData();
                        }                                        
                    });
                    return;
                }
                else
                {
                    SceneManager.LoadSceneAsync("fit16ChooseLessonScene", LoadSceneMode.Additive);
                }
                break;
        }
    }

    #region HealthDataHelperFunction
    /// <summary>
    /// Linear search of parallel arrays, where dateList holds Unix timestamps converted by Helper.
    /// The converted Date must equal date exactly, so date needs a zero time part, as the
    /// Today-based callers give. It returns the first match, or 0 when none matches. It does not
    /// apply the ToLocalTime step used in the weight loop.
    /// </summary>
    float getHealthValByDate(System.DateTime date, float[] dateList, float[] dataList)
    {
        for (int i=0; i<dateList.Length; i++)
        {
            System.DateTime dateTime = Helper.UnixTimeStampToDateTime(dateList[i]);
            if (dateTime.Date.CompareTo(date) == 0)
            {
                return dataList[i];
            }
        }

        return 0;
    }

    /// <summary>
    /// Integer twin of the float lookup, used for step counts.
    /// </summary>
    int getHealthValByDate(System.DateTime date, float[] dateList, int[] dataList)
    {
        for (int i = 0; i < dateList.Length; i++)
        {
            System.DateTime dateTime = Helper.UnixTimeStampToDateTime(dateList[i]);
            if (dateTime.Date.CompareTo(date) == 0)
            {
                return dataList[i];
            }
        }

        return 0;
    }

    /// <summary>
    /// Reads the manager's Food date and value lists as parallel arrays and returns the first value
    /// on the same day as date, or 0 if that day has no entry.
    /// </summary>
    float getFoodLogValByDate(System.DateTime date)
    {
        System.DateTime[] dates = _manager.getDateSourceList(HomeMainPage.Food);
        float[] datas = _manager.getDataSourceList(HomeMainPage.Food);

        for (int i = 0; i < dates.Length; i++)
        {
            if(Helper.isSameDay(dates[i], date))
            {
                return datas[i];
            }
        }

        return 0;
    }
    #endregion

    /// <summary>
    /// Fills every stat box for date. Weight falls back to the user's current weight, steps to 0
    /// and calories to 0 when the day has no entry.
    /// </summary>
    public void updateStatListView(System.DateTime date)
    {
        if (_userHealthData == null)
            return;

        float totalCal = getFoodLogValByDate(date);

        //<Weight Logic>
        float weight = Mathf.Abs(User.I.weight);

        // Distance to goal regardless of direction: a goal of 60 and a weight of 65.5 give 5.5.
        // Without goal data it is 0.
        float weightToGoal = User.I.goalData != null ? Mathf.Abs(User.I.goalData.goalWeight - weight) : 0;

        Debug.Log("User.I.goalData.goalWeight: " + (User.I.goalData != null ? User.I.goalData.goalWeight : 0) + ", weightThisDay: " + weight);

        //</Weight Logic>

        int steps = getHealthValByDate(date, _userHealthData.stepHistoryDates, _userHealthData.stepHistorValues);


        //<Weight Text Area>
        var weightToGoFormat = Singleton<LocalizationManager>.I.getVal("X_KG_TO_GO");
        if (User.I.SelectedWeightUnit == WeightUnitType.lbs)
        {
            weightToGoFormat = Singleton<LocalizationManager>.I.getVal("X_LBS_TO_GO");
        }
        //</Weight Text Area>

        if (User.I.goalData != null)
        {
            // For example, 1200 kcal against an 1800 goal with font size 46 gives
            // "<size=46>1200</size> / 1800". Both food boxes get the same text, and the check
            // further down picks which one is visible.
            diaryFoodCaloriesCntText.text = "<size=" + diaryBoxLargeTextFontSize + ">" + getFoodLogValByDate(date) + "</size> / " + User.I.goalData.goalCaloriesPerDay;
            
            diaryFoodCaloriesFinishGoalCntText.text = "<size=" + diaryBoxLargeTextFontSize + ">" + getFoodLogValByDate(date) + "</size> / " + User.I.goalData.goalCaloriesPerDay;

            diaryStepsCntText.text = ("<size=" + diaryBoxLargeTextFontSize + ">" + steps + "</size> / " + User.I.goalData.goalSteps);

            // The goal counts as met only when steps are strictly above it. Equal steps show 0 to
            // go, and a goal of 8000 with 6500 steps shows 1500 to go.
            if (steps > User.I.goalData.goalSteps)
            {
                diaryStepsBottomText.text = Singleton<LocalizationManager>.I.getVal("welldone");
                diaryStepsBottomText.color = stepFinishGoalColor;
            }
            else
            {
                int toGoSteps = User.I.goalData.goalSteps - steps;
                diaryStepsBottomText.text = string.Format(Singleton<LocalizationManager>.I.getVal("stepsToGo"), toGoSteps);
                diaryStepsBottomText.color = stepNormalGoalColor;
            }
        }
        else
        {
            // Without goal data, the calorie and step texts keep whatever they showed before.
            Debug.LogError("Goal Data is null");
        }
            
        float[] weightDates = _userHealthData.weightHistoryDates;
        int index = 0;

        // The loop does not break, so when several entries fall on the day, the last one in the
        // array wins. Timestamps are converted to local time before comparing days.
        foreach (float d in weightDates)
        {
            var dateTime = Helper.UnixTimeStampToDateTime(d);

            if (Helper.isSameDay(dateTime.ToLocalTime(), date))
            {
                weight = _userHealthData.weightHistoryValues[index];
                weightToGoal = User.I.goalData != null ? Mathf.Abs(User.I.goalData.goalWeight - weight) : 0;
            }

            index++;
        }


        // "0.#" shows at most one decimal, so 65.0 shows as "65".
        diaryWeightCntText.text = weight.ToString("0.#") + " " + Helper.getSelectedWeightUnitLocalizedText();
        diaryWeightBottomText.text = string.Format(weightToGoFormat, weightToGoal.ToString("0.#"));

        //<Lesson Text Area>
        {
            // Counts lessons whose local completion time is before midnight after date, meaning
            // completed on or before the shown day. Lessons with no completion time are skipped.
            int lessonProgress = 0;
            if (Singleton<SavesController>.I.lessonsData != null)
            {
                foreach (LessonData data in Singleton<SavesController>.I.lessonsData.lessons)
                {
                    Debug.Log("lesson " + data.lesson_id + ", completed: " + data.completed + ", complete date: " + data.completeDateTime());
                    if (data.completeDateTime() != null)
                    {
                        if (data.completeDateTime().Value.ToLocalTime() < date.AddDays(1))
                        {
                            lessonProgress++;
                        }                        
                    }
                }
            }
			diaryLessonsCntText.text = string.Format(Singleton<LocalizationManager>.I.getVal("homeDiaryLessonProgress"), lessonProgress,  Singleton<SavesController>.I.totalLessonCount);
        }
        //</Lesson Text Area>

		updateStatPanelStepBoxContent (Helper.isToday(date));
		// The finish-goal food box appears only when calories are strictly above the daily goal
		// and goal data exists.
		updateStatPanelFoodBoxContent ((User.I.goalData != null && totalCal > User.I.goalData.goalCaloriesPerDay));


        // Coroutines cannot start on an inactive GameObject, so the resize is skipped while the
        // panel is hidden.
        if (gameObject.activeSelf)
            StartCoroutine(resizeContainer());

    }
    #endregion
    #region History Panel Listing Controller
    /// <summary>
    /// Rebuilds the history rows from the manager's Diary data sources. The callback adds the
    /// empty-state view when no rows exist, then resizes the panel if it is active.
    /// </summary>
    public void updateHistoryListView(int dayCount)
    {
        updateRecordListView(
            dayCount, "pointsFormat", 
            ref createdHistoryDataListingObjects, ref diaryHistoryLogContainer,
            diaryLogTitlePrefab, diaryLogContentPrefab,
            _manager.getDataSourceList(HomeMainPage.Diary), _manager.getDateSourceList(HomeMainPage.Diary),
            ()=> {
                if (createdHistoryDataListingObjects.Count == 0)
                    updateEmptyView(ref createdHistoryDataListingObjects, ref diaryHistoryLogContainer, "homeDiaryEmptyStateTitle", "homeDiaryEmptyStateDescription", _manager.emptyStateContentPrefab);

                if (gameObject.activeSelf)
                    StartCoroutine(resizeContainer());
            }, false, false, string.Empty, "THIS_WEEK", "lastWeek"
        );
    }
    #endregion

    /// <summary>
    /// Exactly one of the two step boxes is active: for today the choice depends on whether a step
    /// tracker is selected.
    /// </summary>
    void updateStatPanelStepBoxContent(bool isToday) 
    {
		if (isToday) 
		{
			stepDiaryBox.SetActive (!User.I.SelectedStepTracker.Equals(StepTracker.None));
			stepDisconnectDiaryBox.SetActive(User.I.SelectedStepTracker.Equals(StepTracker.None));
		}
		else 
		{
			stepDiaryBox.SetActive (true);
			stepDisconnectDiaryBox.SetActive(false);
		}
    }

    /// <summary>
    /// Exactly one of the two food boxes is active.
    /// </summary>
    void updateStatPanelFoodBoxContent(bool isKcalOver)
    {
        foodDiaryBox.SetActive(!isKcalOver);
        foodFinishGoalDiaryBox.SetActive(isKcalOver);
    }
    
}
