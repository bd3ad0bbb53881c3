/*
 * Lets the user edit their nickname. init fills the field from the current user and subscribes to
 * UserManager's nickname-update event, and OnDestroy unsubscribes. Save sends the name to
 * UserManager and swaps the save button for a loading indicator. UserProfileDidUpdateNickname then
 * restores the button and shows either the success panel or a native alert offering back or retry.
 */
using System;
using DG.Tweening;
using AlreDex.Utils;
using TaldeDor;
using UnityEngine;
using UnityEngine.UI;

public class SettingChangeNicknamePanelController : BasePanelController
{
    private SettingsSceneManager _manager;

    public Text titleText;

    public CustomButton savebtn;
    public GameObject loadingIndicator;

    public InputField newNameInputField;

    public DoneSuccessPanel successPanel;

    public override void init(BaseSceneManager manager)
    {
        base.init(manager);
        _manager = (SettingsSceneManager) manager;
        // The field is filled only here, not in resetPanel, so showing the panel again keeps
        // whatever was last typed.
        newNameInputField.text = User.I.nickname;
        UserManager.I.UserProfileDidUpdateNickname += UserProfileDidUpdateNickname;
    }

    private void OnDestroy()
    {
        UserManager.I.UserProfileDidUpdateNickname -= UserProfileDidUpdateNickname;
    }

    void resetPanel()
    {
        loadingIndicator.gameObject.SetActive(false);
        // A zero-length fade hides the title at once so showPanel can fade it back in.
        titleText.DOFade(0, 0);
    }

    public override Sequence showPanel(BasePanelController fromPanel)
    {
        resetPanel();
        float animationDuration = 0.5f;

        Sequence seq = DOTween.Sequence();

        seq.Insert(0,
            titleText.DOFade(1, animationDuration));

        seq.SetEase(Ease.OutCubic);
        return seq;
    }

    public override Sequence leavePanel(BasePanelController toPanel, bool isForward)
    {
        float animationDuration = 0.5f;


        Sequence leaveSeq = DOTween.Sequence();

        leaveSeq.Insert(0,
            titleText.DOFade(0, animationDuration));

        leaveSeq.SetEase(Ease.OutCubic);
        return leaveSeq;
    }

    public void didClickSaveButton()
    {
        Sequence seq = DOTween.Sequence();
        // An empty name shakes the field 50 units sideways for 0.3 s and sends nothing. A name of
        // only spaces passes this check.
        if (newNameInputField.text.Length == 0)
        {
            seq.Insert(0, newNameInputField.GetComponent<RectTransform>()
                .DOShakeAnchorPos(0.3f, new Vector2(50, 0)));
            seq.Play();
            return;
        }

        // The request goes out before the loading animation starts. The result is handled only
        // through the event subscribed in init.
        UserManager.I.updateUserNickname(newNameInputField.text);

        loadingIndicator.GetComponent<RectTransform>().localScale = Vector3.zero;
        loadingIndicator.gameObject.SetActive(true);

        var secBtnScale = 0.15f;

        seq.Insert(0,
            savebtn.GetComponent<RectTransform>().DOScale(Vector3.zero, secBtnScale));
        seq.Insert(0,
            loadingIndicator.GetComponent<RectTransform>().DOScale(Vector3.one, secBtnScale));
        seq.Play();
    }

    void UserProfileDidUpdateNickname(bool success, string msg)
    {
        hideLoadingIndicator();
        if (success)
        {
            successPanel.gameObject.SetActive(true);
        }
        else
        {
            // msg is looked up as a localization key. The pressed button is identified by
            // comparing its label with the localized "back" and "retry" strings.
            NativePlugin.I.showAlertDialog(string.Empty, LocalizationManager.I.getVal(msg),
                LocalizationManager.I.getVal("back"), LocalizationManager.I.getVal("retry"), (buttonPressed, isError) =>
            {
                if (LocalizationManager.I.getVal("back").Equals(buttonPressed))
                {
                    _manager.backClicked();
                }
                else if (LocalizationManager.I.getVal("retry").Equals(buttonPressed))
                {
                    // Retry resends whatever text is in the field now, including the empty-name
                    // check.
                    didClickSaveButton();
                }
            });
        }
    }

    private void hideLoadingIndicator()
    {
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
