/*
 * Runs a registration panel whose scroll content slides in and out with DOTween, and whose Next
 * button checks every child field controller before the panel reports that it is done. While the
 * panel is enabled, refreshNextButton polls the cached fields once a second to turn Next on or
 * off. Clicking Next starts asynchronous validation of every field. The fields report back through
 * validationCallback, which adds up errors in shared counters. Once the last field has reported,
 * the loading state is cleared, and the panel fires its done event only if no field counted as an
 * error.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class RegisterSelfAssesmentPanelOne : BasePanelController {
	public ScrollRect scrollRect;
	public LoadingAnimation loadingIndicator;
	private CanvasGroup canvasGroup;
	public CustomButton nextButton;
	private bool validationHasError;
	private int validatedFieldCount;
	private RegisterBaseFieldController[] validatingFields;

	protected override void Awake() {
		base.Awake ();
		canvasGroup = GetComponent<CanvasGroup> ();
	}

	void OnEnable() {
		this.showLoadingIndicator (false);

		// The fields are cached here because InvokeRepeating starts at delay 0, so
		// refreshNextButton needs the array on its first tick.
		validatingFields = this.GetComponentsInChildren<RegisterBaseFieldController> ();

		// Repeats every second until OnDisable cancels it.
		InvokeRepeating ("refreshNextButton", 0, 1);
	}

	void OnDisable() {
		CancelInvoke ("refreshNextButton");
	}

	public override Sequence showPanel (BasePanelController fromPanel) {
		Sequence tSeq = DOTween.Sequence ();
		// The content starts one canvas width to the right when arriving from a
		// RegisterPanelController, otherwise to the left, and then slides to 0 over 0.2s.
		this.setObjectX (scrollRect.content.gameObject, fromPanel is RegisterPanelController ? canvasWidth : -canvasWidth);
		tSeq.Insert (0, scrollRect.content.DOAnchorPosX (0, 0.2f));

		return tSeq;
	}

	public override Sequence leavePanel(BasePanelController toPanel, bool isFoward) {
		Debug.Log ("register getting start show panel: " + canvasWidth);

		Sequence tSeq = DOTween.Sequence ();
		// Going forward slides the content out to the left (-canvasWidth), and going back slides
		// it out to the right.
		tSeq.Insert (0, scrollRect.content.DOAnchorPosX (!isFoward ? canvasWidth : -canvasWidth, 0.2f));

		return tSeq;
	}

	public void onNextButtonClicked() {
		this.validateFields();
	}

	public void validateFields() {
		// The fields are looked up again so that the total compared in validationCallback matches
		// the fields present at this moment.
		validatingFields = GetComponentsInChildren<RegisterBaseFieldController>();

		this.validationHasError = false;
		validatedFieldCount = 0;
		this.showLoadingIndicator (true);

		for (int i = 0; i < validatingFields.Length; i++) { 
			Debug.Log ("validating " + validatingFields [i].gameObject.name);
			validatingFields [i].validate (this.validationCallback);
		}
	}

	/// <summary>
	/// Called once for each field, in any order. A failing required field always counts as an
	/// error. A failing optional field counts only if its value is a non-empty string other than
	/// "0". For example, an optional field whose value is "0" and fails has its error flag hidden
	/// and adds no error.
	/// </summary>
	void validationCallback (RegisterBaseFieldController controller, bool isValid, string errMsg) {
		Debug.Log (("validation done: " + controller.gameObject.name + ": isValid: " + isValid));
		this.validatedFieldCount++;
		controller.showErrorFlag (!isValid, errMsg);

		if (controller.isRequired) {
			this.validationHasError |= !isValid;
		} else {
			if (controller.getValue () != null) {
				Debug.Log ("controller.getValue ().ToString (): " + controller.getValue ().ToString ());
					if (!string.IsNullOrEmpty (controller.getValue ().ToString ()) && controller.getValue ().ToString () != "0") {
						this.validationHasError |= !isValid;
					} else {
						controller.showErrorFlag (false, string.Empty);
					}

			} else {
				controller.showErrorFlag (false, string.Empty);
			}
		}


		// Only the last callback to arrive, the one that brings the count to the field total, ends
		// the loading state.
		if (this.validatedFieldCount == this.validatingFields.Length) {
			this.showLoadingIndicator (false);
			if (!this.validationHasError) {
				this.fireOnActionDoneEvent ();
			}
		}

	}

	void showLoadingIndicator(bool show) {
		Sequence seq = DOTween.Sequence ();
		// Turns off interaction with the whole panel while validation is running.
		this.canvasGroup.interactable = !show;
		this.loadingIndicator.gameObject.SetActive (show);
		// Shrinks the Next button to zero while loading and scales it back to full size
		// afterwards.
		seq.Insert (0, nextButton.GetComponent<RectTransform>().DOScale(show ? Vector3.zero : Vector3.one, 0.15f));
		seq.Play ();
	}

	/// <summary>
	/// The first field that fails disables Next and stops the check. A failure is an options field
	/// with nothing selected, or a required field that fails local validation.
	/// </summary>
	void refreshNextButton() {
		for (int i = 0; i < validatingFields.Length; i++) { 
			if (validatingFields [i] as RegisterOptionsFieldController != null) {
				RegisterOptionsFieldController tempf = (RegisterOptionsFieldController)validatingFields [i];
				if (!tempf.isSelectedOption ()) {
					nextButton.interactable = false;
					return;
				}
			}
			if (!validatingFields [i].localValidationSuccess () && validatingFields[i].isRequired) {
				nextButton.interactable = false;
				return;
			}
		}

		nextButton.interactable = true;
	}
}
