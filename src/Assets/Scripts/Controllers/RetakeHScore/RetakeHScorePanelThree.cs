/*
 * Third step of a score retake form. On the next button, each child field validates
 * asynchronously, and the last callback either stops the loading state or starts submission.
 * Submission gathers field values from steps one and two and this panel, fetches a JWT, then posts
 * them to "HScore", retrying up to twice on a non-200 status. A successful post requests the score
 * history; when it loads, the height, weight and waist values are saved to the user profile and
 * the panel reports its action done. The fields retryCount, submitParameter and jwt carry state
 * across these asynchronous steps.
 */
using System;
using System.Collections.Generic;
using BestHTTP.Authentication;
using DG.Tweening;
using AlreDex;
using AlreDex.Utils;
using AlreDex.Model;
using TaldeDor;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

[Serializable]
public class OrderConfirmResp{
	public int statusCode;
	public string statusMessage;
	public string Order_ID;
}


[Serializable]
public class ExchangeJWTResp{
	public int statusCode;
	public string statusMessage;
	public string jwt;
}

public class RetakeHScorePanelThree : BasePanelController {
	RetakeHScoreSceneManager _manager;
	public ScrollRect scrollRect;
	public LoadingAnimation loadingIndicator;
	private CanvasGroup canvasGroup;
	public Text errMsgText;
	public RetakeHScorePanelOne stepOnePanel;
	public RetakeHScorePanelTwo stepTwoPanel;

	public CustomButton nextButton;
	bool isUploadedDeviceToken = false;
	bool reportLoaded = false;

	string username;

	public RegisterInputRangeController heightField;
	public RegisterInputFieldController weightField;
	public RegisterInputFieldController waistField;

	private bool validationHasError = false;
	/// <summary>
	/// Counts validation callbacks received in the current round; compared against
	/// validatingFields.Length to detect the last one.
	/// </summary>
	private int validatedFieldCount = 0;
	RegisterBaseFieldController[] validatingFields;

	public override void init (BaseSceneManager manager) {
		base.init (manager);
		_manager = (RetakeHScoreSceneManager)manager;
	}

	protected override void Awake () {
		base.Awake();
		canvasGroup = GetComponent<CanvasGroup> ();
		// Subscribed in Awake and removed in OnDestroy, so the handlers stay attached while the
		// panel is disabled.
		HScoreManager.I.HScoreHistoryDidLoaded += HScoreManager_I_HScoreHistoryDidLoaded;
		HScoreManager.I.HScoreHistoryLoadFail += HScoreManager_I_HScoreHistoryLoadFail;
	}

	void HScoreManager_I_HScoreHistoryLoadFail () {
		errMsgText.text = LocalizationManager.I.getVal ("hScoreTimeoutErrorMessage");
		showLoadingIndicator (false);
	}

	/// <summary>
	/// The loaded list itself is ignored; history arriving is the signal to save the measurements,
	/// and only a successful save advances the flow.
	/// </summary>
	void HScoreManager_I_HScoreHistoryDidLoaded (List<HScoreHistory> obj) {
		UserManager.I
			.updateUserInfo (User.I.lastname, User.I.firstname, User.I.gender, User.I.birthday, User.I.phone,
							(float)heightField.getValue (), (float)weightField.getValue (), (float)waistField.getValue (), (success, response) =>
							{
								try{
									if(success){
										fireOnActionDoneEvent ();
									}else{
										errMsgText.text = LocalizationManager.I.getVal (response);
										showLoadingIndicator (false);
									}

								}catch(Exception e){
									errMsgText.text = AlreDex.Utils.Singleton<LocalizationManager>.I.getVal (e.Message);
									showLoadingIndicator (false);
								}
							});
	}

	void dataDidUpdate(bool success, string response){
		try{
			if(success){
				fireOnActionDoneEvent ();
			}else{
				errMsgText.text = LocalizationManager.I.getVal (response);
				showLoadingIndicator (false);
			}

		}catch(Exception e){
			errMsgText.text = AlreDex.Utils.Singleton<LocalizationManager>.I.getVal (e.Message);
			showLoadingIndicator (false);
		}
	}

	void OnEnable () {
		showLoadingIndicator (false);
		validatingFields = GetComponentsInChildren<RegisterBaseFieldController> ();
		// Starts immediately and repeats every second until OnDisable or submission cancels it.
		InvokeRepeating ("refreshNextButton", 0.0f, 1.0f);
	}

	void OnDisable () {
		CancelInvoke ("refreshNextButton");
	}

	public override void OnDestroy () {
		base.OnDestroy ();
		HScoreManager.I.HScoreHistoryDidLoaded -= HScoreManager_I_HScoreHistoryDidLoaded;
		HScoreManager.I.HScoreHistoryLoadFail -= HScoreManager_I_HScoreHistoryLoadFail;
	}


	void checkUserStatusToNextScene () {
		if (reportLoaded && isUploadedDeviceToken) {
			fireOnActionDoneEvent ();
		}
	}


	public override Sequence showPanel(BasePanelController fromPanel)
	{
		Sequence seq = DOTween.Sequence ();
		// Content starts one canvas width to the right when coming from step two, to the left
		// otherwise, then slides to 0 in 0.2 seconds.
		setObjectX (scrollRect.content.gameObject, fromPanel is RetakeHScorePanelTwo ? canvasWidth : -canvasWidth);
		seq.Insert (0.0f, scrollRect.content.DOAnchorPosX (0, 0.2f));
		return seq;
	}

	public override Sequence leavePanel(BasePanelController toPanel, bool isFoward){
		Debug.Log ("register getting start show panel: " + canvasWidth);

		Sequence seq = DOTween.Sequence ();
		// Moving forward slides the content off to the left, moving back slides it to the right.
		seq.Insert (0.0f, scrollRect.content.DOAnchorPosX (isFoward ? -canvasWidth : canvasWidth, 0.2f));
		return seq;
	}


	public void onNextButtonClicked(){
		validateFields ();
	}


	public void validateFields(){
		// Fetched again so the count matches exactly the fields asked to validate; each must call
		// back once for the round to finish.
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

		// Required fields always count their result; optional fields count only when they hold a
		// non-empty value, otherwise their error flag is cleared.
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

		if (validatedFieldCount == validatingFields.Length) {
			if (validationHasError) {
				showLoadingIndicator (false);
			} else {
				submitHScore ();
			}
		}
	}


	int retryCount = 0;
	Dictionary<string, object> submitParameter;
	/// <summary>
	/// The three passes are identical. A dotted name such as "Body.Height" groups under the
	/// lower-cased prefix "body" as field "Height" of one JSONObject, sent later as a single string
	/// parameter. Only the first two segments are used, so "a.b.c" stores under "a" as "b". Plain
	/// names go straight into submitParameter, where a name repeated across panels makes
	/// Dictionary.Add throw.
	/// </summary>
	void submitHScore(){
		retryCount = 0;
		Dictionary<string, JSONObject> jsonValues = new Dictionary<string, JSONObject>();
		submitParameter = new Dictionary<string, object> ();
		// Passing true includes inactive children, since the earlier step panels may be hidden;
		// this panel's own pass uses the default and takes active children only.
		RegisterBaseFieldController[] controllers = stepOnePanel.GetComponentsInChildren<RegisterBaseFieldController> (true);
		foreach (RegisterBaseFieldController controller in controllers) {
			if (controller.fieldName.Contains (".")) {
				string[] fieldKeys = controller.fieldName.Split (new char[]{ '.' });
				string key = fieldKeys [0].Trim ().ToLower ();
				if (!jsonValues.ContainsKey (key)) {
					jsonValues.Add (key, new JSONObject ());
				}

				addValue (jsonValues [key], fieldKeys [1], controller.getValue ());

			} else {
				submitParameter.Add (controller.fieldName, Convert.ToString (controller.getValue ()));
			}
		}

		controllers = stepTwoPanel.GetComponentsInChildren<RegisterBaseFieldController> (true);
		foreach (RegisterBaseFieldController controller in controllers) {
			if (controller.fieldName.Contains (".")) {
				string[] fieldKeys = controller.fieldName.Split (new char[]{ '.' });
				string key = fieldKeys [0].Trim ().ToLower ();
				if (!jsonValues.ContainsKey (key)) {
					jsonValues.Add (key, new JSONObject ());
				}

				addValue (jsonValues [key], fieldKeys [1], controller.getValue ());

			} else {
				submitParameter.Add (controller.fieldName, Convert.ToString (controller.getValue ()));
			}
		}

		controllers = GetComponentsInChildren<RegisterBaseFieldController> ();
		foreach (RegisterBaseFieldController controller in controllers) {
			if (controller.fieldName.Contains (".")) {
				string[] fieldKeys = controller.fieldName.Split (new char[]{ '.' });
				string key = fieldKeys [0].Trim ().ToLower ();
				if (!jsonValues.ContainsKey (key)) {
					jsonValues.Add (key, new JSONObject ());
				}

				addValue (jsonValues [key], fieldKeys [1], controller.getValue ());

			} else {
				submitParameter.Add (controller.fieldName, Convert.ToString (controller.getValue ()));
			}
		}

		foreach (string key in jsonValues.Keys) {
			submitParameter.Add (key, jsonValues [key].ToString ());
		}

		submitParameter.Add ("sender", "android");
		submitParameter.Add ("product", SystemConfigManager.I.currentConfiguration.productCode);

		// Stopped here because refreshNextButton rescales the button to full size, which would
		// undo the shrink applied while loading.
		CancelInvoke ("refreshNextButton");
		UserManager.I.getJWT ((success, response) => {
			if (success) {
				// Kept in a field because formPostHandler later passes it to the history request.
				jwt = response;
				// Retries resend this same dictionary, so they carry the JWT too.
				submitParameter.Add ("jwt", jwt);
				API.I.postRequest (formPostHandler, "HScore", submitParameter, APIHost.Register, null);
			} else {
				errMsgText.text = LocalizationManager.I.getVal (response);
				showLoadingIndicator (false);
			}
		});
	}

	string jwt;

	void formPostHandler (bool success, string response) {

		Debug.Log ("response: " + response);
		try{
			// Parsed before branching, so unparseable text lands in the catch; tracking fires for
			// every parsed response, successful or not.
			BaseResponse resp = JsonUtility.FromJson<BaseResponse>(response);
			NativePlugin.I.track ("h_score_retaken");
			if(success){
				HScoreManager.I.getHScoreHistory(jwt);
			}else if(resp.statusCode != 200){
				// Allows two retries with the same parameters, three posts in total, before
				// showing the timeout message.
				if (retryCount < 2) {
					retryCount++;
					API.I.postRequest (formPostHandler, "HScore", submitParameter, APIHost.Register, null);
				} else {
					errMsgText.text = LocalizationManager.I.getVal("hScoreTimeoutErrorMessage");
					showLoadingIndicator (false);
				}

			}else{
				// A failure that still reports status 200 shows the server's own message key
				// instead of retrying.
				errMsgText.text = LocalizationManager.I.getVal (resp.statusMessage);
				showLoadingIndicator (false);
			}
		}catch(Exception e){
			errMsgText.text = AlreDex.Utils.Singleton<LocalizationManager>.I.getVal (e.Message);
			showLoadingIndicator (false);
		}
	}

	/// <summary>
	/// Int and float keep their numeric JSON types; anything else, null included, is stored as a
	/// string, and null becomes an empty string.
	/// </summary>
	void addValue(JSONObject obj, string key, object value){
		if (value is int) {
			obj.AddField (key, (int)value);
		} else if (value is float) {
			obj.AddField (key, (float)value);
		} else {
			obj.AddField (key, Convert.ToString (value));
		}
	}


	void showLoadingIndicator(bool show){
		
		// The manager flag, canvas interactivity, spinner and button scale all follow one switch;
		// while loading, input is blocked and the next button shrinks to zero over 0.15 seconds.
		_manager.isLoadingAPI = show;
		Sequence seq = DOTween.Sequence ();
		canvasGroup.interactable = !show;
		loadingIndicator.gameObject.SetActive (show);

		Debug.Log ("showLoadingIndicator: " + show);
		seq.Insert(0.0f, nextButton.GetComponent<RectTransform>().DOScale(show ? Vector3.zero : Vector3.one, 0.15f));
		seq.Play ();
	}

	void refreshNextButton () {
		Debug.Log ("refreshNextButton");
		// A duration of zero restores full size immediately, for example after a loading state
		// ends.
		nextButton.GetComponent<RectTransform> ().DOScale (Vector3.one, 0.0f);
		for (int i = 0; i < validatingFields.Length; i++) {
			// Only required fields that fail local validation disable the button; optional fields
			// never block it.
			if (!validatingFields [i].localValidationSuccess () && validatingFields [i].isRequired) {
				nextButton.interactable = false;
				return;
			}
		}
		nextButton.interactable = true;
	}
}
