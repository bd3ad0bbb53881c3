/*
 * Change-password panel. On show it fades in with all three fields and their error texts cleared.
 * Save checks the inputs locally, then sends the current and new password to UserManager while a
 * loading indicator replaces the save button. UserDidChangePassword, subscribed in init and
 * removed in OnDestroy, restores the button. It then either shows the success panel and clears the
 * fields, or shows an alert offering back or retry. Each password row is a GameObject whose child
 * InputField holds the text and whose child Text named "errMsgText" shows its error.
 */
using DG.Tweening;
using AlreDex.Utils;
using TaldeDor;
using UnityEngine;
using UnityEngine.UI;

public class SettingChangePwPanelController : BasePanelController
{
    private SettingsSceneManager _manager;

    public CustomButton savebtn;
    public GameObject loadingIndicator;

    public DoneSuccessPanel successPanel;
    public CanvasGroup panelCanvas;

    public GameObject currentPassword;
    public GameObject newPassword;
    public GameObject confirmNewPassword;

    public override void init(BaseSceneManager manager)
    {
        base.init(manager);
        _manager = (SettingsSceneManager) manager;
        UserManager.I.UserDidChangePassword += UserDidChangePassword;
    }

    private void OnDestroy()
    {
        UserManager.I.UserDidChangePassword -= UserDidChangePassword;
    }

    void resetPanel()
    {
        loadingIndicator.gameObject.SetActive(false);
        panelCanvas.alpha = 0;
        clearErrMsgText();
        currentPassword.GetComponentInChildren<InputField>().text = string.Empty;
        newPassword.GetComponentInChildren<InputField>().text = string.Empty;
        confirmNewPassword.GetComponentInChildren<InputField>().text = string.Empty;
    }

    public override Sequence showPanel(BasePanelController fromPanel)
    {
        resetPanel();
        float animationDuration = 0.5f;

        Sequence seq = DOTween.Sequence();

        seq.Insert(0,
            panelCanvas.DOFade(1, animationDuration));

        seq.SetEase(Ease.OutCubic);
        return seq;
    }

    public override Sequence leavePanel(BasePanelController toPanel, bool isForward)
    {
        float animationDuration = 0.5f;

        Sequence leaveSeq = DOTween.Sequence();

        leaveSeq.Insert(0,
            panelCanvas.DOFade(0, animationDuration));

        leaveSeq.SetEase(Ease.OutCubic);
        return leaveSeq;
    }

    Text getErrMsgText(GameObject obj)
    {
        // GetComponentsInChildren also searches the object itself, and the first Text whose name
        // matches exactly wins. Returns null when none matches, so callers check before writing.
        Text[] texts = obj.GetComponentsInChildren<Text>();
        foreach (Text tx in texts)
        {
            if (tx.name.Equals("errMsgText"))
            {
                return tx;
            }
        }

        return null;
    }

    void clearErrMsgText()
    {
        Text txt = getErrMsgText(currentPassword);
        if(txt!=null) txt.text = string.Empty;
        txt = getErrMsgText(newPassword);
        if(txt!=null) txt.text = string.Empty;
        txt = getErrMsgText(confirmNewPassword);
        if(txt!=null) txt.text = string.Empty;
    }

    public void didClickSaveButton()
    {
        clearErrMsgText();
        // All three checks run even after one fails, so every error is shown at once.
        var shouldReturn = false;
        var currPwInput = currentPassword.GetComponentInChildren<InputField>();
        if (currPwInput.text.Length == 0)
        {
            Text errTextMsg;
            shouldReturn = true;
            errTextMsg = getErrMsgText(currentPassword);
            if (errTextMsg != null)
            {
                errTextMsg.text = LocalizationManager.I.getVal("cannotBeEmpty");
            }
        }

        var newPwInput = newPassword.GetComponentInChildren<InputField>();
        // Only length is checked here: the new password needs at least 8 characters.
        if (newPwInput.text.Length < 8)
        {
            Text errTextMsg;
            shouldReturn = true;
            errTextMsg = getErrMsgText(newPassword);
            if (errTextMsg != null)
            {
                errTextMsg.text = LocalizationManager.I.getVal("pwdFormatError");
            }
        }

        var confirmNewPwInput = confirmNewPassword.GetComponentInChildren<InputField>();
        // string.Equals is an ordinal, case-sensitive comparison, so "Abc" and "abc" do not match.
        if (!confirmNewPwInput.text.Equals(newPwInput.text))
        {
            Text errTextMsg;
            shouldReturn = true;
            errTextMsg = getErrMsgText(confirmNewPassword);
            if (errTextMsg != null)
            {
                errTextMsg.text = LocalizationManager.I.getVal("pwdNotMatch");
            }
        }

        if (shouldReturn)
        {
            return;
        }

        clearErrMsgText();

        // The confirmation text is sent as the new password; it has just been checked equal to it.
        UserManager.I.changePassword(currPwInput.text, confirmNewPwInput.text);

        Sequence seq = DOTween.Sequence();

        loadingIndicator.GetComponent<RectTransform>().localScale = Vector3.zero;
        loadingIndicator.gameObject.SetActive(true);

        var secBtnScale = 0.15f;

        seq.Insert(0,
            savebtn.GetComponent<RectTransform>().DOScale(Vector3.zero, secBtnScale));
        seq.Insert(0,
            loadingIndicator.GetComponent<RectTransform>().DOScale(Vector3.one, secBtnScale));
        seq.Play();
    }

    void UserDidChangePassword(bool success, string msg)
    {
        Debug.Log("UserDidChangePassword: " + success + ", msg:" + msg);
        hideLoadingIndicator();
        if (success)
        {
            successPanel.gameObject.SetActive(true);

            // Fields are emptied only on success. After a failure the typed values stay, so retry
            // can resend them.
            var inputField = currentPassword.GetComponentInChildren<InputField>();
            inputField.text = string.Empty;
            inputField = newPassword.GetComponentInChildren<InputField>();
            inputField.text = string.Empty;
            inputField = confirmNewPassword.GetComponentInChildren<InputField>();
            inputField.text = string.Empty;
        }
        else
        {
            NativePlugin.I.showAlertDialog(string.Empty, LocalizationManager.I.getVal(msg),
                LocalizationManager.I.getVal("back"), LocalizationManager.I.getVal("retry"), (buttonPressed, isError) =>
                {
                    if (LocalizationManager.I.getVal("back").Equals(buttonPressed))
                    {
                        _manager.backClicked();
                    }
                    else if (LocalizationManager.I.getVal("retry").Equals(buttonPressed))
                    {
                        // Retry runs the whole validation again on the current field contents
                        // before resending.
                        didClickSaveButton();
                    }
                });
        }
    }

    private void hideLoadingIndicator()
    {
        // KillAll(true) completes all running tweens, including the save-button shrink, so the
        // restoring scale starts from its final state.
        DOTween.KillAll(true);
        var seq = DOTween.Sequence();
        var secBtnScale = 0.15f;
        seq.Insert(0,
            savebtn.GetComponent<RectTransform>().DOScale(Vector3.one, secBtnScale));
        seq.Insert(0,
            loadingIndicator.GetComponent<RectTransform>().DOScale(Vector3.zero, secBtnScale));

        seq.OnComplete(() => { loadingIndicator.gameObject.SetActive(false); });

        seq.Play();
    }
}
