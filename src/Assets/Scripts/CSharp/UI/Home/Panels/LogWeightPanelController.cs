/*
 * Drives a weight-entry overlay. On each enable it resets, slides in the log button, fades in a
 * blocker and tips, and shows a custom number pad whose string is trimmed as it is typed. The
 * pad's OK and the log button both send a parsed weight to the scale panel controller with a
 * loading indicator showing. The done panel appears on success, and when it hides, it closes the
 * pad and the overlay. Hiding fades everything out and deactivates the object.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using TaldeDor;
using DG.Tweening;
using UnityEngine.UI.Extensions;
using AlreDex;

public class LogWeightPanelController : BasePanelController {

	public CanvasGroup blockerCanvas;
	public ScalePanelController scalePanelController;
	public InputField weightInputField;
	public Text weightUnitText;
	public Text gainPointTips;
	public CustomButton logWeightBtn;

	public CustomNumberPad customNumberPad;

	public LoadingAnimation loadingIndicator;
	public DoneSuccessPanel donePanel;
	public float logWeightBtnMinY = -800f;
	public float maxWeight = 300f;
	public int digitNumberAfterDecimal = 2;
	/// <summary>
	/// Set on the first OnEnable and never cleared.
	/// </summary>
	bool numberPadHandlersAdded;

	protected override void Awake () {
		base.Awake ();
		loadingIndicator.gameObject.SetActive (false);
	}
	protected override void Start () {
		base.Start ();
		// Subscribed in Start, so it is added once per component.
		donePanel.onPanelDidHide += () => {
			customNumberPad.hide ();
			didClickCancelButton ();
		};
	}

	void OnEnable () {
		showPanel (null);
		customNumberPad.gameObject.SetActive (true);
		// the pad's handlers once, however often the panel opens
		if (numberPadHandlersAdded) return;
		numberPadHandlersAdded = true;
		customNumberPad.onCustomNumberPadOkPressed += () => {
			didClickChangeButton ();
		};

		// Runs after each change to the pad string and undoes the last key with backSpacePressed
		// when the new string breaks a rule; strings that fail to parse are left as they are.
		customNumberPad.onCustomNumberNumberStringUpdated += (theString) => {
			float weight = 0f;
			if (float.TryParse(theString, out weight)) {
				if (theString.Contains (".")) {
					int dotIndex = theString.IndexOf (".");
					// With digitNumberAfterDecimal 2, "72.345" has length 6 and the dot at 2; 6 −
					// 2 = 4 > 3, so it falls back to "72.34".
					if (theString.Length - dotIndex > digitNumberAfterDecimal + 1) {
						customNumberPad.backSpacePressed ();
					}
					else if (theString.Length - dotIndex == digitNumberAfterDecimal +1) {
						// A zero with all allowed decimals, such as "0.00", loses its last digit.
						if (weight == 0) {
							customNumberPad.backSpacePressed ();
						}
					}
				} else {
					// The cap applies only to strings without a dot; with maxWeight 300, typing
					// "301" falls back to "30".
					if (weight > maxWeight) {
						customNumberPad.backSpacePressed ();
					} 
				}
					

			}
		};
	}
	private void resetPanel () {
		loadingIndicator.gameObject.SetActive (false);
		weightUnitText.text = Helper.getSelectedWeightUnitLocalizedText ();
		// The button is parked far below the view so showPanel can slide it up to
		// logWeightBtnMinY.
		setObjectY (logWeightBtn.gameObject, -1920);
		blockerCanvas.alpha = 0;
		weightInputField.text = string.Empty;
		setAlpha (gainPointTips, 0);
	}


	public override Sequence showPanel (BasePanelController fromPanel) {

		donePanel.gameObject.SetActive (false);
		resetPanel ();
		Sequence seq = DOTween.Sequence ();
		float animationTime = 0.3f;

		// All three tweens start at time 0 and run in parallel for 0.3 s.
		seq.Insert (0, blockerCanvas.DOFade (1f, animationTime));
		seq.Insert (0, logWeightBtn.GetComponent<RectTransform> ().DOAnchorPosY (logWeightBtnMinY, animationTime));
		seq.Insert (0, gainPointTips.DOFade (1f, animationTime));

		return seq;

	}
	public override Sequence leavePanel (BasePanelController toPanel, bool isForward) {
		
		return hidePanelAnimation ();
	}
	private Sequence hidePanelAnimation () {
		Debug.Log ("log weight panel controller hidePanelAnimation");
		Sequence seq = DOTween.Sequence ();
		float animationTime = 0.3f;

		seq.Insert (0, blockerCanvas.DOFade (0, animationTime));
		seq.Insert (0, logWeightBtn.GetComponent<RectTransform> ().DOAnchorPosY (1920f, animationTime));
		seq.Insert (0, gainPointTips.DOFade (0, animationTime));
		seq.SetEase (Ease.OutElastic);
		// Deactivating the object means the next opening goes through OnEnable and resetPanel
		// again.
		seq.OnComplete (() => {
			gameObject.SetActive (false);
		});
		return seq;
	}

	public void didClickCancelButton () {
		Sequence seq = hidePanelAnimation ();
		seq.Play ();
	}

	public void didClickChangeButton () {
		float weight = 0f;
		if (float.TryParse (weightInputField.text, out weight)) {
			// This range is fixed and separate from maxWeight; a parsed value outside it does
			// nothing, with no shake.
			if (weight > 0 && weight < 450) {
				loadingIndicator.gameObject.SetActive (true);
				logWeightBtn.gameObject.SetActive (false);
				customNumberPad.gameObject.SetActive (false);
				// The callback brings the button back but leaves the pad hidden; on failure only
				// the loading indicator is removed.
				scalePanelController.logWeight (weight, (bool success) => {
					loadingIndicator.gameObject.SetActive (false);
					logWeightBtn.gameObject.SetActive (true);
					if (success) {
						donePanel.gameObject.SetActive (true);
						NativePlugin.I.track ("weight_logged");
					}
				});
			}
		} else {
			
			// Text that fails to parse, for example an empty field, shakes the field sideways and
			// then reopens the pad on it.
			float animTime = 0.3f;
			Sequence seq = DOTween.Sequence ();
			seq.Insert (0f, weightInputField.gameObject.GetComponent<RectTransform> ().DOShakeAnchorPos (animTime, new Vector2 (50f, 0), 10, 0, false, true));
			seq.SetEase (Ease.OutElastic);
			seq.OnComplete (() => {
				customNumberPad.Show (weightInputField);
			});
			seq.Play ();
		}

	}
}
