/*
 * Shows one food log's detail scene, taken from the static showingFoodLog, and lets the user
 * delete it or add a comment. Start hands that log to the history, comment and tags controllers,
 * so showingFoodLog must be set before the scene starts, and the delete and comment paths read it
 * again later. Deleting asks for confirmation through a native dialog and locks the canvas group
 * while it waits. It then calls FoodLogManager, and on success drops the log from the cache and
 * unloads the scene; on failure it restores the UI and shows the localized error. Sending a
 * comment locks the UI the same way and, on success, appends a locally built comment both to the
 * log and to the on-screen list.
 */
using DG.Tweening;
using AlreDex.Utils;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using TaldeDor;

public class FoodDetailSceneManager : BaseSceneManager
{    
	public 		 FoodLogHistoryUIController controller;
    public 		 FoodDetailCommentController commentController;
    public 		 FoodDetailTagsPanelController tagsPanelController;
    public		 InputField commentInputField;
	public		 CanvasGroup canvasGroup;
	public 		 CustomButton sendButton;
    [Space]
    public       LoadingAnimation deleteLoadingAnimation;
    public       LoadingAnimation loadingAnimation;

    /// <summary>
    /// Static, so it is shared across scenes; read in Start and again when deleting or commenting.
    /// </summary>
    public static FoodLog showingFoodLog = null;
    public static Color BackgroundColor = new Color(1,1,1,1);

    // Start is called before the first frame update
    protected override void Start()
    {
        base.Start();
        this.controller.foodLog = showingFoodLog;
        this.commentController.foodLog = showingFoodLog;
        this.tagsPanelController.foodLog = showingFoodLog;
        
        this.deleteLoadingAnimation.gameObject.SetActive(false);
        this.loadingAnimation.gameObject.SetActive(false);
    }

	protected override void onPanelActionDone()
	{
		base.onPanelActionDone ();
	}

	/// <summary>
	/// Closes the detail view by unloading FoodDetailScene asynchronously; the delete success path
	/// calls it too.
	/// </summary>
	public override void backClicked()
    {
        SceneManager.UnloadSceneAsync("FoodDetailScene");
    }

    public void deleteFoodLogButtonClicked()
    {
		// Stays blocked until the dialog callback or the delete result restores it, so a second
		// delete cannot be started meanwhile.
		this.canvasGroup.interactable = false;
        NativePlugin.I.showAlertDialog(string.Empty, LocalizationManager.I.getVal("areYouSureDeleteFoodLog"), LocalizationManager.I.getVal("cancel"), LocalizationManager.I.getVal("confirm"), (buttonClicked, isError) =>
        {
            Debug.Log("renvivel unity: " + buttonClicked + " clicked");
            // The callback reports the clicked button's label, so confirmation is detected by
            // comparing it with the same localized string passed as the confirm button.
            if (LocalizationManager.I.getVal("confirm").Equals(buttonClicked))
            {
                this.deleteLoadingAnimation.gameObject.SetActive(true);
				// Swaps the button's icon, a sibling named Image under the spinner's parent, for
				// the spinner; each failure path swaps them back.
				this.deleteLoadingAnimation.transform.parent.Find ("Image").gameObject.SetActive (false);
				FoodLogManager.I.deleteFoodLog(showingFoodLog.foodLogId, (deleteSuccess, errMsg) =>
                {
                    if (deleteSuccess)
                    {
                        // Removes the deleted log from FoodLogManager's cache before the scene is
                        // unloaded.
                        FoodLogManager.I.removeFoodLogFromCache(showingFoodLog, true);
                        this.backClicked();
                    }
                    else 
                    {
						this.canvasGroup.interactable = true;
						this.deleteLoadingAnimation.gameObject.SetActive (false);
						this.deleteLoadingAnimation.transform.parent.Find ("Image").gameObject.SetActive (true);
                        // errMsg is used as a localization key rather than shown as it is.
                        NativePlugin.I.showAlertDialog(string.Empty, LocalizationManager.I.getVal(errMsg), null, LocalizationManager.I.getVal("confirm"));
                    }
                });
            }
            else 
            {
                this.canvasGroup.interactable = true;
				this.deleteLoadingAnimation.gameObject.SetActive (false);
				this.deleteLoadingAnimation.transform.parent.Find ("Image").gameObject.SetActive (true);
            }
        });
    }

    public void sendButtonDidClick()
    {
        // Empty input is ignored; whitespace-only text is still sent.
        if (!string.IsNullOrEmpty(this.commentInputField.text))
        {
            this.submitFoodlogComments(this.commentInputField.text);
        }
    }

    public void submitFoodlogComments(string comments)
	{
		this.canvasGroup.interactable = false;
		this.sendButton.gameObject.SetActive (false);
		this.loadingAnimation.gameObject.SetActive (true);
		Debug.Log("renvivel submitting foodlog  (id: " + showingFoodLog.foodLogId + " ) comments: " + comments);
        FoodLogManager.I.submitFoodLogComment(showingFoodLog, comments, (success, msg) =>
        {
			// The UI is restored before success is checked, so both outcomes unlock it.
			this.canvasGroup.interactable = true;
			this.sendButton.gameObject.SetActive (true);
			this.loadingAnimation.gameObject.SetActive (false);
			Debug.Log("renvivel unity: " + msg + " clicked");
            if (success)
            {
                this.commentInputField.text = string.Empty;
                // Built locally instead of refetched; serviceAccount is the current user's, so
                // addComment picks the own-comment prefab for it.
                var comment = new FoodLog.Comment();
                comment.nickname = User.I.nickname;
                comment.comment = comments;
				comment.serviceAccount = User.I.serviceAccount;
                showingFoodLog.comments.Add(comment);
                this.commentController.addComment(comment);
                // Waits a frame, rebuilds the list layout and then scrolls it down to the new
                // comment.
                StartCoroutine(this.commentController.rebuildLayout());
            }
            else 
            {
				NativePlugin.I.showAlertDialog(string.Empty, LocalizationManager.I.getVal(msg), null, LocalizationManager.I.getVal("confirm"));
            }
        });
    }

    
}
