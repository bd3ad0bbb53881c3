/*
 * Shows the daily points goal split into meal points and step points, and forwards slider changes
 * to an EditGoalSetGoalPanel, the type that init casts its interactor to.
 */
using UnityEngine;
using UnityEngine.UI;

public class EditGoalPointGoalView : BaseView
{
    EditGoalSetGoalPanel _eventHandler;
    public Text pointsGoalCount;
    public Text hitPointsText;
    public Text mealCountText; //snapMealsCount
    public Text mealPointCountText;
    public Text stepCountText;
    public Text stepPointCountText;
    public Slider pointGoalSlider;

    public override void init(BasePanelController interactor)
    {
        _eventHandler = (EditGoalSetGoalPanel)interactor;
    }

    // Start is called before the first frame update
    protected override void Start()
    {
        base.Start();
    }

    public void initUpdateUI(float pointGoal,  int defaultMealCount, float minPointGoal, float maxPointGoal){
        updateUI(pointGoal, defaultMealCount);
        pointGoalSlider.minValue = minPointGoal;
        pointGoalSlider.maxValue = maxPointGoal;
        // The slider works in hundreds of points, so a goal of 800 sets it to 8.
        pointGoalSlider.value = pointGoal / 100.0f;
        mealCountText.text = string.Format(LocalizationManager.I.getVal("snapMealsCount"), defaultMealCount.ToString());
        mealPointCountText.text = string.Format(LocalizationManager.I.getVal("pointsFormat"), (defaultMealCount * 100).ToString());
    }

    public void updateUI(float pointGoal, int defaultMealCount){
        pointsGoalCount.text = pointGoal.ToString();
        hitPointsText.text = string.Format(LocalizationManager.I.getVal("hitYourPoints"), pointGoal.ToString());
        // Each meal counts 100 points and the rest comes from steps at 10 steps per point. A goal
        // of 800 with 3 meals gives 300 meal points, 500 step points and 5000 steps.
        stepCountText.text = string.Format(LocalizationManager.I.getVal("stepsFormat"), ((pointGoal - defaultMealCount * 100) * 10).ToString());
        stepPointCountText.text = string.Format(LocalizationManager.I.getVal("pointsFormat"), (pointGoal - defaultMealCount * 100).ToString());
    }

    public void pointsGoalSliderOnValueChanged(float value){
        _eventHandler.pointsGoalSliderDidChanged(value);
    }
}
