/*
 * Displays current and target weight on a slider, with a tag at the current weight and a line at a
 * suggested weight, plus the calorie target and time to target. Values arrive already in the
 * selected weight unit. The tag and line positions come from the slider's width and range, and
 * slider changes are passed to the EditGoalSetGoalPanel that init casts its interactor to.
 */
using UnityEngine;
using UnityEngine.UI;

public class EditGoalTargetWeightView : BaseView
{

    EditGoalSetGoalPanel _eventHandler;
    public Text targetWeightCount;
    public Text currentWeightCount;
    public Slider targetWeightSlider;
    public Image currentTagImg;
    public RawImage suggestedLineImg;
    public Text targetCalCountText;
    public Text timeTargetCountText;
    public Button CurrentWeightInputButton;

    public override void init(BasePanelController interactor)
    {
        _eventHandler = (EditGoalSetGoalPanel)interactor;
    }

    // Start is called before the first frame update
    protected override void Start()
    {
        base.Start();
    }

	public void initUpdateUI(float currentWeight, float targetWeight, float targetCalories, int timeToTarget, float minTargetWeight, float maxTargetWeight)
    {
        // The range is set before updateUI so the slider value is clamped against the new bounds
        // and the markers are placed using them.
        targetWeightSlider.minValue = minTargetWeight;
        targetWeightSlider.maxValue = maxTargetWeight;
        updateUI(currentWeight, targetWeight, targetCalories, timeToTarget);
	}

	void updateUI(float currentWeight, float targetWeight, float targetCalories, int timeToTarget)
	{
		targetWeightSlider.value = targetWeight;
		// The unit text follows the number with no space between them.
		targetWeightCount.text = targetWeight.ToString("N1") + AlreDex.Helper.getSelectedWeightUnitLocalizedText();
		currentWeightCount.text = currentWeight.ToString("N1") + AlreDex.Helper.getSelectedWeightUnitLocalizedText();
		updateCurrentWeightTag(currentWeight);
        updateSuggestedLine(currentWeight);
        updateTargetCalAndTimeTarget(targetCalories, timeToTarget);
    }

    /// <summary>
    /// Leaves the slider value, the current weight tag and the suggested line untouched.
    /// </summary>
    public void updateUIDidUpdateTargetWeight(float targetWeight, float targetCalories, int timeToTarget){
        targetWeightCount.text = targetWeight.ToString("N1") + AlreDex.Helper.getSelectedWeightUnitLocalizedText();
        updateTargetCalAndTimeTarget(targetCalories, timeToTarget);
    }

    public void updateUIDidUpdateCurrentWeight(float currentWeight, float targetCalories, int timeToTarget){
        currentWeightCount.text = currentWeight.ToString("N1") + AlreDex.Helper.getSelectedWeightUnitLocalizedText();
        updateCurrentWeightTag(currentWeight);
        updateSuggestedLine(currentWeight);
        updateTargetCalAndTimeTarget(targetCalories, timeToTarget);
    }

    void updateTargetCalAndTimeTarget(float targetCalories, int timeToTarget)
    {
        targetCalCountText.text = string.Format(LocalizationManager.I.getVal("kcalFormat"), targetCalories.ToString("N0"));
        Debug.Log("timeToTarget: " + timeToTarget);
        // Zero or negative time shows "- " in place of a number.
        if (timeToTarget <= 0)
        {
            timeTargetCountText.text = string.Format(LocalizationManager.I.getVal("timeToTargetFormat"), "- ");
        }
        else
        {
            timeTargetCountText.text = string.Format(LocalizationManager.I.getVal("timeToTargetFormat"), timeToTarget.ToString());
        }

    }

    void updateCurrentWeightTag(float currentWeight){
        float sliderWidth = targetWeightSlider.GetComponent<RectTransform>().rect.width;
        Debug.Log("currentWeight: " + currentWeight);
        // The kilogram value here is only logged.
        float currentWeightKG = AlreDex.Helper.convertToSpecificWeightUnit(currentWeight, User.I.SelectedWeightUnit, WeightUnitType.kg);
        Debug.Log("currentWeightKG: " + currentWeightKG);
        Debug.Log("cal pos: " + (sliderWidth * ((currentWeight - targetWeightSlider.minValue) / (targetWeightSlider.maxValue - targetWeightSlider.minValue))));
        // The tag's x is the current weight's fraction of the slider range times the slider width:
        // a width of 600, a range of 40 to 120 and a weight of 80 give 600 × 0.5 = 300.
        setObjectX(currentTagImg.gameObject, sliderWidth * ((currentWeight - targetWeightSlider.minValue) / (targetWeightSlider.maxValue - targetWeightSlider.minValue)));
    }

    void updateSuggestedLine(float currentWeight){
        float sliderWidth = targetWeightSlider.GetComponent<RectTransform>().rect.width;
        float currentWeightKG = AlreDex.Helper.convertToSpecificWeightUnit(currentWeight, User.I.SelectedWeightUnit, WeightUnitType.kg);
        // Weight status is looked up in kilograms with height divided by 100. The returned target
        // weight is converted back to the selected unit so it can be placed with the same
        // fraction-of-range formula as the tag.
        WeightStatusType mWSType = HealthManager.I.getWeightStatus(currentWeightKG, User.I.height / 100.0f, User.I.ethnicity);
        float targetWeight = AlreDex.Helper.convertToSelectedWeightUnit(HealthManager.I.getTargetWeight(mWSType, currentWeightKG), WeightUnitType.kg);
        setObjectX(suggestedLineImg.gameObject, sliderWidth * ((targetWeight - targetWeightSlider.minValue) / (targetWeightSlider.maxValue - targetWeightSlider.minValue)));
    }

    public void targetWeightSliderOnValueChanged(float value){
        _eventHandler.targetWeightSliderDidChanged(value);
    }
}
