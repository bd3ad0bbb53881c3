/*
 * Drives the onboarding screen where a user checks their birth date, height, weight and target
 * weight. It pushes edits to an OnboardingVerifyDataController and shows the target weight,
 * calorie and time-to-target values that the controller sends back. init must run first, because
 * every callback uses the controller it stores. initUI fills the fields and subscribes to the
 * birth-date change and the number pad's hide event. updateUI then redraws the derived values and
 * turns height and weight editing on or off.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using AlreDex.Utils;
using UnityEngine;
using UnityEngine.UI;

public class OnboardingVerifyDataView : BaseView
{
    private OnboardingVerifyDataController _eventHandler;
    public CanvasGroup background;
    public RectTransform foregroundElements;

    public RegisterDOBUIController dob;
    public RegisterInputRangeController heightInput;
    public RegisterInputRangeController weightInput;
    public RegisterInputRangeController targetWeightInput;
    public GameObject timeToTargetObj;

    public Text titleLabel;
    public Text targetCaloriesLabel;
    public Text timeToTargetLabel;

    public CustomNumberPad customNumberPad;

    public RectTransform nextButton;

    public Button targetWeightBtn;
    public Image targetWeightEditIcon;

    public override void init(BasePanelController interactor)
    {
        // The cast throws InvalidCastException if the interactor is any other controller type.
        _eventHandler = (OnboardingVerifyDataController)interactor;
    }

    protected override void Start()
    {
        base.Start();
    }

    public void leavePanelAnimation()
    {
        setObjectX(foregroundElements, 0);
    }

    public void initUI(DateTime birthday, float height, float weight, string lastname, string firstname)
    {
        titleLabel.text = string.Format(Singleton<LocalizationManager>.I.getVal("greetingUserWithNameFormat"),
            firstname, lastname);

        setObjectX(foregroundElements, 0);

        dob.setValue(birthday);
        heightInput.setValue(height);
        weightInput.setValue(weight);

        dob.onValueChanged += () =>
        {
            _eventHandler.birthDateDidChange(dob.selectedDate);
        };

        customNumberPad.onCustomNumberPadHide += (obj) =>
        {
            // The pad reports which input field it was editing, and that field is matched against
            // each range controller's field. Values are sent on as strings from
            // getValue().ToString(), and a field matching none of the three is ignored.
            if(obj.updatingInputField == heightInput.inputField)
            {
                _eventHandler.heightDidChange(heightInput.getValue().ToString());
            }
            else if (obj.updatingInputField == weightInput.inputField)
            {
                _eventHandler.weightDidChange(weightInput.getValue().ToString());
            }
            else if (obj.updatingInputField == targetWeightInput.inputField)
            {
                _eventHandler.targetWeightDidChange(targetWeightInput.getValue().ToString());
            }
        };
    }

    public void updateUI(
        bool isBelowAgeConstrain,
        float targetWeight,
        string targetCaloriesStr,
        string timeToTargetStr,
        bool isTimeToTargetObjShow)
    {
        targetWeightInput.setValue(targetWeight);
        targetCaloriesLabel.text = targetCaloriesStr;
        timeToTargetLabel.text = timeToTargetStr;
        timeToTargetObj.SetActive(isTimeToTargetObjShow);

        // Height and weight stay editable only while isBelowAgeConstrain is true, and their edit
        // icons are shown or hidden with the same flag.
        heightInput.inputField.interactable = isBelowAgeConstrain;
        weightInput.inputField.interactable = isBelowAgeConstrain;

        // The null checks let a range controller have no edit icon.
        if(heightInput.editIcon != null)
        {
            heightInput.editIcon.gameObject.SetActive(isBelowAgeConstrain);
        }

        if (weightInput.editIcon != null)
        {
            weightInput.editIcon.gameObject.SetActive(isBelowAgeConstrain);
        }
    }

    public void didClickNextButton()
    {
        // validate receives the inputs in this order: height, weight, then target weight.
        List<RegisterInputRangeController> inputs = new List<RegisterInputRangeController>();
        inputs.Add(heightInput);
        inputs.Add(weightInput);
        inputs.Add(targetWeightInput);
        _eventHandler.validate(inputs);
    }

    public void showLoadingIndicator(bool isShow)
    {
        var animDuration = 0.15f;

        // The next button shrinks to zero scale while loading and grows back to full size when
        // loading ends, over 0.15 seconds.
        nextButton.DOScale(isShow ? Vector3.zero : Vector3.one, animDuration);
    }

    public void showErrorFlag(RegisterBaseFieldController controller, bool isValid, string errMsg)
    {
        // Because the flag is inverted, the error shows when isValid is false.
        controller.showErrorFlag(!isValid, errMsg);
    }
}
