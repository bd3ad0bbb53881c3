/*
 * Final goal-setting panel. It fades in an image and text, then sends the goalData set by an
 * earlier panel to UserManager and waits for the update event. goalData must be assigned before
 * the fade completes. On success it loads HomeScene; on failure an alert lets the user go back or
 * retry with the same data. The handler is subscribed in init and removed in OnDestroy.
 */
using System;
using UnityEngine;
using TaldeDor;
using DG.Tweening;
using UnityEngine.UI;
using AlreDex.Utils;
using UnityEngine.SceneManagement;

public class SetGoalFinishPanelController : BasePanelController
{
    public GameObject loadingIndicator;
    public Image img;
    public Text text;
    [HideInInspector]
    public UserGoalData goalData;

    public override void init(BaseSceneManager manager)
    {
        base.init(manager);
        UserManager.I.UserProfileDidUpdateGoalData += UserProfileDidUpdateGoalData;
    }

    void OnDestroy()
    {
        UserManager.I.UserProfileDidUpdateGoalData -= UserProfileDidUpdateGoalData;
    }

    public override Sequence showPanel(BasePanelController fromPanel)
    {
        // The indicator stays hidden during the fade and appears only when the upload starts in
        // OnComplete.
        loadingIndicator.gameObject.SetActive(false);
        setAlpha(img, 0);
        setAlpha(text, 0);
        Sequence seq = DOTween.Sequence();
        float duration = 0.5f;
        seq.Insert(0, img.DOFade(1, duration));
        seq.Insert(0, text.DOFade(1, duration));
        seq.OnComplete(delegate ()
        {
            loadingIndicator.gameObject.SetActive(true);

            // A null callback is passed, so the outcome arrives through
            // UserProfileDidUpdateGoalData, which the subscription in init routes here.
            UserManager.I.updateUserGoalData(goalData, null);
        });
        return seq;
    }

    public override Sequence leavePanel(BasePanelController fromPanel, bool isForward)
    {
        Sequence seq = DOTween.Sequence();
        float duration = 0.5f;
        seq.Insert(0, img.DOFade(0, duration));
        seq.Insert(0, text.DOFade(0, duration));
        return seq;
    }

    void UserProfileDidUpdateGoalData(bool success, string msg)
    {
        loadingIndicator.SetActive(false);

        if (success)
        {
            toHomeScene();
        }
        else
        {
            NativePlugin.I.showAlertDialog(string.Empty, msg, LocalizationManager.I.getVal("back"), LocalizationManager.I.getVal("retry"), delegate (string buttonPressed, bool dummy) {

                // The pressed button is identified by comparing its label with the localized
                // "back" text. Any other label counts as retry and resends the same goalData.
                if (LocalizationManager.I.getVal("back").Equals(buttonPressed))
                {
                    ControllingSceneManager.backClicked();
                }
                else
                {
                    loadingIndicator.gameObject.SetActive(true);
                    UserManager.I.updateUserGoalData(goalData, null);
                }
            });

            Debug.LogError("error while getting report status: " + msg);
        }
    }

    private void toHomeScene()
    {
        SceneManager.LoadSceneAsync("HomeScene");
    }
}
