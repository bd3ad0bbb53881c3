/*
 * Drives the lose-weight goal editor. It reads the stored goal to prefill the goal-weight field,
 * the week slider and the target label. Whenever the weight text or the slider changes, it
 * recomputes a weekly loss and a daily calorie figure and keeps them in reachGoalWeight and
 * reachGoalCalories. The save handler validates the input fields, copies those two values into a
 * new UserGoalData and passes it to the manager. During a save, a short scale tween swaps the save
 * button for a loading indicator, and swaps it back whether validation fails or passes.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class OldEditGoalLoseWeightPanel : MonoBehaviour
{
    public OldEditGoalSceneManager manager;
    public ScrollRect scrollRect;
    public Text targetText;
    public Text speedReachWeekText;
    public Text perWeekText;
    public Text dailyCalorieConsumptionText;
    public CanvasGroup loseWeightCalorieConsumption;
    public Text errorMsgText;
    public CustomButton saveButton;
    public GameObject loadingIndicator;
    public InputField goalWeightInputField;
    public Text goalWeightUnitText;
    public Slider reachWeekSlider;
	public List<GoalInputField> goalInputFields;

    float goalWeight;
    int reachWeek;
    /// <summary>
    /// Field initializers run when the component is created, so these start from whatever goal data
    /// User.I holds at that moment and are replaced by the next recalculation.
    /// </summary>
    float reachGoalCalories = User.I.goalData != null ? User.I.goalData.goalCaloriesPerDay : 0.0f;
    float reachGoalWeight = User.I.goalData != null ? User.I.goalData.goalWeightPerWeek : 0.0f;
    string weightStr;
    /// <summary>
    /// Static, so the localized "kcal" text is looked up once for the type and does not follow a
    /// later language change.
    /// </summary>
    static string kcalStr = LocalizationManager.I.getVal("kcal");

    // Use this for initialization
    void Start()
    {
        if(User.I.goalData != null){
			// A stored reachWeek of 0 falls back to 16 weeks; with no goal data reachWeek stays 0,
			// but the calculation below is skipped in that case.
			reachWeek = User.I.goalData.reachWeek != 0 ? User.I.goalData.reachWeek : 16;
		}                                                                                      
        errorMsgText.gameObject.SetActive(false);
        // Must be set before fillFieldByUserGoalData, which writes this unit text into the labels.
        this.weightStr = AlreDex.Helper.getSelectedWeightUnitLocalizedText();
        fillFieldByUserGoalData();
    }

    void hideLoadingIndicator(){
        // Completes every running tween first, so the show animation from the save handler snaps
        // to its end before this reverse animation starts.
        DOTween.KillAll(true);
        float animTime = 0.15f;
        var seq = DOTween.Sequence();
        seq.Insert(0f, saveButton.GetComponent<RectTransform>().DOScale(Vector3.one, animTime));
        seq.Insert(0f, loadingIndicator.GetComponent<RectTransform>().DOScale(Vector3.zero, animTime));
        seq.OnComplete(() => {
            loadingIndicator.gameObject.SetActive(false);
        });
        seq.Play();
    }

    public void GoalWeightDidEdit(string fieldText)
    {
        // On unparsable text goalWeight becomes 0 and the figures on screen are left as they are;
        // the next recalculation then shows the dashed placeholder.
        if (!float.TryParse(fieldText, out goalWeight))
        {
            goalWeight = 0.0f;
        }
        else
        {
            updateLoseWeightCalorieConsumption();
        }
    }

    public void speedSliderDidChanged(float value)
    {
        // The slider runs opposite to the week count: a slider value of 4 gives 20 - 4 = 16 weeks,
        // and fillFieldByUserGoalData applies the inverse, 20 - reachWeek.
        reachWeek = 20 - (int)value;
        speedReachWeekText.text = string.Format(LocalizationManager.I.getVal("ReachGoalWeek"), reachWeek);
        updateLoseWeightCalorieConsumption();
    }

    void updateLoseWeightCalorieConsumption(){
        // Needs a nonzero current weight and goal weight; otherwise the summary is dimmed and
        // shows dashes.
        if (User.I.goalData != null && User.I.goalData.weight != 0f && goalWeight != 0f){

            float tmpGoalWeight = goalWeight;
            float tmpWeight = User.I.goalData.weight;

            // Both weights are brought to kilograms, since the goal is typed in the selected unit
            // while the current weight keeps its own stored unit.
            if (User.I.SelectedWeightUnit.Equals(WeightUnitType.lbs))
            {
                tmpGoalWeight = AlreDex.Helper.poundToKg(goalWeight);
            }

            if (User.I.goalData.weightUnit.Equals(WeightUnitType.lbs))
            {
                tmpWeight = AlreDex.Helper.poundToKg(User.I.goalData.weight);
            }

            // For example 80 kg now, a 72 kg goal and 16 weeks give (80 - 72) / 16 = 0.5 kg per
            // week.
            float weightPerWeek = ((tmpWeight - tmpGoalWeight)) / reachWeek;
            float convertedWeightPerWeek = weightPerWeek;
            // Only a positive loss is displayed, converted back to the selected unit; a goal at or
            // above the current weight shows 0 and stores 0.
            if(weightPerWeek > 0) {


                if (User.I.SelectedWeightUnit.Equals(WeightUnitType.lbs))
                {
                    convertedWeightPerWeek = AlreDex.Helper.kgToPound(weightPerWeek);
                }
                
                perWeekText.text = convertedWeightPerWeek.ToString("N1") + " " + weightStr;
            }
            else {
                perWeekText.text = "0 " + weightStr;
                convertedWeightPerWeek = 0;
            }

            // Daily calories are 30 per kilogram of current weight minus 1000 per kilogram lost
            // each week: 80 × 30 − 0.5 × 1000 = 1900. The unclamped weightPerWeek is used here, so
            // a goal above the current weight raises the figure instead of lowering it.
            float calorieConsumption = (tmpWeight * 30) - ((weightPerWeek * 1000));
			// Any result below 1200 is raised to 1200.
			if(calorieConsumption < 1200){
				calorieConsumption = 1200.0f;
			}

			dailyCalorieConsumptionText.text = calorieConsumption.ToString("N0") + " " + kcalStr;
			loseWeightCalorieConsumption.alpha = 1.0f;
			// These stored values, not the text on screen, are what the save handler writes into
			// the new goal.
			reachGoalCalories = calorieConsumption;
            reachGoalWeight = convertedWeightPerWeek;
        }else{
            disableLoseWeightCalorieConsumption();
        }
    }

    void disableLoseWeightCalorieConsumption(){
		loseWeightCalorieConsumption.alpha = 0.5f;
		perWeekText.text = "- " + weightStr;
        dailyCalorieConsumptionText.text = "- " + kcalStr;
    }

    public void didClickSaveButton(){
        var seq = DOTween.Sequence();
        float animTime = 0.15f;
        // Starts the indicator at zero scale so it grows in while the save button shrinks over the
        // same 0.15 seconds.
        loadingIndicator.GetComponent<RectTransform>().localScale = Vector3.zero;
        loadingIndicator.gameObject.SetActive(true);

        seq.Insert(0f, saveButton.GetComponent<RectTransform>().DOScale(Vector3.zero, animTime));
        seq.Insert(0f, loadingIndicator.GetComponent<RectTransform>().DOScale(Vector3.one, animTime));
        seq.Play();

		// set goalWeight
		float tmpGoalWeight = 0.0f;

		bool isAnyInputInvalid = false;
		// Each field either fails its own check or is matched by name; only a field whose
		// lower-cased name contains "goalweight" is accepted, and any other valid field also marks
		// the form invalid.
		foreach (var field in goalInputFields)
        {
			if (field.isInputInvalid())
            {
				isAnyInputInvalid = true;
				field.showErrWithEmptyInput();
            }
			else
            {
				string fieldTag = field.name.ToLower();
				if (fieldTag.Contains("goalWeight".ToLower()))
				{
					tmpGoalWeight = field.value;
                    float currentConvertedWeight = AlreDex.Helper.convertToSelectedWeightUnit(User.I.goalData.weight, User.I.goalData.weightUnit);
                    // Compares both weights in the selected unit, rounded to one decimal, so a
                    // goal equal to the current weight at that precision is rejected with an
                    // alert.
                    if (currentConvertedWeight.ToString("0.0").Equals(tmpGoalWeight.ToString("0.0")))
                    {
                        isAnyInputInvalid = true;
                        TaldeDor.NativePlugin.I.showAlertDialog(string.Empty, LocalizationManager.I.getVal("sameWeightAlert"), null, LocalizationManager.I.getVal("confirm"), null);
                    }
				}
				else
                {
					isAnyInputInvalid = true;
                }
            }
        }

        if (isAnyInputInvalid)
        {
			hideLoadingIndicator();
			errorMsgText.gameObject.SetActive(true);
            return;
        }
        errorMsgText.gameObject.SetActive(false);
        // Copies the profile values from the existing goal data and takes the goal weight, weekly
        // rate, calories and week count from this panel; calories are truncated to a whole number.
        UserGoalData goalData = new UserGoalData();
        goalData.isLoseWeight = true;
        goalData.age = User.I.goalData.age;
        goalData.height = User.I.goalData.height;
        goalData.weight = User.I.goalData.weight;
		goalData.goalWeight = tmpGoalWeight;
        goalData.goalWeightPerWeek = reachGoalWeight;
        goalData.goalCaloriesPerDay = (int)reachGoalCalories;
        goalData.heightUnit = User.I.goalData.heightUnit;
        goalData.weightUnit = User.I.goalData.weightUnit;
        goalData.goalWeightUnit = User.I.SelectedWeightUnit;
        goalData.goalSteps = User.I.goalData.goalSteps;
        goalData.reachWeek = reachWeek;
        hideLoadingIndicator();
        manager.updateUserGoalData(goalData);
    }

    void fillFieldByUserGoalData()
    {
        goalWeightUnitText.text = this.weightStr;
        if (User.I.goalData == null) return;
        // The goal weight is converted into the unit of the stored current weight so the two can
        // be compared to choose the lose or gain heading.
        float convertedGoalWeight = AlreDex.Helper.convertToSpecificWeightUnit(User.I.goalData.goalWeight, User.I.goalData.goalWeightUnit, User.I.goalData.weightUnit);
        Debug.Log("tmpGoalWeight 1: " + convertedGoalWeight);
        if (convertedGoalWeight < User.I.goalData.weight) {
            targetText.text = LocalizationManager.I.getVal("targetLoseWeight");
        }
        else {
            targetText.text = LocalizationManager.I.getVal("targetGainWeight");

        }
        // For the input field, the goal weight is instead converted into the unit the user has
        // selected.
        convertedGoalWeight = AlreDex.Helper.convertToSelectedWeightUnit(User.I.goalData.goalWeight, User.I.goalData.goalWeightUnit);
        Debug.Log("tmpGoalWeight 2: " + convertedGoalWeight);
        goalWeightInputField.text = convertedGoalWeight.ToString("N1"); 
        reachWeekSlider.value = 20 - reachWeek;
        speedReachWeekText.text = string.Format(LocalizationManager.I.getVal("ReachGoalWeek"), reachWeek);
        // Runs the recalculation once so the summary matches the prefilled values before any edit.
        updateLoseWeightCalorieConsumption();
    }
}
