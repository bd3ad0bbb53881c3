/*
 * Change-password panel that checks three password fields locally, sends the change through
 * UserManager and handles the result via the UserDidChangePassword event rather than a callback.
 * didClickSaveButton checks the fields and starts the request while disabling the panel and
 * shrinking the save button. UserDidChangePassword restores them, then either shows the success
 * panel and clears the fields, or offers back and retry in a native dialog. showPanel empties the
 * inputs and error texts each time the panel appears and slides the rows in one after another.
 */
using DG.Tweening;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using AlreDex.Utils;
using TaldeDor;

public class ProfileChangePasswordPanelController : BasePanelController
{
    private ProfileSceneManager _manager;

    public GameObject currentPassword;
    public GameObject newPassword;
    public GameObject confirmNewPassword;

    /// <summary>
    /// Rows animate in list order when showing and in reverse order when leaving.
    /// </summary>
    public List<GameObject> animationObjs;

    public GameObject loadingIndicator;

    public CustomButton changeButton;

    public DoneSuccessPanel successPanel;

    public override void init(BaseSceneManager manager)
    {
        base.init(manager);
        _manager = (ProfileSceneManager)manager;
        // init runs at every visit of the panel: one handler, however many visits
        UserManager.I.UserDidChangePassword -= UserDidChangePassword;
        UserManager.I.UserDidChangePassword += UserDidChangePassword;
    }

    private void OnDestroy()
    {
        UserManager.I.UserDidChangePassword -= UserDidChangePassword;
    }
    
    public override Sequence showPanel(BasePanelController fromPanel)
    {
        currentPassword.GetComponentInChildren<InputField>().text = string.Empty;
        newPassword.GetComponentInChildren<InputField>().text = string.Empty;
        confirmNewPassword.GetComponentInChildren<InputField>().text = string.Empty;

        clearErrMsgText();

        foreach (GameObject go in animationObjs)
        {
            // Each row is put back at its start position so the slide can replay on every visit.
            resetObjectToLeft(go);
        }
        var eachDuration = 0.5f;
        var delayDuration = 0.1f;

        var sequence = DOTween.Sequence();
        foreach (var obj in animationObjs)
        {
            // Staggered start: the row at index 2 begins at 0.2 s and ends at 0.7 s.
            sequence.Insert(animationObjs.IndexOf(obj) * delayDuration,
                obj.GetComponent<RectTransform>().DOAnchorPosX(0, eachDuration));
        }

        sequence.SetEase(Ease.OutCubic);

        return sequence;
    }

    public override Sequence leavePanel(BasePanelController toPanel, bool isForward)
    {
        var eachDuration = 0.5f;
        var delayDuration = 0.1f;

        Sequence sequence = DOTween.Sequence();
        foreach (GameObject go in animationObjs)
        {
            // Reverse stagger: with three rows the first starts at 0.3 s and the last at 0.1 s, so
            // the bottom row leaves first.
            sequence.Insert((animationObjs.Count - animationObjs.IndexOf(go))  * delayDuration,
                go.GetComponent<RectTransform>().DOAnchorPosX(-canvasWidth, eachDuration));
        }
        sequence.SetEase(Ease.OutCubic);

        return sequence;
    }

    private void showChangeLoadingIndicator(bool isShow)
    {
        // Blocks input on the whole panel while the request is pending.
        GetComponent<CanvasGroup>().interactable = !isShow;

        var sequence = DOTween.Sequence();
        var duration = 0.15f;
        loadingIndicator.gameObject.SetActive(isShow);
        sequence.Insert(0, changeButton.GetComponent<RectTransform>().DOScale(isShow ? Vector3.zero : Vector3.one, duration));
        sequence.Play();
    }

    /// <summary>
    /// Returns the first child Text named errMsgText, or null when there is none. Callers skip
    /// writing a message in that case.
    /// </summary>
    private Text getErrMsgText(GameObject obj)
    {
        foreach (Text text in obj.GetComponentsInChildren<Text>())
        {
            if (text.name.Equals("errMsgText"))
            {
                return text;
            }
        }

        return null;
    }

    private void clearErrMsgText()
    {
        Text textComponent = getErrMsgText(currentPassword);

        if (textComponent != null)
        {
            textComponent.text = string.Empty;
        }

        textComponent = getErrMsgText(newPassword);
        if (textComponent != null)
        {
            textComponent.text = string.Empty;
        }

        textComponent = getErrMsgText(confirmNewPassword);
        if (textComponent != null)
        {
            textComponent.text = string.Empty;
        }
    }

    public void didClickSaveButton()
    {
        // All three checks run without stopping early, so every bad field shows its message at
        // once.
        bool hasError = false;

        InputField currentPassInput = currentPassword.GetComponentInChildren<InputField>();
        Text errMsgText;
        if (currentPassInput.text.Length == 0)
        {
            hasError = true;
            errMsgText = getErrMsgText(currentPassword);

            if (errMsgText != null)
            {
                errMsgText.text = Singleton<LocalizationManager>.I.getVal("cannotBeEmpty");
            }
        }

        InputField newPassInput = newPassword.GetComponentInChildren<InputField>();
        // New passwords need at least 8 characters.
        if (newPassInput.text.Length < 8)
        {
            hasError = true;
            errMsgText = getErrMsgText(newPassword);

            if (errMsgText != null)
            {
                errMsgText.text = Singleton<LocalizationManager>.I.getVal("pwdFormatError");
            }
        }

        InputField confirmNewInput = confirmNewPassword.GetComponentInChildren<InputField>();
        // Exact match with the new password. Two empty fields pass this check but fail the length
        // check above.
        if (!confirmNewInput.text.Equals(newPassInput.text))
        {
            hasError = true;
            errMsgText = getErrMsgText(confirmNewPassword);

            if (errMsgText != null)
            {
                errMsgText.text = Singleton<LocalizationManager>.I.getVal("pwdNotMatch");
            }
        }

        if (hasError)
        {
            return;
        }

        clearErrMsgText();

        // The confirm text equals the new password at this point. The outcome arrives later
        // through the event subscribed in init.
        UserManager.I.changePassword(currentPassInput.text, confirmNewInput.text);
        showChangeLoadingIndicator(true);

    }

    /// <summary>
    /// Handler for UserManager's change-password result. It undoes the loading state first in both
    /// outcomes.
    /// </summary>
    private void UserDidChangePassword(bool success, string msg)
    {
        Debug.Log("UserDidChangePassword: " + success + ", msg:" + msg);
        showChangeLoadingIndicator(false);

        if (success)
        {
            successPanel.gameObject.SetActive(true);
            InputField currentPassInput = currentPassword.GetComponentInChildren<InputField>();
            currentPassInput.text = string.Empty;

            InputField newPassInput = newPassword.GetComponentInChildren<InputField>();
            newPassInput.text = string.Empty;

            InputField confirmNewInput = confirmNewPassword.GetComponentInChildren<InputField>();
            confirmNewInput.text = string.Empty;
        }
        else
        {
            // msg is used as a localization key. Back leaves through the manager, and retry runs
            // didClickSaveButton again with the fields' current contents, which are kept on
            // failure.
            NativePlugin.I.showAlertDialog(string.Empty, Singleton<LocalizationManager>.I.getVal(msg), Singleton<LocalizationManager>.I.getVal("back"),
                Singleton<LocalizationManager>.I.getVal("retry"), (buttonClicked, isError) =>
                {
                    if (Singleton<LocalizationManager>.I.getVal("back").Equals(buttonClicked))
                    {
                        _manager.backClicked();
                    }
                    else if (Singleton<LocalizationManager>.I.getVal("retry").Equals(buttonClicked))
                    {
                        didClickSaveButton();
                    }
                });
        }
    }
}
