/*
 * Panel that slides in horizontally, collects a food title for the image shown in its RawImage,
 * and submits both. submit checks the title, animates the button into a loading indicator, then
 * posts through FoodLogManager. A success reply is read as a JSON array, and the first element
 * carrying statusCode decides the outcome. On status 200 it records an analytics event and makes a
 * second submission through HealthManager; only when that succeeds does it refresh the food logs
 * and fire the action-done event. Each failure it detects shows a dialog and animates the button
 * back.
 */
using DG.Tweening;
using AlreDex.Utils;
using TaldeDor;
using UnityEngine;
using UnityEngine.UI;

public class SubmitFoodLogPanelController : BasePanelController
{
    public RawImage rawImage;
    public InputField txtFoodTitle;
    public CustomButton submitButton;
    public GameObject loadingIndicator;
    public Text errorMsg;

    public override void init(BaseSceneManager manager)
    {
        base.init(manager);

        // Starts with the loading indicator scaled to zero so only the submit button is visible
        // until showSubmitButton swaps them.
        this.loadingIndicator.GetComponent<RectTransform>().localScale = Vector3.zero;
        this.errorMsg.gameObject.SetActive(false);

        RectTransform rect = GetComponent<RectTransform>();
        // Parks the panel one container width to the right so showPanel can slide it in.
        rect.anchoredPosition = new Vector2(transform.parent.GetComponent<RectTransform>().rect.width, 0f);
    }

    public override Sequence showPanel(BasePanelController fromPanel)
    {
        // Both transitions take 0.5 seconds and move only along X.
        float animTime = 0.5f;
        Sequence seq = DOTween.Sequence();
        seq.Insert(0, this.GetComponent<RectTransform>().DOLocalMoveX(0, animTime));
        return seq;
    }

    public override Sequence leavePanel(BasePanelController toPanel, bool isForward)
    {
        float animTime = 0.5f;
        Sequence seq = DOTween.Sequence();
        RectTransform containerRect = transform.parent.GetComponent<RectTransform>();
        // Forward navigation pushes the panel out to the left, backward to the right; for a
        // container 1080 wide the targets are -1080 and 1080.
        seq.Insert(0, this.GetComponent<RectTransform>().DOLocalMoveX(isForward ? -containerRect.rect.width : containerRect.rect.width, animTime));
        return seq;
    }

    public void submit()
    {
        errorMsg.gameObject.SetActive(false);
        // A title that is empty after trimming, such as three spaces, shows the error text with a
        // short horizontal shake and sends nothing.
        if (txtFoodTitle.text.Trim().Length == 0)
        {
            this.errorMsg.gameObject.SetActive(true);
            this.errorMsg.rectTransform.DOShakePosition(0.3f, new Vector3(1, 0, 0));
        }
        else
        {
            // The request starts only after the button has shrunk and the indicator has grown,
            // which also leaves both the button and the title non-interactable.
            Sequence submitSeq = this.showSubmitButton(false);
            submitSeq.OnComplete(() =>
            {
                Debug.Log("submitting foodlog");
                FoodLogManager.I.SubmitFoodLog(this.txtFoodTitle.text, rawImage.texture as Texture2D, (success, response) =>
                {
                    Debug.Log("foodlog response: " + response);
                    if (success)
                    {
                        // A success flag with a body that is not a JSON array falls through to the
                        // generic error below.
                        JSONObject json = new JSONObject(response);
                        if (json.IsArray)
                        {
                            foreach (JSONObject element in json.list)
                            {
                                Debug.Log("foodlog: " + element);
                                // Elements without statusCode are skipped; the first one that has
                                // it ends the handler through one of the returns.
                                if (element.HasField("statusCode"))
                                {
                                    int statusCode = 0;
                                    string statusMessage = string.Empty;

                                    element.GetField(ref statusCode, "statusCode");
                                    element.GetField(out statusMessage, "statusMessage");
                                    Debug.Log("status code: " + statusCode + ", status msg: " + statusMessage);

                                    // For example, statusCode 200 continues to the second
                                    // submission, while 400 shows statusMessage and restores the
                                    // button.
                                    if (statusCode == 200)
                                    {
                                        NativePlugin.I.track("food_submitted_for_rating");
                                        // commit to renvivel host
                                        HealthManager.I.SubmitFoodLogSkytree((success1, errMsg1) =>
                                        {
                                            if (success1)
                                            {
                                                FoodLogManager.I.GetFoodLog();
                                                System.GC.Collect();
                                                // Fired only after both submissions succeed; the
                                                // button is not restored on this path.
                                                this.fireOnActionDoneEvent();
                                            }
                                            else
                                            {
                                                Debug.Log("error submitting foodlog to renvivel host: " + errMsg1);
                                                NativePlugin.I.showAlertDialog(string.Empty, errMsg1, null, LocalizationManager.I.getVal("confirm"));
                                                showSubmitButton(true);
                                            }
                                        });
                                        // Returning here skips the generic error handling at the
                                        // end of the callback.
                                        return;
                                    }
                                    else
                                    {
                                        NativePlugin.I.showAlertDialog(string.Empty, statusMessage, null, LocalizationManager.I.getVal("confirm"));
                                        showSubmitButton(true);
                                        return;
                                    }
                                }
                            }
                        }
                        else
                        {
                            Debug.Log("response is not an array");
                        }
                    }
                    // error
                    Debug.Log("error while subbmiting foodlog: " + response);
                    // Reached when the request failed, the body was not an array, or no element
                    // had statusCode; the raw response text becomes the dialog message.
                    NativePlugin.I.showAlertDialog(string.Empty, response, null, LocalizationManager.I.getVal("confirm"));
                    showSubmitButton(true);
                });
            });
            submitSeq.Play();
        }
    }

    /// <summary>
    /// Swaps the controls by scale over 0.15 seconds: showing grows the button to 1 and shrinks the
    /// indicator to 0, and hiding does the reverse.
    /// </summary>
    Sequence showSubmitButton(bool show)
    {
        float animTime = 0.15f;
        Sequence seq = DOTween.Sequence();
        // Both objects stay active, so which one is visible depends only on its scale.
        this.loadingIndicator.gameObject.SetActive(true);
        this.submitButton.gameObject.SetActive(true);
        seq.Insert(0, this.submitButton.GetComponent<RectTransform>().DOScale(show ? Vector3.one : Vector3.zero, animTime));
        seq.Insert(0, this.loadingIndicator.GetComponent<RectTransform>().DOScale(show ? Vector3.zero : Vector3.one, animTime));
        // The button and title take on the new interactable state only once the animation
        // completes.
        seq.OnComplete(() =>
        {
            this.submitButton.interactable = show;
            this.txtFoodTitle.interactable = show;
        });
        return seq;
    }
}
