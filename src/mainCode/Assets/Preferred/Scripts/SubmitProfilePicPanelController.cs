/*
 * Uploads the texture in rawImage as the user's profile picture. init parks the panel one
 * parent-width to the right and shrinks the loading indicator to zero. showPanel slides the panel
 * to 0, and leavePanel slides it left when moving forward and right when going back. submit swaps
 * the button for the indicator and starts the upload only after that swap finishes. Success fires
 * the action-done event; failure shows a localized error and brings the button back.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using AlreDex.Utils;
using AlreDex;
using TaldeDor;
using UnityEngine.SceneManagement;

public class SubmitProfilePicPanelController : BasePanelController
{
    public event Action UserDidLogout;

    public RawImage rawImage;
    public CustomButton submitButton;
    public GameObject loadingIndicator;
    public Text errorMsg;

	public override void init (BaseSceneManager manager)
	{
        base.init(manager);
        loadingIndicator.GetComponent<RectTransform>().localScale = Vector3.zero;
        errorMsg.gameObject.SetActive(false);

        RectTransform rect = GetComponent<RectTransform>();
        rect.anchoredPosition = new Vector2(transform.parent.GetComponent<RectTransform>().rect.width, 0);
	}

    public override Sequence showPanel(BasePanelController fromPanel)
    {
        Sequence seq = DOTween.Sequence();
        seq.Insert(0, GetComponent<RectTransform>().DOLocalMoveX(0, 0.5f));
        return seq;
    }

    public override Sequence leavePanel(BasePanelController toPanel, bool isForward)
    {
        Sequence seq = DOTween.Sequence();
        RectTransform panelRect = transform.parent.GetComponent<RectTransform>();
        seq.Insert(0, GetComponent<RectTransform>().DOLocalMoveX(isForward ? -panelRect.rect.width : panelRect.rect.width, 0.5f));
        return seq;
    }

    public void submit()
    {
        // clean error message
        errorMsg.gameObject.SetActive(false);

        // The upload runs in OnComplete, after the 0.15 s swap, and the button is disabled first
        // so it cannot be clicked again mid-request.
        Sequence seq = this.showSubmitButton(false);
        seq.OnComplete(delegate ()
        {
            submitButton.interactable = false;
            Debug.Log("uploading profile pic");

            // The as cast passes null when the texture is not a Texture2D.
            UserManager.I.updateProfilePic(rawImage.texture as Texture2D, delegate(bool success, string response) {
                
                Debug.Log("update profile pic response: " + response);
                if(success)
                {
                    fireOnActionDoneEvent();
                }
                else
                {
                    errorMsg.text = LocalizationManager.I.getVal("updateProfilePicFail");
                    errorMsg.gameObject.SetActive(true);

                    showSubmitButton(true);
                }
            });
        });
        seq.Play();
    }

    private Sequence showSubmitButton(bool show)
    {
        Sequence seq = DOTween.Sequence();
        // Insert Loading Indicator & Submit Button
        loadingIndicator.gameObject.SetActive(true);
        submitButton.gameObject.SetActive(true);
        seq.Insert(0, submitButton.GetComponent<RectTransform>().DOScale(show ? Vector3.one : Vector3.zero, 0.15f));
        seq.Insert(0, loadingIndicator.GetComponent<RectTransform>().DOScale(show ? Vector3.zero : Vector3.one, 0.15f));

        seq.OnComplete(delegate() {
            // Interactability is set only when the scale animation ends, so the button cannot be
            // pressed while it is still growing or shrinking.
            submitButton.interactable = show;
        });
        return seq;
    }
}
