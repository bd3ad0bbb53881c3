/*
 * Edits the user's daily health-point goal and target weight inside the goal editor scene. init
 * wires the child views and the current-weight entry event. Each showPanel runs resetPanel, which
 * loads saved values, clamps them, asks HealthManager for daily calories and weeks to target, and
 * fades both groups in. Slider callbacks keep the private fields and views in step. Saving writes
 * the fields into the user's goal data, sends it through UserManager, and on the reply either
 * commits it or offers a retry. Weights are held in the user's selected unit and converted to kg
 * before every HealthManager call.
 */
using System;
using DG.Tweening;
using AlreDex;
using AlreDex.Utils;
using TaldeDor;
using UnityEngine;
using UnityEngine.UI;

public class EditGoalSetGoalPanel : BasePanelController
{
    /// <summary>
    /// Must run before showPanel, since it sets _manager and initialises both child views.
    /// </summary>
    public override void init (BaseSceneManager manager)
    {
        base.init (manager);

        pointGoalView.init(this);
        targetWeightView.init (this);

        _manager = (EditGoalSceneManager) manager;

        // Text that does not parse keeps the previous current weight, but calories, weeks and
        // limits are still recomputed.
        updateWeightPanel.userDidEnterWeight += delegate (string obj) {
            float weightFloat = 0f;
            if (float.TryParse (obj, out weightFloat))
            {
                _currentWeight = weightFloat;
            }

            _targetCalroies = getTargetCalories (_currentWeight, _targetWeight);
            _timeToTarget = getTimeToTarget (_currentWeight, _targetWeight, _targetCalroies);
            targetWeightView.updateUIDidUpdateCurrentWeight (_currentWeight, _targetCalroies, _timeToTarget);
            // The new limits are stored here but only passed to the view by resetPanel's
            // initUpdateUI.
            UpdateSliderMinMax();
        };
    }

    private EditGoalSceneManager _manager;

    public RectTransform pointsGoalGroupRT;
    public RectTransform weightGoalGroupRT;

    [Header ("Points Goal Group")]
    public EditGoalPointGoalView pointGoalView;

    [Header ("Weight Goal Group")]
    public EditGoalTargetWeightView targetWeightView;

    [Header ("Config")]
    public EditGoalUpdateWeightPanel updateWeightPanel;

    /// <summary>
    /// Weights here are in the user's selected unit; _pointGoal is in points, that is slider value
    /// × 100.
    /// </summary>
    private float _currentWeight;
    private float _targetWeight;
    private int _timeToTarget;
    private float _targetCalroies;
    private int _targetStep;
    private float _pointGoal;
    public int defaultMealCount = 3;
    public float minPointGoal = 7;
    public float maxPointGoal = 30;
    /// <summary>
    /// Starting limits come from the app configuration when the panel is constructed;
    /// UpdateSliderMinMax replaces them.
    /// </summary>
    private float minTargetWeight = SystemConfigManager.I.currentConfiguration.AppMinWeight;
    private float maxTargetWeight = SystemConfigManager.I.currentConfiguration.AppMaxWeight;

    /// <summary>
    /// Widens the suggested weight range for the user's height and ethnicity so it includes the
    /// current weight, then adds 10 to the top. E.g. suggested 55–70 kg with current 80 gives min
    /// 55 and max 90. The 10 is in the selected unit, so it is 10 lbs for a pounds user.
    /// </summary>
    private void UpdateSliderMinMax()
    {
        RangeFloat suggestedWeight = HealthManager.I.getSuggestedWeight (User.I.height / 100f, User.I.ethnicity);
        suggestedWeight.start = Helper.convertToSelectedWeightUnit (suggestedWeight.start, WeightUnitType.kg);
        suggestedWeight.end = Helper.convertToSelectedWeightUnit (suggestedWeight.end, WeightUnitType.kg);
        minTargetWeight = suggestedWeight.start < _currentWeight ? suggestedWeight.start : _currentWeight;
        maxTargetWeight = suggestedWeight.end > _currentWeight ? suggestedWeight.end : _currentWeight;

        maxTargetWeight += 10;
    }

    private void resetPanel ()
    {
        _pointGoal = User.I.goalData.goalHealthPoints;
        // With the defaults the valid range is 700 to 3000 points; anything outside falls back to
        // 700.
        if (_pointGoal < ((int) minPointGoal * 100) || _pointGoal > ((int) maxPointGoal * 100))
        {
            _pointGoal = (int) minPointGoal * 100;
        }

        // Step = [Target Points - (Distance Walking Points 100*Meals Count)]*10
        _targetStep = (int) (((_pointGoal - (defaultMealCount * 100))) * 10);
        // E.g. 1000 points with 3 meals gives (1000 − 300) × 10 = 7000 steps.
        pointGoalView.initUpdateUI (_pointGoal, defaultMealCount, minPointGoal, maxPointGoal);

        _currentWeight = Helper.convertToSelectedWeightUnit (User.I.weight, User.I.goalData.weightUnit);

        // The saved goal is read only while _targetWeight is still 0, so a value picked on the
        // slider survives later showPanel calls.
        if (_targetWeight == 0)
        {
            _targetWeight = Helper.convertToSelectedWeightUnit(User.I.goalData.goalWeight, User.I.goalData.goalWeightUnit);

            // The limits are truncated to whole numbers here, and on the first show they are still
            // the configured app limits.
            if (_targetWeight < (int) minTargetWeight || _targetWeight > (int) maxTargetWeight)
            {
                _targetWeight = _currentWeight;
            }
        }

        float weight = Helper.convertToSpecificWeightUnit(_currentWeight, User.I.SelectedWeightUnit, WeightUnitType.kg);
        float height = User.I.height / 100f; // convert to m
        WeightStatusType status = HealthManager.I.getWeightStatus(weight, height, User.I.ethnicity);

        _targetCalroies = getTargetCalories (_currentWeight, _targetWeight);
        _timeToTarget = getTimeToTarget (_currentWeight, _targetWeight, _targetCalroies);

        // Runs before initUpdateUI so the slider receives limits that contain the current weight.
        UpdateSliderMinMax ();
        targetWeightView.initUpdateUI (_currentWeight, _targetWeight, _targetCalroies, _timeToTarget, minTargetWeight, maxTargetWeight);

        // Starts both groups transparent so showPanel's fade-in begins from zero.
        setAlpha (pointsGoalGroupRT.GetComponent<RawImage> (), 0f);
        setAlpha (weightGoalGroupRT.GetComponent<RawImage> (), 0f);
    }

    public override Sequence showPanel (BasePanelController fromPanel)
    {
        resetPanel ();

        float duration = 0.5f;

        Sequence seq = DOTween.Sequence ();

        // Both groups fade in together over 0.5 s with an OutCubic ease.
        seq.Insert (0.0f, pointsGoalGroupRT.GetComponent<RawImage> ().DOFade (1f, duration));
        seq.Insert (0.0f, weightGoalGroupRT.GetComponent<RawImage> ().DOFade (1f, duration));

        seq.SetEase (Ease.OutCubic);
        return seq;
    }

    public override Sequence leavePanel (BasePanelController toPanel, bool isForward)
    {
        float duration = 0.5f;

        Sequence seq = DOTween.Sequence ();

        seq.Insert (0.0f, pointsGoalGroupRT.GetComponent<RawImage> ().DOFade (0f, duration));
        seq.Insert (0.0f, weightGoalGroupRT.GetComponent<RawImage> ().DOFade (0f, duration));

        seq.SetEase (Ease.OutCubic);
        return seq;
    }

    public void pointsGoalSliderDidChanged (float value)
    {
        // Number changes by 100
        int pointGoal = ((int)value) * 100;

        _pointGoal = pointGoal;
        _targetStep = ((pointGoal - (defaultMealCount * 100))) * 10;

        pointGoalView.updateUI (_pointGoal, defaultMealCount);
    }

    public void targetWeightSliderDidChanged (float value)
    {
        // Keeps one decimal, e.g. 68.46 becomes 68.5.
        _targetWeight = Mathf.Round (value * 10f) / 10f;
        _targetCalroies = getTargetCalories (_currentWeight, _targetWeight);
        _timeToTarget = getTimeToTarget (_currentWeight, _targetWeight, _targetCalroies);
        targetWeightView.updateUIDidUpdateTargetWeight (_targetWeight, _targetCalroies, _timeToTarget);
    }

    private int getTimeToTarget (float currentWeight, float targetWeight, float targetCalories)
    {
        // The weight status comes from current weight in kg and height in metres, and
        // HealthManager uses it to pick the pace.
        float weight = Helper.convertToSpecificWeightUnit(currentWeight, User.I.SelectedWeightUnit, WeightUnitType.kg);
        float height = User.I.height / 100f; // convert to m
        WeightStatusType status = HealthManager.I.getWeightStatus(weight, height, User.I.ethnicity);

        float targetWeightKG = Helper.convertToSpecificWeightUnit(targetWeight, User.I.SelectedWeightUnit, WeightUnitType.kg);
        return HealthManager.I.getTimeToTarget(status, weight, targetWeightKG);
    }

    private float getTargetCalories (float currentWeight, float targetWeight)
    {
        float weight = Helper.convertToSpecificWeightUnit(currentWeight, User.I.SelectedWeightUnit, WeightUnitType.kg);
        float height = User.I.height / 100f; // convert to m
        WeightStatusType status = HealthManager.I.getWeightStatus(weight, height, User.I.ethnicity);

        float targetWeightKG = Helper.convertToSpecificWeightUnit(targetWeight, User.I.SelectedWeightUnit, WeightUnitType.kg);
        // exerciseLevel is passed as its integer value.
        return HealthManager.I.getTargetCalories(status, weight, targetWeightKG, height, User.I.age, (int)User.I.exerciseLevel, User.I.gender);
    }

    private float getDefaultTargetWeightKG ()
    {
        float weight = Helper.convertToSpecificWeightUnit (_currentWeight, User.I.SelectedWeightUnit, WeightUnitType.kg);
        float height = User.I.height / 100f; // convert to m
        WeightStatusType status = HealthManager.I.getWeightStatus (weight, height, User.I.ethnicity);

        return HealthManager.I.getTargetWeight (status, weight);
    }

    public void didClickEditCurrentWeightButton ()
    {
        // Hands the current-weight edit to the scene through the panel's action-done event.
        fireOnActionDoneEvent ();
    }

    private UserGoalData tmpData;

    public void didClickSaveButton ()
    {
        Debug.Log("didClickSaveButton _targetWeight: "+ _targetWeight);
        // This is the user's live goal object, so its fields change before the server confirms.
        UserGoalData ugd = User.I.goalData;

        ugd.goalWeight = _targetWeight;
        ugd.goalWeightUnit = User.I.SelectedWeightUnit;

        // Avoids dividing by zero weeks; otherwise e.g. 80 to 70 over 20 weeks gives 0.5 per week
        // in the selected unit.
        if (_timeToTarget == 0)
        {
            ugd.goalWeightPerWeek = 0f;
        }
        else
        {
            ugd.goalWeightPerWeek = Mathf.Abs(_currentWeight - _targetWeight) / _timeToTarget;
        }
        
        ugd.age = User.I.age;
        // Calories are truncated to a whole number.
        ugd.goalCaloriesPerDay = (int) _targetCalroies;
        ugd.goalSteps = _targetStep;
        ugd.reachWeek = _timeToTarget;
        ugd.goalHealthPoints = (int) _pointGoal;

        // Shows the loading state and hides the save button until the reply handler restores them.
        _manager.showLoadingPanel (true);
        _manager.loadingIndicator.SetActive(true);
        _manager.saveBtn.gameObject.SetActive(false);

        // Subscribes before sending so the reply is not missed; the handler unsubscribes itself,
        // so each save gets one callback.
        UserManager.I.UserProfileDidUpdateGoalData += UserManager_I_UserProfileDidUpdateGoalData;
        UserManager.I.updateUserGoalData (ugd);

        // Held so the handler can assign it back to the user on success, then cleared.
        tmpData = ugd;
    }

    private void UserManager_I_UserProfileDidUpdateGoalData(bool success, string response)
    {
        _manager.showLoadingPanel(false);
        _manager.loadingIndicator.SetActive(false);
        _manager.saveBtn.gameObject.SetActive(true);

        UserManager.I.UserProfileDidUpdateGoalData -= UserManager_I_UserProfileDidUpdateGoalData;

        if (success)
        {
            if (tmpData != null)
            {
                User.I.goalData = tmpData;
            }

            tmpData = null;
            NativePlugin.I.track("goals_changed");
            _manager.showDoneSuccessPanel();
        }
        else
        {
            // The response is used as a localisation key for the message; choosing retry runs the
            // whole save again with the current fields.
            NativePlugin.I.showAlertDialog(string.Empty, LocalizationManager.I.getVal(response), LocalizationManager.I.getVal("cancel"), LocalizationManager.I.getVal("retry"),
            delegate (string btn, bool sucess){
                if (LocalizationManager.I.getVal("retry").Equals(btn))
                {
                    didClickSaveButton();
                }
            });
        }
    }
}
