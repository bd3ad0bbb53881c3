/*
 * Runs the weight-loss step of goal setting. The edit and slider handlers store the current
 * weight, goal weight and reachWeek, and each change recomputes a weekly loss and a daily calorie
 * target into reachGoalWeight and reachGoalCalories. Submit shrinks the button into a loading
 * indicator, then toFinishPanel reads every input field by its name. It either shows an error or
 * hands a UserGoalData to finishPanel and fires the action-done event. The weekly and calorie
 * figures it sends come from the last recalculation, not from the values read at submit.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using AlreDex.Utils;
using TaldeDor;
using UnityEngine;
using UnityEngine.UI;

public class SetGoalLoseWeightPanelController : BasePanelController
{
    public SetGoalFinishPanelController finishPanel;
    public CanvasGroup titleText;
    public ScrollRect scrollRect;
    public CustomButton submitButton;
    public GameObject loadingIndicator;

    public Text speedReachWeekText;

    public Text loseWeightPerWeekText;
    public Text dailyCalorieConsumptionText;

    public CanvasGroup loseWeightCalorieConsumption;
    public Text errorMsgText;

    public List<GoalInputField> goalInputFields;

    private float userWeight = 0;
    private float goalWeight = 0;
    private string kgStr = LocalizationManager.I.getVal("kg");
    private string cmStr = LocalizationManager.I.getVal("cm");
    private string kcalStr = LocalizationManager.I.getVal("kcal");

    /// <summary>
    /// Starts at 16 weeks. speedSliderDidChanged replaces it with 20 minus the slider value, so a
    /// slider at 4 gives 16.
    /// </summary>
    private int reachWeek = 16;
    private float reachGoalCalories = 0;
    private float reachGoalWeight = 0;


    // Use this for initialization
    void Start()
    {
        titleText.alpha = 0;
        // Parks the scroll content one canvas width to the right so showPanel can slide it to x 0
        // and leavePanel can send it back.
        setObjectX(scrollRect.gameObject, canvasWidth);
        loadingIndicator.SetActive(false);
        speedReachWeekText.text = string.Format(LocalizationManager.I.getVal("ReachGoalWeek"), reachWeek);
        // Until both weights are entered, the summary block stays dimmed with dash placeholders.
        disableLoseWeightCalorieConsumption();
        errorMsgText.gameObject.SetActive(false);
    }

    public override Sequence showPanel(BasePanelController fromPanel)
    {
        var seq = animationAllFieldToX(0);
        seq.Insert(0, titleText.DOFade(1, 0.5f));
        return seq;
    }

    public override Sequence leavePanel(BasePanelController fromPanel, bool isForward)
    {
        return animationAllFieldToX(canvasWidth);
    }

    private Sequence animationAllFieldToX(float x)
    {
        float secPerField = 0.5f;
        Sequence seq = DOTween.Sequence();
        seq.Insert(0,
            scrollRect.gameObject.GetComponent<RectTransform>().DOAnchorPosX(x, secPerField));

        seq.SetEase(Ease.InOutCubic);

        return seq;
    }

    private void hideNextLoadingIndicator()
    {
        // KillAll(true) completes every running DOTween tween, not only this panel's, so the
        // submit shrink has ended before the reverse scale starts.
        DOTween.KillAll(true);
        var secBtnScale = 0.15f;
        Sequence seq = DOTween.Sequence();
        seq.Insert(0,
            submitButton.GetComponent<RectTransform>().DOScale(Vector3.one, secBtnScale));
        seq.Insert(0,
            loadingIndicator.GetComponent<RectTransform>().DOScale(Vector3.zero, secBtnScale));

        seq.OnComplete(() => { loadingIndicator.gameObject.SetActive(false); });

        seq.Play();
    }

    public void YourWeightDidEdit(string fieldText)
    {
        // A failed parse zeroes the weight but leaves the summary as it was, because the update
        // runs only on success.
        if (float.TryParse(fieldText, out userWeight))
        {
            updateLoseWeightCalorieConsumption();
        }
        else
        {
            userWeight = 0;
        }
    }

    public void GoalWeightDidEdit(string fieldText)
    {
        if (float.TryParse(fieldText, out goalWeight))
        {
            updateLoseWeightCalorieConsumption();
        }
        else
        {
            goalWeight = 0;
        }
    }

    public void speedSliderDidChanged(float value)
    {
        reachWeek = 20 - (int)value;
        speedReachWeekText.text = string.Format(LocalizationManager.I.getVal("ReachGoalWeek"), reachWeek);
        updateLoseWeightCalorieConsumption();
    }

    private void updateLoseWeightCalorieConsumption()
    {
        // A zero weight counts as not entered.
        if (userWeight != 0 && goalWeight != 0)
        {
            // Example: 80 kg down to 72 kg over 16 weeks gives 0.5 kg per week, shown as "0.5 kg".
            var weight = (userWeight - goalWeight) / reachWeek;
            if (weight > 0)
            {
                loseWeightPerWeekText.text = weight.ToString("0.0") + " " + kgStr;
            }
            else
            {
                // A goal at or above the current weight shows 0 and zeroes weight, so no deficit
                // is subtracted below.
                loseWeightPerWeekText.text = "0 " + kgStr;
                weight = 0;
            }

            // The target is 30 kcal per kg of body weight minus 1000 per kg of weekly loss,
            // floored at 1200. For 80 kg at 0.5 kg a week this gives 2400 − 500 = 1900. For 50 kg
            // at 1 kg a week it gives 500, which is raised to 1200.
            var calorie = userWeight * 30 - weight * 1000;
            if (calorie < 1200)
            {
                calorie = 1200;
            }

            // The int cast truncates any fraction for display. toFinishPanel truncates the stored
            // value the same way.
            dailyCalorieConsumptionText.text = (int)calorie + " " + kcalStr;

            loseWeightCalorieConsumption.alpha = 1;
            // Kept for toFinishPanel, which copies these instead of recomputing them.
            reachGoalCalories = calorie;
            reachGoalWeight = weight;
        }
        else
        {
            disableLoseWeightCalorieConsumption();
        }
    }

    private void disableLoseWeightCalorieConsumption()
    {
        loseWeightCalorieConsumption.alpha = 0.5f;
        loseWeightPerWeekText.text = "- " + kgStr;
        dailyCalorieConsumptionText.text = "- " + kcalStr;
    }

    public void didClickSubmitButton()
    {
        Sequence seq = DOTween.Sequence();
        var secBtnScale = 0.15f;

        seq.Insert(0,
            submitButton.GetComponent<RectTransform>().DOScale(Vector3.zero, secBtnScale));
        // The indicator is set to scale zero before it is activated, so it grows in while the
        // button shrinks.
        loadingIndicator.GetComponent<RectTransform>().localScale = Vector3.zero;
        loadingIndicator.gameObject.SetActive(true);
        seq.Insert(0,
            loadingIndicator.GetComponent<RectTransform>().DOScale(Vector3.one, secBtnScale));
        seq.Play();

        // Runs in the same call, right after the tweens start. Its hideNextLoadingIndicator
        // completes them at once with KillAll.
        toFinishPanel();
    }

    private void toFinishPanel()
    {
        int age = 0;
        float height = 0;
        float weight = 0;
        float goalWeight = 0;
        var hasError = false;
        // Every field is visited even after an error, so each invalid one shows its own message. A
        // valid field whose lowercased name matches none of the four keys also sets hasError.
        foreach (var field in goalInputFields)
        {
            if (field.isInputInvalid())
            {
                hasError = true;
                field.showErrWithEmptyInput();
            }
            else
            {
                string fieldName = field.name.ToLower();
                if (fieldName.Contains("yourage"))
                {
                    age = (int)field.value;
                }
                else if (fieldName.Contains("yourheight"))
                {
                    height = field.value;
                }
                else if (fieldName.Contains("yourweight"))
                {
                    weight = field.value;
                }
                else if (fieldName.Contains("goalweight"))
                {
                    goalWeight = field.value;
                }
                else
                {
                    hasError = true;
                }
            }
        }

        if (hasError == true)
        {
            hideNextLoadingIndicator();
            errorMsgText.gameObject.SetActive(true);
        }
        else
        {
            // Units are fixed to cm and kg, and the step goal is fixed at 5000.
            var sguData = new UserGoalData();
            sguData.isLoseWeight = true;
            sguData.age = age;
            sguData.height = height;
            sguData.weight = weight;
            sguData.goalWeight = goalWeight;
            sguData.goalWeightPerWeek = reachGoalWeight;
            sguData.goalCaloriesPerDay = (int)reachGoalCalories;
            sguData.heightUnit = HeightUnitType.cm;
            sguData.weightUnit = WeightUnitType.kg;
            sguData.goalWeightUnit = WeightUnitType.kg;
            sguData.goalSteps = 5000;
            sguData.reachWeek = reachWeek;

            finishPanel.goalData = sguData;

            hideNextLoadingIndicator();
            fireOnActionDoneEvent();
        }
    }
}
