/*
 * Edits the signed-in user's personal details. Each time the panel is shown it refills every field
 * from User.I, converts height, weight and waist into the selected units, and slides the content
 * to x 0. Saving validates each RegisterBaseFieldController child asynchronously and counts the
 * callbacks. When the last callback arrives with no error, the form is sent through
 * UserManager.updateUserInfo. On success the weight is also submitted to HealthManager, and only
 * after that does the scene manager show its success panel. Each failed request offers a retry
 * dialog that repeats just the failed step.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using UnityEngine.Events;
using AlreDex;
using AlreDex;
using AlreDex.Utils;

public class ProfileInformationPanelController : BasePanelController
{
    /// <summary>
    /// Used only to show the success panel once the weight is logged.
    /// </summary>
    private ProfileSceneManager _manager;

    public ScrollRect scrollRect;
    public CustomButton saveButton;
    public GameObject loadingIndicator;
    public Text emailText;
    public Text heightUnitText;
    public Text weightUnitText;
    public Text waistUnitText;
    public RegisterBaseFieldController lastNameField;
    public RegisterBaseFieldController firstNameField;
    public RegisterDOBUIController birthdayField;
    public RegisterOptionsFieldController genderField;
    public RegisterPhoneUIController phoneField;
    public RegisterBaseFieldController heightField;
    public RegisterBaseFieldController weightField;
    public RegisterBaseFieldController waistField;
    public CanvasGroup canvasGroup;

    /// <summary>
    /// These fields are shared across one validation round: validateFields resets them, each
    /// callback increments the count and ORs in any failure, and the round ends when the count
    /// equals validatingFields.Length.
    /// </summary>
    private bool validationHasError = false;
    private int validatedFieldCount = 0;
    private RegisterBaseFieldController[] validatingFields;

    public override void init(BaseSceneManager manager)
    {
        base.init(manager);
        this._manager = (ProfileSceneManager)manager;
    }

    public override Sequence showPanel(BasePanelController fromPanel)
    {
        resetObjectToLeft(this.scrollRect.content.gameObject);
        // Refilled on every show, so edits that were never saved are replaced by the stored
        // values.
        this.fillInFields();
        this.heightUnitText.text = Helper.getSelectedHeightUnitLocalizedText();
        this.weightUnitText.text = Helper.getSelectedWeightUnitLocalizedText();
        // Waist is a length, so it shares the height unit label and is converted with the height
        // converter in fillInFields.
        this.waistUnitText.text = Helper.getSelectedHeightUnitLocalizedText();

        float duration = 0.5f;
        Sequence seq = DOTween.Sequence();

        seq.Insert(0, this.scrollRect.content.DOAnchorPosX(0f, duration));

        seq.SetEase(Ease.OutCubic);
        return seq;
    }

    public override Sequence leavePanel(BasePanelController toPanel, bool isForward)
    {
        var duration = 0.5f;
        var delayIndex = 0;

        Sequence seq = DOTween.Sequence();

        // Slides the content one canvas width to the left, off screen, whatever the target panel
        // is.
        seq.Insert(0, this.scrollRect.content.DOAnchorPosX(-canvasWidth, duration));
        seq.SetEase(Ease.OutCubic);

        return seq;
    }

    void OnEnable()
    {
        // Gathered on each enable, and only active children are included because includeInactive
        // is not passed.
        this.validatingFields = GetComponentsInChildren<RegisterBaseFieldController>();
    }

    public void didClickSaveButton()
    {
        this.validateFields();
    }

    /// <summary>
    /// validatingFields is null until OnEnable has run. With no fields no callback arrives, so the
    /// indicator stays up and nothing is submitted.
    /// </summary>
    public void validateFields()
    {
        this.validationHasError = false;
        this.validatedFieldCount = 0;

        this.showLoadingIndicator(true);
        for (var i = 0; i < this.validatingFields.Length; i++)
        {
            // Each field may answer at once or later, and the callback handles both because it
            // acts only when the count reaches the total.
            this.validatingFields[i].validate(this.validationCallback);
        }
    }

    private void validationCallback(RegisterBaseFieldController controller, bool isValid, string errMsg)
    {
        // For example, with three fields where the second is invalid, the count goes 1 with no
        // error, then 2 with an error, then 3, which hides the indicator and skips submission.
        // Each field still shows its own error flag.
        this.validatedFieldCount++;
        controller.showErrorFlag(!isValid, errMsg);
        this.validationHasError = this.validationHasError || !isValid;
        if (validatedFieldCount == validatingFields.Length)
        {
            this.showLoadingIndicator(false);
            if (!validationHasError)
            {
                this.submitForm();
            }
        }
    }

    private void showLoadingIndicator(bool show)
    {
        var seq = DOTween.Sequence();

        // Blocks input on this panel while validating and shrinks the save button to zero over
        // 0.15 s, then reverses both when show is false.
        GetComponent<CanvasGroup>().interactable = !show;
        this.loadingIndicator.gameObject.SetActive(show);
        seq.Insert(0, this.saveButton.GetComponent<RectTransform>().DOScale(show ? Vector3.zero : Vector3.one, 0.15f));
        seq.Play();
    }

    private void fillInFields()
    {
        this.emailText.text = User.I.email;
        this.lastNameField.setValue(User.I.lastname);
        this.firstNameField.setValue(User.I.firstname);
        Debug.Log("birthday: " + User.I.birthday);
        this.birthdayField.setValue(User.I.birthday);
        this.genderField.setValue((User.I.gender == GenderType.Male) ? "m" : "f");
        // For example, "+44 12345" gives country "+44" and number "12345", "12345" alone gives an
        // empty country, and three or more parts leave both empty. A null phone would throw at
        // Trim.
        var phoneStr = User.I.phone.Trim().Split(new string[] { " " }, StringSplitOptions.RemoveEmptyEntries);
        var countryCodeStr = phoneStr.Length == 2 ? phoneStr[0] : string.Empty;
        var phoneNumberStr = phoneStr.Length == 2 ? phoneStr[1] : phoneStr.Length == 1 ? phoneStr[0] : string.Empty;
        var options = this.phoneField.GetComponentInChildren<MobileCountryCodeList>();
        bool matched = false;
        // The loop has no break, so the last matching code wins, and IndexOf returns the position
        // of the first entry equal to it.
        foreach (MobileCountryCodeList.MobileCountryCode code in options.codes)
        {
            if (("+" + code.value).Equals(countryCodeStr))
            {
                this.phoneField.countryCode.value = options.codes.IndexOf(code);
                Debug.Log("phoneField.countryCode.value: " + this.phoneField.countryCode.value);
                Debug.Log("countryCodeStr: " + countryCodeStr);
                matched = true;
            }
        }

        if (!matched)
        {
            // With no match, including an empty country code, the second-to-last entry is
            // selected.
            this.phoneField.countryCode.value = options.codes.Count - 2;
        }
        this.phoneField.inputField.text = phoneNumberStr;
        // Stored values are in cm and kg and are converted into the user's chosen display unit.
        this.heightField.setValue(Helper.convertToSelectedHeightUnit(User.I.height, HeightUnitType.cm));
        this.weightField.setValue(Helper.convertToSelectedWeightUnit(User.I.weight, WeightUnitType.kg));
        this.waistField.setValue(Helper.convertToSelectedHeightUnit(User.I.waistCircumference, HeightUnitType.cm));
    }

    private void submitForm()
    {
        this.saveButton.gameObject.SetActive(false);
        this.canvasGroup.interactable = false;
        this.loadingIndicator.gameObject.SetActive(true);

        // A gender value starting with "m" maps to Male and anything else to Female. The float
        // casts unbox, so these fields must return boxed floats or the cast throws.
        UserManager.I.updateUserInfo(
            this.lastNameField.getValue() as string,
            this.firstNameField.getValue() as string,
            this.genderField.getValue().ToString().StartsWith("m") ? GenderType.Male : GenderType.Female,
            this.birthdayField.selectedDate,
            this.phoneField.getValue().ToString(),
            (float)this.heightField.getValue(),
            (float)this.weightField.getValue(),
            (float)this.waistField.getValue(),
            new APICallback((bool success, string response) =>
            {

                // The form is restored before branching, so it becomes editable again after both
                // success and failure.
                this.saveButton.gameObject.SetActive(true);
                this.canvasGroup.interactable = true;
                this.loadingIndicator.gameObject.SetActive(false);

                if (success)
                {
                    // The weight is logged only after the profile update succeeds.
                    this.logWeight();
                }
                else
                {
                    AlreDex.Logger.Log("Error while updating info: " + response, LogLevel.Error);
                    TaldeDor.NativePlugin.I.showAlertDialog(
                        string.Empty,
                        Singleton<LocalizationManager>.I.getVal("failUpdatePersonalInformation"),
                        Singleton<LocalizationManager>.I.getVal("cancel"),
                        Singleton<LocalizationManager>.I.getVal("retry"),
                        (string buttonPressed, bool isError) =>
                        {
                            // The pressed label is compared with the localized retry text, and any
                            // other button just closes the dialog and leaves the form editable.
                            if (Singleton<LocalizationManager>.I.getVal("retry").Equals(buttonPressed))
                            {
                                this.submitForm();
                            }
                        }
                    );
                }
            })
        );
    }

    /// <summary>
    /// A retry here repeats only the weight submission, not the profile update that already
    /// succeeded.
    /// </summary>
    private void logWeight()
    {
        HealthManager.I.SubmitWeight(User.I.weight, false, new APICallback((bool success, string response) =>
        {
            if (success)
            {
                this._manager.showSuccessPanel();
            }
            else
            {
                TaldeDor.NativePlugin.I.showAlertDialog(
                        string.Empty,
                        Singleton<LocalizationManager>.I.getVal("failUpdatePersonalInformation"),
                        Singleton<LocalizationManager>.I.getVal("cancel"),
                        Singleton<LocalizationManager>.I.getVal("retry"),
                        (string buttonPressed, bool isError) =>
                        {
                            if (Singleton<LocalizationManager>.I.getVal("retry").Equals(buttonPressed))
                            {
                                this.logWeight();
                            }
                        }
                    );
            }
        }));
    }
}
