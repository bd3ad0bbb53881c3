/*
 * Collects age, height, weight and a daily step goal for the live-healthier path. Clicking submit
 * swaps the button for a loading indicator, then checks every GoalInputField and matches each one
 * to a value by its GameObject name. On any error it restores the button and shows the error text.
 * Otherwise it builds a UserGoalData in kg and cm with no weight target, computes daily calories,
 * and stores it on finishPanel. It then fires the action-done event so the finish panel can upload
 * it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using TaldeDor;
using DG.Tweening;
using UnityEngine.UI;
using AlreDex.Utils;

public class SetGoalLiveHealthierPanelController : BasePanelController
{
    public SetGoalFinishPanelController finishPanel;
    public CanvasGroup titleText;
    public ScrollRect scrollRect;
    public CustomButton submitButton;
    public GameObject loadingIndicator;
    public Text dailyMovementGoalText;
    public Text errorMsgText;
    public List<GoalInputField> goalInputFields;

    /// <summary>
    /// Field initializers run when the component is constructed, so LocalizationManager.I must
    /// already exist then.
    /// </summary>
    private string kgStr = LocalizationManager.I.getVal("kg");
    private string cmStr = LocalizationManager.I.getVal("cm");
    private string kcalStr = LocalizationManager.I.getVal("kcal");

    /// <summary>
    /// Matches the 5000 steps shown in Start until the slider is moved.
    /// </summary>
    private int stepsCnt = 5000;

    void Start() {
        titleText.alpha = 0;
        setObjectX(scrollRect.gameObject, canvasWidth);
        loadingIndicator.SetActive(false);
        errorMsgText.gameObject.SetActive(false);
        // "{0:#,#}" groups thousands, so 5000 renders as "5,000 " with the current culture's
        // separator.
        dailyMovementGoalText.text = string.Format("{0:#,#} ", 5000) + LocalizationManager.I.getVal("steps");
    }

    public override Sequence showPanel(BasePanelController fromPanel)
    {
        Sequence seq = animationAllFieldToX(0);
        seq.Insert(0, titleText.DOFade(1, 0.5f));
        return seq;
    }

    public override Sequence leavePanel(BasePanelController fromPanel, bool isForward)
    {
        return animationAllFieldToX(canvasWidth);
    }

    private Sequence animationAllFieldToX(float x)
    {
        Sequence seq;
        seq = DOTween.Sequence();
        float duration = 0.5f;
        seq.Insert(0, scrollRect.gameObject.GetComponent<RectTransform>().DOAnchorPosX(x, duration));
        seq.SetEase(Ease.InOutCubic);
        return seq;
    }

    private void hideNextLoadingIndicator()
    {
        // Hide Loading Indicator & Submit Button
        DOTween.KillAll(true);
        float duration = 0.15f;
        Sequence seq = DOTween.Sequence();
        seq.Insert(0, submitButton.GetComponent<RectTransform>().DOScale(Vector3.one, duration));
        seq.Insert(0, loadingIndicator.GetComponent<RectTransform>().DOScale(Vector3.zero, duration));
        seq.OnComplete(delegate() {
            loadingIndicator.gameObject.SetActive(false);
        });
        seq.Play();
    }

    public void dailyMovementGoalSliderDidChanged(float value)
    {
        // The cast applies before the multiply, so the slider value is truncated to whole
        // thousands: 7.8 becomes 7000.
        int stepsVal = (int)value * 1000;
        dailyMovementGoalText.text = string.Format("{0:#,#} ", stepsVal) + LocalizationManager.I.getVal("steps");
        stepsCnt = stepsVal;
    }

    public void didClickSubmitButton()
    {
        Sequence seq = DOTween.Sequence();
        float duration = 0.15f;
        loadingIndicator.GetComponent<RectTransform>().localScale = Vector3.zero;
        loadingIndicator.gameObject.SetActive(true);

        seq.Insert(0, submitButton.GetComponent<RectTransform>().DOScale(Vector3.zero, duration));
        seq.Insert(0, loadingIndicator.GetComponent<RectTransform>().DOScale(Vector3.one, duration));
        seq.Play();

        // get user goal information
        toFinishPanel();
    }

    private void toFinishPanel()
    {
        
        int age = 0;
        float height = 0.0f;
        float weight = 0.0f;
        bool errFlag = false;
        // The loop does not stop at the first bad field, so every invalid field is marked red.
        foreach (var elem in goalInputFields)
        {
            if (elem.isInputInvalid())
            {
                errFlag = true;
                elem.showErrWithEmptyInput();
                continue;
            }

            // Fields are matched by a lowercase substring of their name. A valid field whose name
            // matches none of them still sets errFlag but is not highlighted.
            string name = elem.name.ToLower();

            if (name.Contains("yourage"))
            {
                age = (int)elem.value;
            }
            else if (name.Contains("yourheight"))
            {
                height = elem.value;
            }
            else if (name.Contains("yourweight"))
            {
                weight = elem.value;
            }
            else
            {
                errFlag = true;
            }
        }

        if (errFlag)
        {
            hideNextLoadingIndicator();
            errorMsgText.gameObject.SetActive(true);
        }
        else
        {
            // save to the goal finish panel
            var goalData = new UserGoalData();

            goalData.isLoseWeight = false;

            goalData.age = age;

            goalData.height = height;

            goalData.weight = weight;

            goalData.goalWeight = 0;

            goalData.goalWeightPerWeek = 0;

            goalData.goalCaloriesPerDay = getCaloriesPerDay(height, weight);

            goalData.heightUnit = HeightUnitType.cm;

            goalData.weightUnit = WeightUnitType.kg;

            goalData.goalWeightUnit = WeightUnitType.kg;

            goalData.goalSteps = stepsCnt;

            goalData.reachWeek = 0;

            // The finish panel reads this in its showPanel completion, so it must be set before
            // the action-done event moves to that panel.
            finishPanel.goalData = goalData;

            // to finish panel
            hideNextLoadingIndicator();
            fireOnActionDoneEvent();
        }
    }

    private int getCaloriesPerDay(float height, float weight)
    {
        // BMI = kg / (m^2)
        // Overweight: BMI is between 22.9 and 24.9
        float BMI_LIMIT = 22.9f;
        // Height is in centimetres. Example: 70 kg at 175 cm gives 70 / 1.75 / 1.75 ≈ 22.86, which
        // is not above 22.9, so the result is 2100. 80 kg at 175 cm gives about 26.1, so 2400 -
        // 500 = 1900.
        float BMI = weight / (height/100.0f) / (height/100.0f);
        // extra cal if BMI is overweight for sedentary people
        int extraCal = (BMI > BMI_LIMIT) ? 500 : 0;

        // Thirty calories per kilogram, minus the overweight reduction, truncated to an int.
        return (int)(weight * 30.0f - extraCal);
    }
}
