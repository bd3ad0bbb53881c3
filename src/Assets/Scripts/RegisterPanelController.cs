/*
 * Runs a registration form panel. The Next button starts asynchronous validation of every child
 * field and counts the callbacks until all fields have answered. Users aged 18 or over are then
 * handed on through fireOnActionDoneEvent, and younger users have the form posted to the Account
 * endpoint. A repeating timer enables Next only while every required field passes its local check.
 * After a post that returns status 151, it logs in with the submitted account and pwd, then
 * follows the login and lab report events it subscribes to while enabled until it shows the last
 * panel.
 */
using System;
using System.Collections.Generic;
using AlreDex;
using AlreDex.Utils;
using AlreDex.Model;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using DG.Tweening;
using TaldeDor;

[RequireComponent(typeof(CanvasGroup))]
public class RegisterPanelController : BasePanelController {

	public ScrollRect scrollRect;
	public RegisterDOBUIController dob;
	public LoadingAnimation loadingIndicator;
	private CanvasGroup canvasGroup;
	public CustomButton nextButton;
	private bool isPanelMovedForKeyboard;
	private InputField lastListeningInputField;

	/// <summary>
	/// State for one validation round: validateFields resets it and validationCallback updates it
	/// as each field reports back.
	/// </summary>
	private bool validationHasError;
	private int validatedFieldCount;
	private RegisterBaseFieldController[] validatingFields;
	/// <summary>
	/// Flat form built for the under-18 post; formPostHandler reads account and pwd back from it.
	/// </summary>
	private Dictionary<string, object> submitParameter;

	protected override void Awake() {
		base.Awake ();
		canvasGroup = GetComponent<CanvasGroup> ();
	}

	void Start() {
		showLoadingIndicator (false);
		// The field list is fixed here; validateFields and refreshNextButton both walk this array.
		validatingFields = GetComponentsInChildren<RegisterBaseFieldController> ();
	}

	void OnEnable() {
		// Polls once a second, starting immediately, so the Next button follows local validity
		// without per-field change events.
		InvokeRepeating ("refreshNextButton", 0, 1);
		// Removing the handlers before adding them keeps one handler per event even when the panel
		// is enabled repeatedly.
		UserManager.I.UserDidLogin -= handleUserDidLogin;
		UserManager.I.UserLabReportDidUpdated -= handleLabReportLoaded;
		UserManager.I.UserDidLogin += handleUserDidLogin;
		UserManager.I.UserLabReportDidUpdated += handleLabReportLoaded;
	}

	void OnDisable() {
		CancelInvoke ("refreshNextButton");
		UserManager.I.UserDidLogin -= handleUserDidLogin;
		UserManager.I.UserLabReportDidUpdated -= handleLabReportLoaded;
	}

	void checkPanel() {
		if (this.isPanelMovedForKeyboard) {
			this.isPanelMovedForKeyboard = false;
			RectTransform panel = transform.parent.GetComponent<RectTransform> ();

			panel.DOAnchorPosY (-300, 0.3f);
		}
	}

	public override Sequence showPanel (BasePanelController fromPanel) {
		Debug.Log ("register getting start show panel: " + canvasWidth);

		Sequence tSeq = DOTween.Sequence ();
		// Content starts one canvas width to the left when arriving from another panel and to the
		// right otherwise, then slides to 0.
		this.setObjectX (scrollRect.content.gameObject, fromPanel != null ? -canvasWidth : canvasWidth);
		tSeq.Insert (0, scrollRect.content.DOAnchorPosX (0, 0.2f));

		return tSeq;
	}

	public override Sequence leavePanel(BasePanelController toPanel, bool isFoward) {
		Debug.Log ("register getting start show panel: " + canvasWidth);

		Sequence tSeq = DOTween.Sequence ();
		// Slides right when going back and left when going forward; once done, the scroll resets
		// to the top so the form reopens at its first field.
		tSeq.Insert (0, scrollRect.content.DOAnchorPosX (!isFoward ? canvasWidth : -canvasWidth, 0.2f)).OnComplete(()=> {
			scrollRect.verticalNormalizedPosition = 1;
		});

		return tSeq;
	}

	public void onNextButtonClicked() {
		this.validateFields();
	}

	public void validateFields() {
		this.validationHasError = false;
		validatedFieldCount = 0;
		this.showLoadingIndicator (true);

		// Fields may answer later, so completion is found by counting callbacks rather than by the
		// end of this loop.
		for (int i = 0; i < validatingFields.Length; i++) { 
			Debug.Log ("validating " + validatingFields [i].gameObject.name);
			validatingFields [i].showErrorFlag (false, null);
			validatingFields [i].validate (this.validationCallback);
		}
	}
		
	void validationCallback (RegisterBaseFieldController controller, bool isValid, string errMsg) {
		Debug.Log ("validation done: " + controller.gameObject.name + ": isValid: " + isValid);

		this.validatedFieldCount++;
		controller.showErrorFlag (!isValid, errMsg);

		// A failure on an optional field counts only when that field holds a non-empty value; an
		// empty optional field has its error flag cleared instead.
		if (controller.isRequired) {
			this.validationHasError |= !isValid;
		} else {
			if (controller.getValue () != null) {
				if(!String.IsNullOrEmpty(controller.getValue().ToString())) {
					this.validationHasError |= !isValid;
				} else {
					controller.showErrorFlag (false, String.Empty);
				}

			} else {
				controller.showErrorFlag (false, String.Empty);
			}
		}


		// Decides only once the count reaches the field total, so each field must report exactly
		// once.
		if (this.validatedFieldCount == this.validatingFields.Length) {
			if (!this.validationHasError) {
				DateTime today = DateTime.Today;
				// Age in whole years, for example born in June of year Y and today in May of Y+18:
				// 18, then minus 1 because the birthday has not yet come, gives 17.
				int age = today.Year - dob.selectedDate.Year;
				if (dob.selectedDate > today.AddYears (-age)) age--;
				if (age >= 18) {
					this.showLoadingIndicator (false);
					this.fireOnActionDoneEvent ();
				} else {
					this.submitFormForUnder18User ();
				}

			} else {
				this.showLoadingIndicator (false);
				// After any error, the form returns to its top.
				this.scrollRect.verticalNormalizedPosition = 1;
			}
		}

	}

	void showLoadingIndicator(bool show) {
		Sequence seq = DOTween.Sequence ();
		// While loading, input to the whole panel is blocked and Next shrinks to zero scale;
		// hiding reverses both.
		this.canvasGroup.interactable = !show;
		this.loadingIndicator.gameObject.SetActive (show);
		seq.Insert (0, nextButton.GetComponent<RectTransform>().DOScale(show ? Vector3.zero : Vector3.one, 0.15f));
		seq.Play ();
	}

	void refreshNextButton() {
		for (int i = 0; i < validatingFields.Length; i++) { 
			// Only required fields gate the button; an optional field that fails its local check
			// leaves it enabled.
			if (!validatingFields [i].localValidationSuccess () && validatingFields[i].isRequired) {
				nextButton.interactable = false;
				return;
			}
		}

		nextButton.interactable = true;
	}

	public void submitFormForUnder18User() {
		Dictionary<string, JSONObject> formatedKeyVals = new Dictionary<string, JSONObject> ();
		submitParameter = new Dictionary<string, object> ();

		RegisterBaseFieldController[] validatingFields = GetComponentsInChildren<RegisterBaseFieldController>();

		foreach (RegisterBaseFieldController f in validatingFields) {
			// A dotted name groups fields: the trimmed, lower-cased part before the dot becomes
			// one top-level key holding a JSON object, so contact.phone and contact.email share
			// one contact entry; only the first two segments are used.
			if (f.fieldName.Contains ("."))
			{
				string[] keys = f.fieldName.Split ('.');

				string fieldKey1 = keys [0].Trim ().ToLower ();

				if (!formatedKeyVals.ContainsKey (fieldKey1)) {
					formatedKeyVals.Add (fieldKey1, new JSONObject ());
				}

				addValue (formatedKeyVals[fieldKey1], keys[1], f.getValue ());
			} else {
				// Undotted fields are sent as strings; Add throws if two fields share a name or a
				// name equals a grouped key.
				submitParameter.Add (f.fieldName, Convert.ToString (f.getValue ()));
			}
		}
		foreach (string key in formatedKeyVals.Keys) {
			submitParameter.Add(key, formatedKeyVals[key].ToString ());
		}

		submitParameter.Add ("sender", "android");
		submitParameter.Add ("product", Singleton<SystemConfigManager>.I.currentConfiguration.productCode);

		// Logs only the keys, with values masked.
		foreach (string key in submitParameter.Keys) {
			Debug.Log (key + " => ***");
		}

		// The result arrives in formPostHandler.
		Singleton<API>.I.postRequest (this.formPostHandler, "Account", submitParameter, APIHost.Register, null);
	}

	void addValue(JSONObject obj, string key, object value) {
		// Ints and floats keep a numeric JSON type; anything else, null included, goes through
		// Convert.ToString, which turns null into an empty string.
		if (value is int) {
			obj.AddField (key, (int)value);
		} else if (value is float) {
			obj.AddField (key, (float)value);
		} else {
			obj.AddField (key, Convert.ToString (value));
		}
	}

	/// <summary>
	/// Account name from the last successful post, copied into User.I once login completes.
	/// </summary>
	private string username;

	void formPostHandler (bool success, string response) {
		Debug.Log ("response: " + response);
		try {
			BaseResponse res = JsonUtility.FromJson<BaseResponse> (response);
			if (success) {

				NativePlugin.I.track ("registered_on_mobile", null);

				// Expects fields named account and pwd; a missing key throws into the catch, which
				// only hides the loading indicator.
				this.username = this.submitParameter["account"].ToString ();

				// Status 151 starts a login and returns with the indicator still shown; any other
				// status shows the localized status message.
				if (res.statusCode == 151) {
					UserManager.I.Login (this.username, this.submitParameter["pwd"].ToString());
					return;
				} else {
					this.showLoadingIndicator (false);
					NativePlugin.I.showAlertDialog (String.Empty, Singleton<LocalizationManager>.I.getVal (res.statusMessage), null, Singleton<LocalizationManager>.I.getVal ("confirm"), null);
				}
			} else {
				NativePlugin.I.showAlertDialog (String.Empty, Singleton<LocalizationManager>.I.getVal (res.statusMessage), null, Singleton<LocalizationManager>.I.getVal ("confirm"), null);
				this.showLoadingIndicator (false);
			}
		} catch (Exception) {
			this.showLoadingIndicator (false);
		}

		this.showLoadingIndicator (false);
	}

	void handleUserDidLogin (bool arg1, string arg2) {
		// Both arguments are ignored; loading the lab report continues the chain to
		// handleLabReportLoaded.
		User.I.username = this.username;
		UserManager.I.loadLabReportStatus ();
	}

	void handleLabReportLoaded(bool isSuccess, string errMsg) {
		if (isSuccess) {
			this.showLoadingIndicator (false);
			// Shows the last panel in ControllingSceneManager's list.
			ControllingSceneManager.showPanel (ControllingSceneManager.panelControllers.Count - 1);
		} else {
			NativePlugin.I.showAlertDialog (String.Empty, Singleton<LocalizationManager>.I.getVal ("registerSuccessWithError") + " " + errMsg,
				Singleton<LocalizationManager>.I.getVal ("loginAgain"), Singleton<LocalizationManager>.I.getVal ("retry"),
				(buttonPressed, dummy) => {
					// The dialog reports the pressed button's label, so it is matched against the
					// localized loginAgain text; any other button retries the lab report load.
					if (Singleton<LocalizationManager>.I.getVal ("loginAgain").Equals(buttonPressed)) {
						UserManager.I.logout();
						SceneManager.LoadSceneAsync("LoginScene");
					} else {
						this.showLoadingIndicator(true);
						UserManager.I.loadLabReportStatus();
					}
				});
		}
	}
}
