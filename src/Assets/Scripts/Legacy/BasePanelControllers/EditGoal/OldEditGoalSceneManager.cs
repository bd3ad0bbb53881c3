/*
 * Hosts the edit-goal screen. It slides in either the lose-weight or the live-healthier panel
 * based on the stored goal type, lets the two buttons switch between them, and submits goal data
 * through UserManager. The result comes back through the UserProfileDidUpdateGoalData event, which
 * is subscribed in Start and removed in OnDestroy. On success it shows the success panel; on
 * failure it shows a dialog that offers to go home or to retry with the last submitted data.
 */
using UnityEngine;
using DG.Tweening;

public class OldEditGoalSceneManager : BaseSceneManager
{
    public CanvasGroup loseWeightButtonCanvas;
    public CanvasGroup liveHealthierButtonCanvas;
	public GameObject loseWeightPanel;
	public GameObject liveHealthierPanel;
    bool isLoseWeightSelected;
    public RectTransform canvas;
    UserGoalData _goalData;
	public DoneSuccessPanel successPanel;

    /// <summary>
    /// Read on each use, so panel offsets follow the canvas's current width.
    /// </summary>
    float canvasWidth
    {
        get
        {
            return canvas.rect.width;
        }
    }

    // Use this for initialization
    protected override void Start()
    {
        base.Start();
        successPanel.gameObject.SetActive(false);
		UserManager.I.UserProfileDidUpdateGoalData += UserProfileDidUpdateGoalData;

        if(User.I.goalData != null){
            isLoseWeightSelected = User.I.goalData.isLoseWeight;   
        }
        loseWeightButtonCanvas.alpha = 0.5f;
        liveHealthierButtonCanvas.alpha = 0.5f;
        // Both panels start one canvas width to the right before the selected one is slid in.
        resetGoalPanelPos();
        showGoalPanel();
    }

    private void OnDestroy()
    {
		UserManager.I.UserProfileDidUpdateGoalData -= UserProfileDidUpdateGoalData;
    }

	private void UserProfileDidUpdateGoalData(bool success, string msg){
        if(success){
            Debug.Log("UserProfileDidUpdateGoalData success");
            successPanel.gameObject.SetActive(true);
		}
		else {
			TaldeDor.NativePlugin.I.showAlertDialog(string.Empty, LocalizationManager.I.getVal(msg), 
			                                                   LocalizationManager.I.getVal("backToHome"), LocalizationManager.I.getVal("retry"), (buttonClicked, isError)=>{
				if(LocalizationManager.I.getVal("backToHome").Equals(buttonClicked)){
					didClickBackButton();
				}
				else if(LocalizationManager.I.getVal("retry").Equals(buttonClicked) && _goalData != null){
					updateUserGoalData(_goalData);
				}	
			});
		}
	}

    protected void setObjectX(GameObject obj, float x){
		Vector2 anchoredPosition = obj.GetComponent<RectTransform>().anchoredPosition;
        anchoredPosition.x = x;
		obj.GetComponent<RectTransform>().anchoredPosition = anchoredPosition;
	}

	public void didClickBackButton()
    {
		base.backClicked();
    }

    void resetGoalPanelPos(){
        setObjectX(loseWeightPanel, canvasWidth);
        setObjectX(liveHealthierPanel, canvasWidth);
    }


    void showGoalPanel(){
        GameObject showPanel = isLoseWeightSelected ? loseWeightPanel : liveHealthierPanel;
        GameObject hidePanel = isLoseWeightSelected ? liveHealthierPanel : loseWeightPanel;
        loseWeightButtonCanvas.alpha = isLoseWeightSelected ? 1.0f : 0.5f;
        liveHealthierButtonCanvas.alpha = isLoseWeightSelected ? 0.5f : 1.0f;
        // The shown panel starts on the right when lose weight is selected and on the left
        // otherwise. Over 0.3 seconds it moves to 0 while the other panel moves off the opposite
        // side.
        setObjectX(showPanel, isLoseWeightSelected ? canvasWidth : -canvasWidth);

        Sequence seq = DOTween.Sequence();
        seq.Insert(0.0f, showPanel.GetComponent<RectTransform>().DOAnchorPosX(0, 0.3f));
        seq.Insert(0.0f, hidePanel.GetComponent<RectTransform>().DOAnchorPosX( isLoseWeightSelected ? -canvasWidth : canvasWidth, 0.3f));
        seq.Play();
    }

    public void didClickLoseWeightButton(){
        // Reselecting the active type does nothing, so the slide does not replay.
        if (isLoseWeightSelected){
            return;
        }
        isLoseWeightSelected = true;
        showGoalPanel();
    }

    public void didClickLiveHealthierButton(){
        if(!isLoseWeightSelected){
            return;
        }
        isLoseWeightSelected = false;
        showGoalPanel();
    }

    void setFieldByUserGoalData(){
	}

    public void updateUserGoalData(UserGoalData goalData){
		// Cached so a failed update can be retried from the dialog; the outcome arrives through
		// the event rather than through the null callback.
		_goalData = goalData;
		UserManager.I.updateUserGoalData(goalData, null);
	}
}
