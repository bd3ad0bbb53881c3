/*
 * A registration step panel that slides its scroll content in and out with DOTween and checks its
 * child field controllers before the user can move on. While the panel is enabled, a one-second
 * poll keeps the next button disabled whenever a required field fails its local check. On next,
 * each child field is asked to validate and reports back through validationCallback. The callbacks
 * are counted against validatingFields, and validationHasError collects the failures. When the
 * last callback arrives, the panel either clears its loading state on error or fires the
 * action-done event.
 */
using System;
using System.Collections.Generic;
using BestHTTP;
using DG.Tweening;
using AlreDex.Utils;
using TaldeDor;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
public class RegisterSelfAssesmentPanelTwo : BasePanelController
{
    public ScrollRect scrollRect;
    public LoadingAnimation loadingIndicator;
    CanvasGroup canvasGroup;
    public Text errMsgText;

    public RegisterPanelController stepOnePanel;
    public RegisterSelfAssesmentPanelOne stepTwoPanel;

    public CustomButton nextButton;
    bool isUploadedDeviceToken;
    bool reportLoaded = false;
    String username;

    Dictionary<String, object> submitParameter;
    bool validationHasError;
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
        validatingFields = GetComponentsInChildren<RegisterBaseFieldController>();
        InvokeRepeating("refreshNextButton", 0, 1f);
    }

    void OnDisable()
    {
        CancelInvoke("refreshNextButton");
    }

    public override void OnDestroy()
    {
        base.OnDestroy();
    }

    public override Sequence showPanel(BasePanelController fromPanel)
    {
        var seq = DOTween.Sequence();
        // Coming from RegisterSelfAssesmentPanelOne, the content starts one canvas width to the
        // right; from any other panel it starts one width to the left. Either way it tweens to 0
        // over 0.2s.
        setObjectX(scrollRect.content.gameObject, !(fromPanel is RegisterSelfAssesmentPanelOne) ? -canvasWidth : canvasWidth);
        seq.Insert(0, scrollRect.content.DOAnchorPosX(0, .2f));

        return seq;
    }
    public override Sequence leavePanel(BasePanelController toPanel, bool isFoward)
    {
        Debug.Log("register getting start show panel: " + canvasWidth);
        var seq = DOTween.Sequence();

        // Going forward pushes the content out to the left (-canvasWidth), and going back pushes
        // it out to the right.
        seq.Insert(0, scrollRect.content.DOAnchorPosX(!isFoward ? canvasWidth : -canvasWidth, .2f));
        return seq;
    }

    public void onNextButtonClicked()
    {
        validateFields();
    }

    public void validateFields()
    {
        // The children are fetched again so that the completion check in validationCallback
        // compares against exactly the fields asked here.
        validatingFields = GetComponentsInChildren<RegisterBaseFieldController>();
        //reset validation status
        validationHasError = false;
        validatedFieldCount = 0;

        //show loading indicator
        showLoadingIndicator(true);
        for (int i = 0; i < validatingFields.Length; i++)
        {
            Debug.Log("validating " + validatingFields[i].gameObject.name);
            // Results may arrive later through the callback, so completion is judged by counting
            // callbacks rather than by this loop ending.
            validatingFields[i].validate(validationCallback);
        }
    }

    void validationCallback(RegisterBaseFieldController controller, bool isValid, String errMsg)
    {
        Debug.Log("validation done: " + controller.gameObject.name + ": isValid: " + isValid);
        validatedFieldCount++;
        controller.showErrorFlag(!isValid, errMsg);

        // A failure on a required field always counts. An optional field counts only when it holds
        // a non-empty value; a blank optional field has its error flag hidden even if it reported
        // invalid.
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
        // With three fields, only the third callback reaches this branch, and whichever callback
        // arrives last decides the outcome.
        if (validatedFieldCount == validatingFields.Length)
        {
            if (this.validationHasError)
            {
                showLoadingIndicator(false);
            }
            else
            {
                fireOnActionDoneEvent();
            }
        }
    }

    void addValue(JSONObject obj, String key, object value)
    {
        // Ints and floats are stored as numbers. Any other type, such as a bool or double, is
        // stored as its ToString() text.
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
            obj.AddField(key, value.ToString());
        }
    }

    void showLoadingIndicator(bool show)
    {
        Sequence seq = DOTween.Sequence();
        // Input to the whole panel is blocked while loading, and the next button shrinks to zero
        // scale so it cannot be pressed.
        canvasGroup.interactable = !show;
        loadingIndicator.gameObject.SetActive(show);
        seq.Insert(0, nextButton.GetComponent<RectTransform>().DOScale(
            !show ? Vector3.one : Vector3.zero,
            .15f
        ));
        seq.Play();
    }

    /// <summary>
    /// This runs every second from OnEnable until OnDisable. Optional fields never disable the
    /// button.
    /// </summary>
    void refreshNextButton()
    {
        for (int i = 0; i < validatingFields.Length; i++)
        {
            if (!validatingFields[i].localValidationSuccess() && validatingFields[i].isRequired)
            {
                nextButton.interactable = false;
                return;
            }
        }
        nextButton.interactable = true;
    }
}
