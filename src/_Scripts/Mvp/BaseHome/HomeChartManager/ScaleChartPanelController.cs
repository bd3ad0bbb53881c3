/*
 * Drives the home weight chart panel: it slides the panel in and out with DOTween and fills a
 * progress ring and labels from the start, goal and latest weight. init subscribes
 * DisplayScaleData to the manager's health-data event, so each load stores the data and recomputes
 * the ring. showPanel rewrites the start and goal labels before every slide-in, and OnDestroy
 * removes the handler that init added.
 */
using DG.Tweening;
using AlreDex.Utils;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class ScaleChartPanelController : BaseHomeChartPanelController
{
    UserHealthData _userHealthData;

    BaseHomeSceneManager _manager;

    #region Stat Panel
    [Header("Stat Panel")]
    public Image weightProgressOval;
    public Text currentWeightText;                 //目前重量
    public Text measureUnitText;                   //目前重量单位
    public Text leftWeightText;                    //左侧起始重量
    public Text rightWeightText;                   //右侧终点重量
    #endregion
    #region History Panel
    [Header("History Panel")]
    [Space(10)]
    public WMG_Axis_Graph graph;
    public UserHealthData userHealthData;
    public WMG_Series series;
    #endregion

    public override void init(BaseHomeSceneManager manager)
    {
        base.init(manager);
        _manager = manager;
        _manager.userHealthDataDidLoad += DisplayScaleData;
    }

    private void OnDestroy()
    {
        _manager.userHealthDataDidLoad -= DisplayScaleData;
    }

    #region AnimateTransition

    public override Sequence showPanel(BaseHomeChartPanelController fromPanel)
    {
        resetPanel();
        RectTransform rectTransform = GetComponent<RectTransform>();
        Vector2 position = rectTransform.anchoredPosition;
        Rect parentRect = transform.parent.GetComponent<RectTransform>().rect;
        // Starts the panel one parent-width to the right, off-screen, then tweens anchored x back
        // to 0; the ease is set on the whole sequence.
        position.x = parentRect.width;
        rectTransform.anchoredPosition = position;

        Sequence sequence = DOTween.Sequence();
        sequence.Append(GetComponent<RectTransform>().DOAnchorPosX(0, changePanelDuration))
            .SetEase(Ease.InOutCubic);

        return sequence;
    }

    public override Sequence leavePanel(BaseHomeChartPanelController toPanel, bool isForward)
    {
        Sequence sequence = DOTween.Sequence();

        RectTransform rectTransform = GetComponent<RectTransform>();
        Vector2 position = rectTransform.anchoredPosition;
        // Exits to the same right-hand position for either value of isForward.
        position.x = transform.parent.GetComponent<RectTransform>().rect.width;
        sequence.Insert(0, GetComponent<RectTransform>().DOAnchorPosX(position.x, changePanelDuration))
            .SetEase(Ease.InOutCubic);

        return sequence;
    }

    #endregion

    void resetPanel()
    {
        // For a gain goal the start weight is on the left and the ring fills clockwise; otherwise
        // the labels swap and the ring fills counter-clockwise. These labels show the stored
        // goalData values without unit conversion.
        if (User.I.isGainWeightGoal)
        {
            leftWeightText.text = User.I.goalData.weight.ToString("#.#");
            rightWeightText.text = User.I.goalData.goalWeight.ToString("#.#");
            weightProgressOval.fillClockwise = true;
        }
        else
        {
            rightWeightText.text = User.I.goalData.weight.ToString("#.#");
            leftWeightText.text = User.I.goalData.goalWeight.ToString("#.#");
            weightProgressOval.fillClockwise = false;
        }
    }


    #region Load Data From _manager
    void DisplayScaleData(UserHealthData healthData)
    {
        _userHealthData = healthData;
        updateStatView();
    }
    #endregion

    #region Stat Panel Update Data
    void updateStatView()
    {
        // A weightToday of exactly 0 counts as no reading and falls back to User.I.weight.
        float weight = _userHealthData.weightToday != 0f ? _userHealthData.weightToday : User.I.weight;

        float tmpWeight = AlreDex.Helper.convertToSelectedWeightUnit(User.I.goalData.weight, User.I.goalData.weightUnit);
        // Today's weight is converted as kilograms, while the start and goal weights are converted
        // from their own stored units.
        float tmpTodayWeight = AlreDex.Helper.convertToSelectedWeightUnit(weight, WeightUnitType.kg);
        float tmpGoalWeight = AlreDex.Helper.convertToSelectedWeightUnit(User.I.goalData.goalWeight, User.I.goalData.goalWeightUnit);

        Debug.Log(string.Format("tmpGoalWeight: {0}, tmpTodayWeight: {1}, tmpWeight: {2}", tmpGoalWeight, tmpTodayWeight, tmpWeight));

        currentWeightText.text = tmpTodayWeight.ToString("0.#");

        if (tmpWeight != tmpGoalWeight)
        {
            if (User.I.isGainWeightGoal)
            {
                // Fill is the progress from start toward goal: gain 60→70 with today 65 gives
                // (65-60)/10 = 0.5, and loss 80→70 with today 75 gives (80-75)/10 = 0.5. Moving
                // the wrong way gives a negative value, which Image.fillAmount clamps to 0.
                weightProgressOval.fillAmount = (tmpTodayWeight - tmpWeight) / Mathf.Abs(tmpWeight - tmpGoalWeight);
            }
            else
            {
                weightProgressOval.fillAmount = (tmpWeight - tmpTodayWeight) / Mathf.Abs(tmpWeight - tmpGoalWeight);
            }
        }
        else
        {
            // Equal start and goal would divide by zero, so the ring is shown full.
            weightProgressOval.fillAmount = 1;
        }
    }
    #endregion
}
