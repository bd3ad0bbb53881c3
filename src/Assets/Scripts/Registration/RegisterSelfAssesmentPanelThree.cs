/*
 * Final step of a multi-panel registration flow: it validates the fields on this panel, then
 * gathers the values from all four panels into one form and posts it to the register API.
 * Validation is asynchronous: each field reports back through validationCallback, and the form is
 * submitted only when the count of callbacks reaches the number of fields. A successful
 * registration logs the user in, and the login event triggers a lab report status load. A
 * successful load fires the action-done event; a failed one opens a dialog. While no request is
 * running, refreshNextButton runs every second to enable or disable the next button.
 */
using System;
using System.Collections.Generic;
using BestHTTP;
using DG.Tweening;
using AlreDex;
using AlreDex.Utils;
using AlreDex.Model;
using TaldeDor;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
public class RegisterSelfAssesmentPanelThree : BasePanelController
{
    public ScrollRect scrollRect;
    public LoadingAnimation loadingIndicator;
    /// <summary>
    /// Fetched in Awake and used to block all input on this panel while the loading indicator is
    /// shown.
    /// </summary>
    CanvasGroup canvasGroup;
    public Text errMsgText;

    public RegisterPanelController stepOnePanel;
    public RegisterSelfAssesmentPanelOne stepTwoPanel;
    public RegisterSelfAssesmentPanelTwo stepThreePanel;

    public CustomButton nextButton;
    bool isUploadedDeviceToken;
    bool reportLoaded = false;
    /// <summary>
    /// Taken from the submitted "account" value after a successful post and copied to
    /// User.I.username once the login event arrives.
    /// </summary>
    String username;

    /// <summary>
    /// Rebuilt on every submission and kept as a field so formPostHandler can read the "account"
    /// and "pwd" values afterwards.
    /// </summary>
    Dictionary<String, object> submitParameter;
    bool validationHasError;
    /// <summary>
    /// Counts validation callbacks received; the pass ends when it equals validatingFields.Length.
    /// </summary>
    int validatedFieldCount;
    RegisterBaseFieldController[] validatingFields;

    protected override void Awake()
    {
        base.Awake();
        canvasGroup = GetComponent<CanvasGroup>();
    }

    void OnEnable()
    {
        showLoadingIndicator(false);
        // Removing the handlers before adding them keeps a panel that is enabled again from
        // subscribing twice.
        UserManager.I.UserDidLogin -= handleUserDidLogin;
        UserManager.I.UserLabReportDidUpdated -= handleLabReportLoaded;
        UserManager.I.UserDidLogin += handleUserDidLogin;
        UserManager.I.UserLabReportDidUpdated += handleLabReportLoaded;
        // Must be filled before the repeating refresh starts, because refreshNextButton iterates
        // this array right away (delay 0, then every 1 second).
        validatingFields = GetComponentsInChildren<RegisterBaseFieldController>();
        InvokeRepeating("refreshNextButton", 0, 1f);
    }

    void OnDisable()
    {
        UserManager.I.UserDidLogin -= handleUserDidLogin;
        UserManager.I.UserLabReportDidUpdated -= handleLabReportLoaded;
        CancelInvoke("refreshNextButton");
    }

    public override void OnDestroy()
    {
        base.OnDestroy();
        UserManager.I.UserDidLogin -= handleUserDidLogin;
        UserManager.I.UserLabReportDidUpdated -= handleLabReportLoaded;
    }
    /// <summary>
    /// Arguments are ignored, so any login event raised while this panel is enabled restores the
    /// username and requests the lab report status, whose result comes back through
    /// handleLabReportLoaded.
    /// </summary>
    void handleUserDidLogin(bool arg1, string arg2)
    {
        User.I.username = username;
        UserManager.I.loadLabReportStatus();
    }

    void handleLabReportLoaded(bool isSuccess, string errMsg)
    {
        if (isSuccess)
        {
            fireOnActionDoneEvent();
        }
        else
        {
            // The callback compares the pressed label with the localized "loginAgain" text: that
            // choice logs out and returns to LoginScene, and any other choice shows the indicator
            // again and repeats the status request.
            NativePlugin.I.showAlertDialog(
                String.Empty,
                Singleton<LocalizationManager>.I.getVal("registerSuccessWithError") + " " + errMsg,
                Singleton<LocalizationManager>.I.getVal("loginAgain"),
                Singleton<LocalizationManager>.I.getVal("retry"),
                                (buttonPressed, dummy) =>
                {
                    //try to login again
                    if (Singleton<LocalizationManager>.I.getVal("loginAgain").Equals(buttonPressed))
                    {
                        UserManager.I.logout();
                        SceneManager.LoadSceneAsync("LoginScene");
                    }
                    //try to load lab result status again
                    else
                    {
                        showLoadingIndicator(true);
                        UserManager.I.loadLabReportStatus();
                    }
                }
            );
        }
    }

    void checkUserStatusToNextScene()
    {
        if (reportLoaded)
        {
            fireOnActionDoneEvent();
        }
    }

    public override Sequence showPanel(BasePanelController fromPanel)
    {
        var seq = DOTween.Sequence();
        // Coming from panel two, the content starts one canvas width to the right; from any other
        // panel it starts to the left, and in both cases it slides to x = 0 over 0.2 seconds.
        setObjectX(scrollRect.content.gameObject, !(fromPanel is RegisterSelfAssesmentPanelTwo) ? -canvasWidth : canvasWidth);
        seq.Insert(0, scrollRect.content.DOAnchorPosX(0, .2f));

        return seq;
    }
    public override Sequence leavePanel(BasePanelController toPanel, bool isFoward)
    {
        Debug.Log("register getting start show panel: " + canvasWidth);
        var seq = DOTween.Sequence();

        // Moving forward slides the content off to the left; moving back slides it off to the
        // right.
        seq.Insert(0, scrollRect.content.DOAnchorPosX(!isFoward ? canvasWidth : -canvasWidth, .2f));
        return seq;
    }

    public void onNextButtonClicked()
    {
        validateFields();
    }

    public void validateFields()
    {
        // Queried again here so the pass counts exactly the fields that are present now.
        validatingFields = GetComponentsInChildren<RegisterBaseFieldController>();
        //reset validation status
        validationHasError = false;
        validatedFieldCount = 0;

        //show loading indicator
        showLoadingIndicator(true);
        // Completion is detected in validationCallback by counting, not at the end of this loop,
        // since validate may answer later. If there are no fields, no callback runs and the
        // indicator stays shown.
        for (int i = 0; i < validatingFields.Length; i++)
        {
            Debug.Log("validating " + validatingFields[i].gameObject.name);
            validatingFields[i].validate(validationCallback);
        }
    }

    void validationCallback(RegisterBaseFieldController controller, bool isValid, String errMsg)
    {
        Debug.Log("validation done: " + controller.gameObject.name + ": isValid: " + isValid);
        validatedFieldCount++;
        controller.showErrorFlag(!isValid, errMsg);

        // A required field that fails sets the error flag. An optional field counts only when it
        // holds a non-empty value; for example, an empty optional field that fails has its flag
        // cleared and does not block submission.
        if (controller.isRequired)
        {
            this.validationHasError = this.validationHasError || !isValid;
        }
        else
        {
            if (controller.getValue() != null)
            {
                if (!string.IsNullOrEmpty(controller.getValue().ToString()))
                {
                    this.validationHasError = this.validationHasError || !isValid;
                }
                else
                {
                    //do not show error flag
                    controller.showErrorFlag(false, String.Empty);
                }
            }
            else
            {
                //do not show error flag
                controller.showErrorFlag(false, String.Empty);
            }
        }
        // Only the last callback of a pass decides: it either hides the indicator so the user can
        // correct fields, or submits.
        if (validatedFieldCount == validatingFields.Length)
        {
            if (this.validationHasError)
            {
                showLoadingIndicator(false);
            }
            else
            {
                submitRegistrationForm();
            }
        }
    }

    /// <summary>
    /// Posts the collected parameters to "Account" on the register host, and the reply goes to
    /// formPostHandler. The four loops are identical. A name such as "Diet.meal" becomes key "diet"
    /// with field "meal" inside a nested JSON object. Only the first two dot segments are used, so
    /// "a.b.c" stores under "b". A plain name is added as a string, and a fieldName repeated across
    /// panels makes Add throw.
    /// </summary>
    void submitRegistrationForm()
    {
        Dictionary<String, JSONObject> selfAssessment = new Dictionary<string, JSONObject>();
        submitParameter = new Dictionary<String, object>();

        //step one
        RegisterBaseFieldController[] items = stepOnePanel.GetComponentsInChildren<RegisterBaseFieldController>(true);
        // The earlier panels are hidden at this point, so their fields are looked up with
        // includeInactive true.
        foreach (RegisterBaseFieldController item in items)
        {
            //check if it is key with dot, which is store as nested object
            if (item.fieldName.Contains("."))
            {
                var split = item.fieldName.Split('.');
                var key1 = split[0].Trim().ToLower();
                var key2 = split[1];
                if (!selfAssessment.ContainsKey(key1))
                {
                    selfAssessment.Add(key1, new JSONObject());
                }
                addValue(selfAssessment[key1], key2, item.getValue());
            }
            //not stored in nested object
            else
            {
                submitParameter.Add(item.fieldName, Convert.ToString(item.getValue()));
            }
        }

        //step two
        items = stepTwoPanel.GetComponentsInChildren<RegisterBaseFieldController>(true);
        foreach (RegisterBaseFieldController item in items)
        {
            //check if it is key with dot, which is store as nested object
            if (item.fieldName.Contains("."))
            {
                var split = item.fieldName.Split('.');
                var key1 = split[0].Trim().ToLower();
                var key2 = split[1];
                if (!selfAssessment.ContainsKey(key1))
                {
                    selfAssessment.Add(key1, new JSONObject());
                }
                addValue(selfAssessment[key1], key2, item.getValue());
            }
            //not stored in nested object
            else
            {
                submitParameter.Add(item.fieldName, Convert.ToString(item.getValue()));
            }
        }

        //step three
        items = stepThreePanel.GetComponentsInChildren<RegisterBaseFieldController>(true);
        foreach (RegisterBaseFieldController item in items)
        {
            //check if it is key with dot, which is store as nested object
            if (item.fieldName.Contains("."))
            {
                var split = item.fieldName.Split('.');
                var key1 = split[0].Trim().ToLower();
                var key2 = split[1];
                if (!selfAssessment.ContainsKey(key1))
                {
                    selfAssessment.Add(key1, new JSONObject());
                }
                addValue(selfAssessment[key1], key2, item.getValue());
            }
            //not stored in nested object
            else
            {
                submitParameter.Add(item.fieldName, Convert.ToString(item.getValue()));
            }
        }

        //collection items in "this" panel
        items = GetComponentsInChildren<RegisterBaseFieldController>();
        // Unlike the other panels, this panel's own lookup skips inactive children, so hidden
        // fields here are not submitted.
        foreach (RegisterBaseFieldController item in items)
        {
            //check if it is key with dot, which is store as nested object
            if (item.fieldName.Contains("."))
            {
                var split = item.fieldName.Split('.');
                var key1 = split[0].Trim().ToLower();
                var key2 = split[1];
                if (!selfAssessment.ContainsKey(key1))
                {
                    selfAssessment.Add(key1, new JSONObject());
                }
                addValue(selfAssessment[key1], key2, item.getValue());
            }
            //not stored in nested object
            else
            {
                submitParameter.Add(item.fieldName, Convert.ToString(item.getValue()));
            }
        }

        // Each nested object is sent as its serialized JSON text under its lowercased group key.
        foreach (String key in selfAssessment.Keys)
        {
            submitParameter.Add(key, selfAssessment[key].ToString());
        }

        submitParameter.Add("sender", "android");

        submitParameter.Add("product", Singleton<SystemConfigManager>.I.currentConfiguration.productCode);

        //debug code
        foreach (var item in submitParameter.Keys)
        {
            // The value under "pwd" is masked in the log; all other values are printed.
            Debug.Log(item + " => " + (item == "pwd" ? "***" : submitParameter[item].ToString()));
        }
        //enddebug code
        Singleton<API>.I.postRequest(formPostHandler, "Account", submitParameter, APIHost.Register, null);
    }

    /// <summary>
    /// The body is parsed even when the request failed, so the server's statusMessage can be shown.
    /// A missing "account" or "pwd" key or an unparsable body lands in the catch block.
    /// </summary>
    void formPostHandler(bool success, String response)
    {
        Debug.Log("response: " + response);
        try
        {
            BaseResponse result = JsonUtility.FromJson<BaseResponse>(response);
            if (success)
            {
                NativePlugin.I.track("registered_on_mobile");
                username = submitParameter["account"].ToString();
                //login the app
                if (result.statusCode == 151) //create account successfully
                {
                    // Returns without hiding the indicator, so it stays up through login and the
                    // lab report load.
                    UserManager.I.Login(username, submitParameter["pwd"].ToString());
                    return;
                }
                else
                {
                    showLoadingIndicator(false);
                    errMsgText.text = Singleton<LocalizationManager>.I.getVal(result.statusMessage);
                }
            }
            else
            {
                errMsgText.text = Singleton<LocalizationManager>.I.getVal(result.statusMessage);
                showLoadingIndicator(false);
            }
        }
        catch (Exception)
        {
            // The retry choice reruns the whole validation and submission from the start; cancel
            // only closes the dialog.
            NativePlugin.I.showAlertDialog(
                String.Empty,
                Singleton<LocalizationManager>.I.getVal(String.Empty),
                Singleton<LocalizationManager>.I.getVal("cancel"),
                Singleton<LocalizationManager>.I.getVal("retry"),
                                (buttonPressed, dummy) =>
                {
                    if (Singleton<LocalizationManager>.I.getVal("retry").Equals(buttonPressed))
                    {
                        onNextButtonClicked();
                    }
                }
            );
            showLoadingIndicator(false);
        }
        // Reached on every path except the login path; on the catch path it repeats the hide,
        // which has no further effect.
        showLoadingIndicator(false);
    }

    /// <summary>
    /// Ints and floats keep a numeric JSON type; every other value, including bools and null, is
    /// stored as text through Convert.ToString.
    /// </summary>
    void addValue(JSONObject obj, String key, object value)
    {
        if (value is int)
        {
            obj.AddField(key, (int)value);
        }
        else if (value is float)
        {
            obj.AddField(key, (float)value);
        }
        else
        {
            obj.AddField(key, Convert.ToString(value));
        }
    }

    void showLoadingIndicator(bool show)
    {
        // The refresh must stop while loading, because refreshNextButton resets the button's scale
        // to one and would undo the shrink below.
        CancelInvoke("refreshNextButton");
        canvasGroup.interactable = !show;
        Sequence seq = DOTween.Sequence();
        loadingIndicator.gameObject.SetActive(show);
        seq.Insert(0, nextButton.GetComponent<RectTransform>().DOScale(
            !show ? Vector3.one : Vector3.zero,
            .15f
        ));
        seq.Play();

        if (!show)
        {
            InvokeRepeating("refreshNextButton", 0, 1f);
        }
    }

    void refreshNextButton()
    {
        nextButton.GetComponent<RectTransform>().DOScale(Vector3.one, 0);
        for (int i = 0; i < validatingFields.Length; i++)
        {
            // Only required fields that fail local validation disable the button; optional fields
            // never do.
            if (!validatingFields[i].localValidationSuccess() && validatingFields[i].isRequired)
            {
                nextButton.interactable = false;
                return;
            }
        }
        nextButton.interactable = true;
    }
}
