/*
 * Collects height, weight, waist and an ethnicity choice as the first step of retaking the score,
 * with the first three filled in from the current user when the panel is shown. Validation is
 * asynchronous. validateFields asks every child field to validate and passes validationCallback.
 * The callback counts the replies and advances with fireOnActionDoneEvent only when every field
 * has answered and none caused an error. While the panel is enabled, a one-second repeating timer
 * enables the next button only when all required fields pass their local checks and all option
 * fields have a selection.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class RetakeHScorePanelOne : BasePanelController {
	public ScrollRect scrollRect;
	public LoadingAnimation loadingIndicator;
	private CanvasGroup canvasGroup;


	public CustomButton nextButton;
	public RegisterBaseFieldController heightField;
	public RegisterBaseFieldController weightField;
	public RegisterBaseFieldController waistField;
	public RegisterOptionsFieldController ethnicityField;



	/// <summary>
	/// Shared across asynchronous callbacks and reset at the start of each validateFields run; the
	/// error flag only ever turns on within a run.
	/// </summary>
	private bool validationHasError = false;
	private int validatedFieldCount = 0;
	RegisterBaseFieldController[] validatingFields;


	protected override void Awake () {
		base.Awake();
		canvasGroup = GetComponent<CanvasGroup> ();
	}

	void OnEnable () {
		showLoadingIndicator (false);
		// Cached here because refreshNextButton starts at once and reads this array.
		validatingFields = GetComponentsInChildren<RegisterBaseFieldController>();
		// Called by method name with no initial delay and then every second until OnDisable
		// cancels it.
		InvokeRepeating ("refreshNextButton", 0.0f, 1.0f);
	}

	void OnDisable () {
		CancelInvoke ("refreshNextButton");
	}

	public override Sequence showPanel(BasePanelController fromPanel)
	{
		fillInForm();
		Sequence seq = DOTween.Sequence ();
		// Coming from RegisterPanelController, the content starts one canvas width to the right;
		// from any other panel it starts to the left. It then slides to 0 in 0.2s. With
		// canvasWidth 1080 it goes from 1080 to 0.
		setObjectX (scrollRect.content.gameObject, fromPanel is RegisterPanelController ? canvasWidth : -canvasWidth);
		seq.Insert (0.0f, scrollRect.content.DOAnchorPosX (0, 0.2f));
		return seq;
	}

	public override Sequence leavePanel(BasePanelController toPanel, bool isFoward){
		Debug.Log ("register getting start show panel: " + canvasWidth);

		Sequence seq = DOTween.Sequence ();
		// Moving forward pushes the content off to the left, and moving back pushes it to the
		// right.
		seq.Insert (0.0f, scrollRect.content.DOAnchorPosX (isFoward ? -canvasWidth : canvasWidth, 0.2f));
		return seq;
	}


	public void onNextButtonClicked(){
		validateFields ();
	}


	public void validateFields(){
		// Fetched again so the reply count is compared against the fields present now.
		validatingFields = GetComponentsInChildren<RegisterBaseFieldController>();
		validationHasError = false;
		validatedFieldCount = 0;
		// Locks input until the last callback arrives.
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

		// A required field blocks on any failure. An optional field blocks only when it has a
		// non-empty value. Otherwise the error flag shown above is cleared. Example: an optional
		// field that is empty and invalid gets no flag and adds no error.
		if (controller.isRequired) {
			validationHasError |= !isValid;
		} else if (controller.getValue () != null) {
			Debug.Log ("controller.getValue ().ToString (): " + controller.getValue ().ToString ());
			if (!string.IsNullOrEmpty (controller.getValue ().ToString ())) {
				validationHasError |= !isValid;
			} else {
				controller.showErrorFlag (false, string.Empty);
			}
		} else {
			controller.showErrorFlag (false, string.Empty);
		}

		// The loading state ends only after every field has replied.
		if (validatedFieldCount == validatingFields.Length) {
			showLoadingIndicator (false);
			if (!validationHasError) {
				fireOnActionDoneEvent ();
			}
		}
	}



	void showLoadingIndicator(bool show){
		Sequence seq = DOTween.Sequence ();
		// Turning off the CanvasGroup disables every control under this panel at once.
		canvasGroup.interactable = !show;
		loadingIndicator.gameObject.SetActive (show);
		// The next button shrinks to zero while loading and grows back to full size over 0.15s.
		seq.Insert(0.0f, nextButton.GetComponent<RectTransform>().DOScale(show ? Vector3.zero : Vector3.one, 0.15f));
		seq.Play ();
	}

	void refreshNextButton () {
		for (int i = 0; i < validatingFields.Length; i++) {
			// Option fields need a selection even when they are not required.
			if (validatingFields [i] is RegisterOptionsFieldController) {
				RegisterOptionsFieldController optionField = (RegisterOptionsFieldController)validatingFields [i];
				if (!optionField.isSelectedOption ()) {
					nextButton.interactable = false;
					return;
				}
			}

			if (!validatingFields [i].localValidationSuccess () && validatingFields [i].isRequired) {
				nextButton.interactable = false;
				return;
			}
		}
		nextButton.interactable = true;
	}

	void fillInForm(){
		heightField.setValue(User.I.height);
		Debug.Log("User.I.weight: " + User.I.weight);
		weightField.setValue(User.I.weight);
		waistField.setValue(User.I.waistCircumference);
	}





}
