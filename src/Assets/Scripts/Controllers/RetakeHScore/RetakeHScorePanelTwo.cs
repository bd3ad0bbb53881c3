/*
 * Second step of retaking the score. It slides in after RetakeHScorePanelOne and runs the same
 * asynchronous validation, in which every child field reports back and the panel advances once all
 * have replied with no error. Two things differ from step one. The periodic next-button check
 * looks only at the local validation of required fields. After a successful run the loading state
 * stays on while fireOnActionDoneEvent runs.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using AlreDex.Utils;
using System.Collections.Generic;
using TaldeDor;
using BestHTTP.Authentication;

public class RetakeHScorePanelTwo : BasePanelController {
	public ScrollRect scrollRect;
	public LoadingAnimation loadingIndicator;
	private CanvasGroup canvasGroup;
	public Text errMsgText;
	public RetakeHScorePanelOne stepOnePanel;
	public CustomButton nextButton;
	bool isUploadedDeviceToken = false;
	bool reportLoaded = false;

	string username;
	Dictionary<string, object> submitParameter;

	private bool validationHasError = false;
	private int validatedFieldCount = 0;
	RegisterBaseFieldController[] validatingFields;

	protected override void Awake () {
		base.Awake();
		canvasGroup = GetComponent<CanvasGroup> ();
	}

	void OnEnable () {
		showLoadingIndicator (false);
		validatingFields = GetComponentsInChildren<RegisterBaseFieldController> ();
		InvokeRepeating ("refreshNextButton", 0.0f, 1.0f);
	}

	void OnDisable () {
		CancelInvoke ("refreshNextButton");
	}

	public override void OnDestroy () {
		base.OnDestroy ();
	}

	public override Sequence showPanel(BasePanelController fromPanel)
	{
		Sequence seq = DOTween.Sequence ();
		// The content starts to the right when arriving from step one and to the left otherwise,
		// then slides to 0 in 0.2s.
		setObjectX (scrollRect.content.gameObject, fromPanel is RetakeHScorePanelOne ? canvasWidth : -canvasWidth);
		seq.Insert (0.0f, scrollRect.content.DOAnchorPosX (0, 0.2f));
		return seq;
	}

	public override Sequence leavePanel(BasePanelController toPanel, bool isFoward){
		Debug.Log ("register getting start show panel: " + canvasWidth);

		Sequence seq = DOTween.Sequence ();
		seq.Insert (0.0f, scrollRect.content.DOAnchorPosX (isFoward ? -canvasWidth : canvasWidth, 0.2f));
		return seq;
	}


	public void onNextButtonClicked(){
		validateFields ();
	}


	public void validateFields(){
		// Re-read so the reply count matches the fields currently in the hierarchy.
		validatingFields = GetComponentsInChildren<RegisterBaseFieldController>();
		validationHasError = false;
		validatedFieldCount = 0;
		showLoadingIndicator (true);
		for (int i = 0; i < validatingFields.Length; i++) {
			Debug.Log ("validating " + validatingFields [i].gameObject.name);
			validatingFields [i].validate (validationCallback);
		}
	}

	void validationCallback(RegisterBaseFieldController controller, bool isValid, string errMsg){
		Debug.Log ("validation done: " + controller.gameObject.name + ": isValid: " + isValid);
		validatedFieldCount ++;
		controller.showErrorFlag(!isValid, errMsg);

		// Optional fields affect the result only when they hold a non-empty value; otherwise their
		// error flag is cleared.
		if (controller.isRequired) {
			validationHasError |= !isValid;
		} else if (controller.getValue () != null) {
			if (!string.IsNullOrEmpty (controller.getValue ().ToString ())) {
				validationHasError |= !isValid;
			} else {
				controller.showErrorFlag (false, string.Empty);
			}
		} else {
			controller.showErrorFlag (false, string.Empty);
		}

		// The indicator is hidden only when there are errors. On success, controls stay locked and
		// the button stays hidden while the next step takes over.
		if (validatedFieldCount == validatingFields.Length) {
			if (validationHasError) {
				showLoadingIndicator (false);
			} else {
				fireOnActionDoneEvent ();
			}
		}
	}


	/// <summary>
	/// Keeps ints and floats as JSON numbers and stores any other value as its string form.
	/// Example: 72 passed as an int becomes a number, while "72" stays a string.
	/// </summary>
	void addValue(JSONObject obj, string key, object value){
		if (value is int) {
			obj.AddField (key, (int)value);
		} else if (value is float) {
			obj.AddField (key, (float)value);
		} else {
			obj.AddField (key, value.ToString ());
		}
	}









	void showLoadingIndicator(bool show){
		Sequence seq = DOTween.Sequence ();
		// Disabling the CanvasGroup blocks input to every control in the panel while loading.
		canvasGroup.interactable = !show;
		loadingIndicator.gameObject.SetActive (show);

		// The next button scales to zero while loading and back to full size over 0.15s.
		seq.Insert(0.0f, nextButton.GetComponent<RectTransform>().DOScale(show ? Vector3.zero : Vector3.one, 0.15f));
		seq.Play ();
	}

	void refreshNextButton () {
		for (int i = 0; i < validatingFields.Length; i++) {
			// The first required field that fails its local check disables the button, and the
			// loop stops there.
			if (!validatingFields [i].localValidationSuccess () && validatingFields [i].isRequired) {
				nextButton.interactable = false;
				return;
			}
		}
		nextButton.interactable = true;
	}
}
