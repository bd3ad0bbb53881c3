/*
 * Sets the daily step goal in an older goal editor. Start copies the saved step goal into the
 * slider and label. Slider changes snap to whole thousands of steps. Saving plays a loading
 * animation and builds a fresh goal record: body values are copied from the saved goal, the weight
 * goal is cleared, and daily calories are computed from BMI. The record is then handed to the
 * scene manager. Daily calories are weight in kg × 30, less 500 when BMI exceeds 22.9, with a
 * floor of 1200.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using AlreDex;
using AlreDex.Utils;
using System;

public class OldEditGoalLiveHealthierPanel : MonoBehaviour
{
	public OldEditGoalSceneManager manager;
    public ScrollRect scrollRect;

    public CustomButton saveButton;
    public GameObject loadingIndicator;

    public Text dailyMovementGoalText;
    public Slider reachWeekSlider;

    /// <summary>
    /// Chosen step goal; starts from the saved goal and is updated by the slider.
    /// </summary>
    private int stepsCnt;

    private string kcalStr = LocalizationManager.I.getVal("kcal");

    void Start()
    {
        // Without saved goal data the slider and label keep their scene values and stepsCnt stays
        // 0.
        if (User.I.goalData != null)
        {
            stepsCnt = User.I.goalData.goalSteps;
            fillFieldByUserGoalData();
        }
    }

    void Update()
    {

    }

    private void hideLoadingIndicator()
    {          
        // KillAll(true) completes every running tween before killing it, so the save-button shrink
        // just started jumps to its end before this reverse animation runs.
        DOTween.KillAll(true);
        float duration = 0.15f;
        Sequence seq = DOTween.Sequence();
        seq.Insert(0f, saveButton.GetComponent<RectTransform>().DOScale(Vector3.one, duration));
        seq.Insert(0f, loadingIndicator.GetComponent<RectTransform>().DOScale(Vector3.zero, duration));          
        seq.OnComplete(delegate(){
            loadingIndicator.gameObject.SetActive(false);
        });
        seq.Play();
    }

    public void dailyMovementGoalSliderDidChanged(float value)
    {
        // The cast happens before the multiply, e.g. 7.6 becomes 7000 steps.
        int stepsVal = (int)value * 1000;   
        // "#,#" groups thousands, e.g. 7000 shows as "7,000", while 0 shows as an empty number.
        dailyMovementGoalText.text = string.Format("{0:#,#} ", stepsVal) + LocalizationManager.I.getVal ("steps");
        stepsCnt = stepsVal;
    }

    public void didClickSaveButton()
    {
        Sequence seq = DOTween.Sequence();
        float duration = 0.15f;
        // Scaled to zero before activation so the indicator grows in from nothing.
        loadingIndicator.GetComponent<RectTransform>().localScale = Vector3.zero;
        loadingIndicator.gameObject.SetActive(true);
        seq.Insert(0f, saveButton.GetComponent<RectTransform>().DOScale(Vector3.zero, duration));
        seq.Insert(0f, loadingIndicator.GetComponent<RectTransform>().DOScale(Vector3.one, duration));
        seq.Play();

        // A new record rather than an edit of User.I.goalData, so the saved goal changes only
        // through the manager.
        UserGoalData ugd = new UserGoalData();
        ugd.isLoseWeight = false;
        ugd.age = User.I.goalData.age;
        ugd.height = User.I.goalData.height;
        ugd.weight = User.I.goalData.weight;
        ugd.goalWeight = 0f;
        ugd.goalWeightPerWeek = 0f;
        ugd.goalCaloriesPerDay = getCaloriesPerDay(User.I.goalData.height, User.I.goalData.weight);
        ugd.heightUnit = User.I.goalData.heightUnit;
        ugd.weightUnit = User.I.goalData.weightUnit;
        ugd.goalWeightUnit = User.I.SelectedWeightUnit;
        ugd.goalSteps = stepsCnt;
        ugd.reachWeek = 0;

        // The indicator is hidden right after saving, without waiting for the manager's result.
        hideLoadingIndicator();
        manager.updateUserGoalData(ugd);
    }

    private int getCaloriesPerDay(float height, float weight)
    {
        float heightCM = height;
        float weightKG = weight;
        HeightUnitType heightType = User.I.SelectedHeightUnit;
        if (heightType.Equals(HeightUnitType.inch))
        {
            heightCM = Helper.inchToCm(height);
        }
        WeightUnitType weightType = User.I.SelectedWeightUnit;
        if (weightType.Equals(WeightUnitType.lbs))
        {
            weightKG = Helper.poundToKg(weight);
        }

        float upper = 22.9f;
        // BMI is kg / m². E.g. 170 cm and 70 kg give 24.2, which is above 22.9, so the result is
        // 70 × 30 − 500 = 1600. At 150 cm and 55 kg the result is 1650 − 500 = 1150, raised to
        // 1200.
        float bmi = (((weightKG) / (heightCM / 100)) / (heightCM / 100));

        int reduce = (bmi > upper ? 500 : 0);
        int value = (int)(weightKG * 30 - reduce);

        if (value < 1200)
        {
            value = 1200;
        }
        return value;
    }

    /// <summary>
    /// Returns the text of the first InputField on obj or its children, or an empty string if obj
    /// or the field is absent.
    /// </summary>
    private string getValueFromInputField(GameObject obj)
    {
        if (obj == null)
        {
            return string.Empty;
        }
        InputField inputField = obj.GetComponentInChildren<InputField>();
        return inputField != null ? inputField.text : string.Empty;
    }

    private void fillFieldByUserGoalData()
    {
        // Integer division, so 7500 saved steps sets the slider to 7.
        reachWeekSlider.value = (User.I.goalData.goalSteps / 1000);
        dailyMovementGoalText.text = string.Format("{0:#,#} ", User.I.goalData.goalSteps) + LocalizationManager.I.getVal("steps");
    }
}
