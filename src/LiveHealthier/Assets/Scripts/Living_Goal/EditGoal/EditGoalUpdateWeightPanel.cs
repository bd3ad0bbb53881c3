/*
 * Takes a new body weight from a custom number pad, converts it to kilograms and saves it through
 * two chained calls: a user profile update first, then a weight submission. The loading panel
 * appears on OK and is hidden on each failure path or once the second call returns. On success,
 * the manager shows its done panel and goes back, and listeners receive the typed string.
 */
using System;
using DG.Tweening;
using AlreDex;
using AlreDex.Utils;
using TaldeDor;
using UnityEngine;
using UnityEngine.UI;

public class EditGoalUpdateWeightPanel : BasePanelController
{
    public override void init (BaseSceneManager manager)
    {
        base.init (manager);

        _manager = (EditGoalSceneManager) manager;
    }

    private EditGoalSceneManager _manager;

    public CustomNumberPad numberPad;
    public Text inputText;

    private float _weightKG;

    public event Action<string> userDidEnterWeight;

    void Start ()
    {
        // The pad callbacks are wired once in Start; typed digits are mirrored into inputText, and
        // OK starts the upload.
        numberPad.onCustomNumberPadOkPressed += delegate () {
            didClickOKButton ();
        };

        numberPad.onCustomNumberNumberStringUpdated += delegate (string theString) {
            inputText.text = theString;
        };
    }

    public override Sequence showPanel (BasePanelController fromPanel)
    {
        numberPad.gameObject.SetActive (true);
        // Prefills the current weight in the goal's unit with one decimal, so 72.46 shows as 72.5.
        inputText.text = Helper.convertToSelectedWeightUnit (User.I.weight, User.I.goalData.weightUnit).ToString ("N1");

        // Parks the pad below the screen before ShowWithAimation brings it in.
        setObjectY (numberPad.GetComponent<RectTransform> (), -1920);

        float duration = 0.5f;

        Sequence seq = DOTween.Sequence ();

        seq.Insert (0.0f, numberPad.ShowWithAimation (inputText));

        seq.SetEase (Ease.OutCubic);
        return seq;
    }

    public override Sequence leavePanel (BasePanelController toPanel, bool isForward)
    {
        float duration = 0.5f;

        Sequence seq = DOTween.Sequence ();
        seq.Insert (0.0f, numberPad.GetComponent<RectTransform> ().DOAnchorPosY (-1920, duration));

        seq.SetEase (Ease.OutCubic);
        return seq;
    }

    public void didClickOKButton ()
    {
        _manager.showLoadingPanel (true);

        uploadWeight ();
    }

    private void uploadWeight ()
    {
        float weight = 0;
        bool isNumber = float.TryParse (numberPad.numberString, out weight);

        // Only values strictly between 0 and 1000 in the selected unit are accepted; 0, negatives,
        // 1000 or non-numeric text hide the loading panel and show an alert.
        if (isNumber && weight > 0 && weight < 1000)
        {
            // The value is stored in kilograms so that both upload calls receive the same
            // converted weight.
            _weightKG = Helper.convertToSpecificWeightUnit (weight, User.I.SelectedWeightUnit, WeightUnitType.kg);
            logWeight ();
        }
        else
        {
            _manager.showLoadingPanel (false);
            NativePlugin.I.showAlertDialog (string.Empty, LocalizationManager.I.getVal ("invalidWeight"),
                null, LocalizationManager.I.getVal ("confirm"), null);
        }
    }

    private bool isFinishUpdateGoalData;
    private bool isFinishLogWeight;


    public void logWeight ()
    {
        // Every other profile field is resent unchanged from User.I, so only the weight differs;
        // the weight is submitted only after this call succeeds.
        UserManager.I.updateUserInfo (User.I.lastname, User.I.firstname, User.I.gender, User.I.birthday,
                User.I.phone, User.I.height, _weightKG, User.I.waistCircumference, new APICallback (delegate (bool success, string response)
                {
                    if (success)
                    {
                        HealthManager.I.SubmitWeight(_weightKG, false, delegate(bool success1, string errMsg1){                            
                            _manager.showLoadingPanel (false);
                            if (success1)
                            {
                                isFinishLogWeight = true;
                                finishUploadData();
                            }
                            else
                            {
                                // errMsg1 here, like response below, is used as a localization key
                                // for the alert text.
                                NativePlugin.I.showAlertDialog (string.Empty, LocalizationManager.I.getVal (errMsg1),
                                null, LocalizationManager.I.getVal ("confirm"), null);
                            }
                        });
                    }
                    else
                    {
                        _manager.showLoadingPanel (false);
                        NativePlugin.I.showAlertDialog (string.Empty, LocalizationManager.I.getVal (response),
                                null, LocalizationManager.I.getVal ("confirm"), null);
                    }
                }));
    }

    private UserGoalData tmpData;
    private void finishUploadData()
    {
        //Finished logWeight
        if (isFinishLogWeight)
        {
            // The done panel is shown before backClicked, and the event receives the raw pad
            // string in the selected unit rather than the kilogram value.
            _manager.showDoneSuccessPanel ();
            _manager.backClicked ();
            if (userDidEnterWeight != null)
            {
                userDidEnterWeight (numberPad.numberString);
            }
        }
    }
}
