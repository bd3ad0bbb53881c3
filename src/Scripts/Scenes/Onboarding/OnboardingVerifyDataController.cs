/*
 * Lets the user review birth date, height and weight during onboarding, recomputes a target
 * weight, daily calories and time to target after each edit, and saves the result. init copies the
 * user's stored values into the fields, Start fills the view with them and runs a first
 * recalculation, and each *DidChange handler updates one field and recalculates. validate starts
 * every input's asynchronous check, and once all have answered without error updateUsersInfo sends
 * the profile, then the weight, then stores the goal data and moves to the next panel. Height is
 * held in metres here and turned back into centimetres for the view and the server.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using AlreDex.Utils;
using TaldeDor;

public class OnboardingVerifyDataController : BasePanelController
{
    /// <summary>
    /// Typed reference to the scene manager, used to move on to the next onboarding page.
    /// </summary>
    private OnboardingSceneManager _manager;
    private float targetWeightInKg;
    private DateTime selectedBirthDate;

    /// <summary>
    /// Weight as loaded in init. weightDidChange does not update it, so the saved goal data records
    /// this starting weight and not the edited one.
    /// </summary>
    private float hscoreWeight;

    private float heightInM;
    private float weightInKg;

    /// <summary>
    /// Count of validation callbacks still outstanding. validate sets it, and validationCallback
    /// counts it down together with hasError.
    /// </summary>
    private int validatingFieldCnt;
    private bool hasError;

    /// <summary>
    /// Minimum age in whole calendar years. Below it, updateUI is told the user is under age.
    /// </summary>
    private int ageConstrain = 18;

    public override void init(BaseSceneManager manager)
    {
        base.init(manager);
        _manager = (OnboardingSceneManager)manager;

        selectedBirthDate = User.I.birthday.Value;
        hscoreWeight = User.I.weight;
        // Stored height is converted from centimetres to metres for the health calculations.
        heightInM = User.I.height / 100; 
        weightInKg = User.I.weight;

        verifyDataView.init(this);
    }

	protected override void Start ()
    {
        base.Start();

        verifyDataView.initUI(
            selectedBirthDate,
            heightInM * 100,
            weightInKg,
        User.I.lastname,
        User.I.firstname
        );

        recalculate(true);
    }

    public OnboardingVerifyDataView verifyDataView;

    /// <summary>
    /// updateTargetWeight is true after edits to weight, height or birth date, so the target is
    /// derived again. It is false after the user edits the target itself, so their value is kept.
    /// </summary>
    public void recalculate(bool updateTargetWeight)
    {
        WeightStatusType currentType = HealthManager.I.getWeightStatus(weightInKg, heightInM, User.I.ethnicity);

        Debug.Log("type: "+currentType);

        // auto calculate target weight
        if (updateTargetWeight)
        {
            // An underweight user gets their current weight as the target, so no loss is planned.
            if (currentType == WeightStatusType.Underweight)
            {
                targetWeightInKg = weightInKg;
            }
            else
            {
                targetWeightInKg = HealthManager.I.getTargetWeight(currentType, weightInKg);
            }
            
        }

        int age;

        // Approximate age in 365-day years, ignoring leap days. For example, 10,958 days gives
        // 30.02, which is floored to 30. The under-age check uses calendar years instead.
        TimeSpan span = DateTime.Now - selectedBirthDate;
        age = (int) Math.Floor(span.TotalDays / 365.0);

        Debug.Log("age: " + age + ", gender:"+User.I.gender);

        int calories = (int) HealthManager.I.getTargetCalories(
            currentType,
            weightInKg,
            targetWeightInKg,
            heightInM,
            age,
            (int) User.I.exerciseLevel,
            User.I.gender
            );

        int days = HealthManager.I.getTimeToTarget(
            currentType,
            weightInKg,
            targetWeightInKg
            );

        string targetCaloriesStr = calories + " " + Singleton<LocalizationManager>.I.getVal("kcal");
  
        string timeToTargetStr = string.Format(Singleton<LocalizationManager>.I.getVal("timeToTargetFormat"), days);

        // The time-to-target row is hidden when there are no days to reach the target.
        bool isTimeToTargetObjShow = days != 0;

        bool isBelowAgeConstrain = isUserBelowAgeConstrain();

        verifyDataView.updateUI(
            isBelowAgeConstrain,
            targetWeightInKg,
            targetCaloriesStr,
            timeToTargetStr,
            isTimeToTargetObjShow
        );
    }

    /// <summary>
    /// Chained requests: profile update, then weight submission, then goal data. The loading
    /// indicator stays up until one of them fails or the panel leaves.
    /// </summary>
    private void updateUsersInfo()
    {
        verifyDataView.showLoadingIndicator(true);

        WeightStatusType currentType = HealthManager.I.getWeightStatus(weightInKg, heightInM, User.I.ethnicity);

        float calories = HealthManager.I.getTargetCalories(
               currentType,
               weightInKg,
               targetWeightInKg,
               heightInM,
               User.I.age,
               (int)User.I.exerciseLevel,
               User.I.gender
               );

        int days = HealthManager.I.getTimeToTarget(
            currentType,
            weightInKg,
            targetWeightInKg
            );

        UserManager.I.updateUserInfo(
            User.I.lastname,
            User.I.firstname,
            User.I.gender,
            selectedBirthDate,
            User.I.phone,
            heightInM * 100f,
            weightInKg,
            User.I.waistCircumference,
        delegate (bool success, string response) {
            if (success)
            {
                // The weight is only submitted after the profile update succeeds, and goal data is
                // only built when both calls succeed.
                HealthManager.I.SubmitWeight(User.I.weight, false, (bool s, string r) => {

                    verifyDataView.showLoadingIndicator(false);
                    if (s)
                    {
                        var goalData = new UserGoalData();

                        goalData.isLoseWeight = true;

                        goalData.height = User.I.height;
                        goalData.heightUnit = HeightUnitType.cm;
                        goalData.weight = hscoreWeight;
                        goalData.weightUnit = WeightUnitType.kg;

                        goalData.goalWeight = targetWeightInKg;
                        goalData.goalWeightUnit = WeightUnitType.kg;
                        
                        // Guards the division below. Otherwise, for example, 80 kg to 72 kg over
                        // 16 gives 0.5 per unit of days.
                        if (days == 0)
                        {
                            goalData.goalWeightPerWeek = 0;
                        }
                        else
                        {
                            goalData.goalWeightPerWeek = Mathf.Abs(User.I.weight - targetWeightInKg) / days;
                        }

                        goalData.goalCaloriesPerDay = (int)calories;

                        goalData.reachWeek = days;
                        goalData.age = User.I.age;
                        
                        User.I.goalData = goalData;

                        gotoNextPanel();

                    }
                    else
                    {
                        verifyDataView.showLoadingIndicator(false);
                        NativePlugin.I.showAlertDialog(
                        string.Empty,
                        Singleton<LocalizationManager>.I.getVal("connectToServerFail"),
                        null,
                        Singleton<LocalizationManager>.I.getVal("confirm"), null);
                    }
                });
            }
            else
            {
                verifyDataView.showLoadingIndicator(false);
                NativePlugin.I.showAlertDialog(
                string.Empty,
                Singleton<LocalizationManager>.I.getVal("connectToServerFail"),
                null,
                Singleton<LocalizationManager>.I.getVal("confirm"), null);
            }
        }
        );
    }

    /// <summary>
    /// The indicator stays on while the manager redirects. leavePanel turns it off.
    /// </summary>
    private void gotoNextPanel()
    {
        verifyDataView.showLoadingIndicator(true);

        _manager.redirectUserToNextPage();
    }

    private bool isUserBelowAgeConstrain()
    {
        DateTime today = DateTime.Today;
        // Year difference, minus one if this year's birthday is still ahead. For example, born in
        // June and checked in March with a difference of 18 gives 17, which counts as below the
        // limit.
        int age = today.Year - selectedBirthDate.Year;

        if (selectedBirthDate > today.AddYears(-age)) age--;

        bool isBelowAgeConstrain = age < ageConstrain;

        return isBelowAgeConstrain;
    }

    /// <summary>
    /// Every input reports back through validationCallback. The counter lets the save start only
    /// after the last answer arrives.
    /// </summary>
    public void validate(List<RegisterInputRangeController> inputs)
    {
        validatingFieldCnt = inputs.Count;

        hasError = false;
        foreach (RegisterInputRangeController input in inputs)
        {
            input.validate(validationCallback);
        }
    }

    private void validationCallback(RegisterBaseFieldController controller, bool isValid, string errMsg)
    {
        // OR-ing keeps a single failure sticky for the whole round. With an empty input list no
        // callback runs and nothing is saved.
        hasError |= !isValid;
        validatingFieldCnt--;

        verifyDataView.showErrorFlag(controller, isValid, errMsg);

        if (validatingFieldCnt == 0 && !hasError)
        {
            updateUsersInfo();
        }
    }

    public override Sequence showPanel(BasePanelController fromPanel)
    {
        Sequence sequence = DOTween.Sequence();
        var animDuration = 0.5f;
        sequence.Insert(0, GetComponent<RectTransform>().DOAnchorPosX(0, animDuration));

        return sequence;
    }

    public override Sequence leavePanel(BasePanelController toPanel, bool isForward)
    {
        verifyDataView.showLoadingIndicator(false);
        Sequence sequence = DOTween.Sequence();
        sequence.Insert(0, GetComponent<RectTransform>().DOAnchorPosX(-canvasWidth, 0.5f));
        // The view's own leave animation runs only after the slide-out has finished.
        sequence.AppendCallback(() =>
        {
            verifyDataView.leavePanelAnimation();
        });
        
        return sequence;
    }
    
    public void heightDidChange(string val)
    {
        float number = 0;

        // TryParse leaves number at 0 when the text does not parse, so unreadable input becomes a
        // height of 0.
        float.TryParse(val, out number);

        heightInM = number / 100;

        recalculate(true);
    }

    public void weightDidChange(string val)
    {
        float number = 0;

        float.TryParse(val, out number);

        weightInKg = number;

        recalculate(true);
    }

    /// <summary>
    /// The typed target replaces the derived one, and recalculation runs without overwriting it.
    /// </summary>
    public void targetWeightDidChange(string val)
    {
        float number = 0;

        float.TryParse(val, out number);

        targetWeightInKg = number;

        recalculate(false);
    }

    public void birthDateDidChange(DateTime date)
    {
        selectedBirthDate = date;

        recalculate(true);
    }
}
