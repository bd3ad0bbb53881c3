/*
 * Runs the forgot-password panel. `resetPanel` parks the inputs off-screen to the right and the
 * button and support-email group off-screen to the left, with faded texts. `showPanel` and
 * `leavePanel` tween them in and back out. A reset click swaps the button for a loading indicator
 * and sends the email through the `API` singleton. `resetPwdCallback` then either clears the
 * inputs and fires the action-done event, or shows a shaken, localized error and restores the
 * button. The support-email button opens a mail client.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using AlreDex;
using AlreDex.Utils;
using AlreDex.Model;

public class ForgotPwdPanelController : BasePanelController {

	public Text titleText;
	public RectTransform navBar;
	public InputField usernameInput;
	public InputField emailInput;
	public Text sendEmailErrorMsg;
	public RectTransform supportEmailGroup;
	public CustomButton resetPwdButton;
	public GameObject loadingIndicator;
	public Text emailButtonText;

	bool isPanelMovedForKeyboard;
	InputField lastListeningInputField;

	/// <summary>
	/// Sets the start state that `showPanel` animates from, since its tweens only give end values;
	/// it must run before those tweens are built.
	/// </summary>
	void resetPanel () {
		this.setObjectX(usernameInput.gameObject, canvasWidth);
		this.setObjectX(emailInput.gameObject, canvasWidth);
		this.setObjectX(resetPwdButton.gameObject, -canvasWidth);
		this.setObjectX(supportEmailGroup.gameObject, -canvasWidth);
		sendEmailErrorMsg.text = string.Empty;
		loadingIndicator.gameObject.SetActive(false);
		// Read from the current configuration on every reset, so a changed support address shows
		// the next time the panel opens.
		emailButtonText.text =  Singleton<SystemConfigManager>.I.currentConfiguration.supportEmail;


		this.setAlpha(titleText, 0);
		this.setAlpha(emailButtonText, 0);

		sendEmailErrorMsg.text = string.Empty;
		loadingIndicator.SetActive(false);
	}

	/// <summary>
	/// Builds parallel 0.15s tweens that fade in the title and email text and slide all four
	/// elements to x=0. The 0.2s delay holds back the whole sequence, so everything settles about
	/// 0.35s after it starts.
	/// </summary>
	public override Sequence showPanel(BasePanelController fromPanel) {
		resetPanel();
		this.navBar.GetComponentInChildren<Text>().text = Singleton<LocalizationManager>.I.getVal("forgotPassword");
		float time = 0.15f;
		Sequence s = DOTween.Sequence();
		s.Insert(0f, titleText.DOFade(1f, time));
		s.Insert(0f, emailButtonText.DOFade(1f, time));
		s.Insert(0f, emailInput.GetComponent<RectTransform>().DOAnchorPosX(0f, time));
		s.Insert(0f, usernameInput.GetComponent<RectTransform>().DOAnchorPosX(0f, time));
		s.Insert(0f, resetPwdButton.GetComponent<RectTransform>().DOAnchorPosX(0f, time));
		s.Insert(0f, supportEmailGroup.GetComponent<RectTransform>().DOAnchorPosX(0f, time));
		s.SetDelay(0.2f);

		return s;
	}

	/// <summary>
	/// Mirrors `showPanel` with no delay. It also scales the button back to one and the indicator
	/// to zero, so leaving mid-request does not keep the loading state.
	/// </summary>
	public override Sequence leavePanel(BasePanelController toPanel, bool isForward) {
		sendEmailErrorMsg.text = string.Empty;
		loadingIndicator.SetActive(false);
		Sequence s = DOTween.Sequence();
		float time = 0.15f;
		s.Insert(0f, titleText.DOFade(0f, time));
		s.Insert(0f, emailButtonText.DOFade(0f, time));
		s.Insert(0f, usernameInput.GetComponent<RectTransform>().DOAnchorPosX(this.canvasWidth, time));
		s.Insert(0f, emailInput.GetComponent<RectTransform>().DOAnchorPosX(this.canvasWidth, time));
		s.Insert(0f, resetPwdButton.GetComponent<RectTransform>().DOAnchorPosX(-this.canvasWidth, time));	
		s.Insert(0f, supportEmailGroup.GetComponent<RectTransform>().DOAnchorPosX(-this.canvasWidth, time));
		s.Insert(0f, resetPwdButton.GetComponent<RectTransform>().DOScale(Vector3.one, 0.15f));
		s.Insert(0f, loadingIndicator.GetComponent<RectTransform>().DOScale(Vector3.zero, 0.15f));
		return s;
	}

	/// <summary>
	/// The email input stays non-interactable until `resetPwdCallback` turns it back on. `endEdit`
	/// is called only when a `NativeInputField` is attached.
	/// </summary>
	public void didClickResetPwdButton () {
        emailInput.interactable = false;
		sendEmailErrorMsg.text = string.Empty;
		if (emailInput.GetComponent<NativeInputField>()) {
			NativeInputField nInput = emailInput.GetComponent<NativeInputField>();
			nInput.endEdit();
		}
        Sequence s = DOTween.Sequence();
		// Scaled to zero before activation so the indicator grows in rather than appearing at full
		// size for a frame.
		loadingIndicator.GetComponent<RectTransform>().localScale = Vector3.zero;
        loadingIndicator.gameObject.SetActive(true);
		s.Insert(0f, resetPwdButton.GetComponent<RectTransform>().DOScale(Vector3.zero, 0.15f));
		s.Insert(0f, loadingIndicator.GetComponent<RectTransform>().DOScale(Vector3.one, 0.15f));
		s.Play();

		ForgetPasswordParam param = new ForgetPasswordParam();
		// Language code defaults to "en"; Traditional and Simplified Chinese map to "tc" and "sc".
		param.lang = "en";
		if (Singleton<LocalizationManager>.I.currentLanguage == AppLanguage.TraditionalChinese) {
			param.lang = "tc";
		} else if (Singleton<LocalizationManager>.I.currentLanguage == AppLanguage.SimplifiedChinese) {
			param.lang = "sc";
		}
		if (usernameInput != null) {
			param.account = usernameInput.text;
		}
		// Both account and email are sent with the email input's text.
		param.account = emailInput.text;
		param.email = emailInput.text;
		// Sent with `deleteRequest` to "Login" on the Register host; the outcome arrives in
		// `resetPwdCallback`.
		Singleton<API>.I.deleteRequest(new APICallback(resetPwdCallback), "Login", param, APIHost.Register);
	}

	/// <summary>
	/// A success flag with statusCode 200 clears both inputs, fires the action-done event and
	/// returns before the error animation. Any other result shows the localized `statusMessage`. If
	/// parsing throws, the raw response string itself is used as the localization key.
	/// </summary>
	void resetPwdCallback(bool isSuccess, string objStr){
		emailInput.interactable = true;

		try {
			BaseResponse res = JsonUtility.FromJson<BaseResponse>(objStr);
			if (isSuccess) {
				Debug.Log("resetPwdCallback: " + objStr);
				if (res.statusCode == 200) {
					usernameInput.text = string.Empty;
					emailInput.text = string.Empty;
					this.fireOnActionDoneEvent();
					return;
				} else {
					sendEmailErrorMsg.text = Singleton<LocalizationManager>.I.getVal(res.statusMessage);
				}
			} else {
				sendEmailErrorMsg.text = Singleton<LocalizationManager>.I.getVal(res.statusMessage);
			}
		} catch (Exception) {
			sendEmailErrorMsg.text = Singleton<LocalizationManager>.I.getVal(objStr);
		}

		// Completing every running tween first ends the button-to-indicator animation, so the
		// restore tweens start from its final scales.
		DOTween.KillAll(true);
		Sequence s = DOTween.Sequence();
		// Shakes for 0.3s, 50 units horizontally only, with 10 vibrations, no randomness, and a
		// fade-out.
		s.Insert(0f, sendEmailErrorMsg.GetComponent<RectTransform>().DOShakeAnchorPos(0.3f, new Vector2(50, 0f), 10, 0, false, true));
		s.Insert(0f, resetPwdButton.GetComponent<RectTransform>().DOScale(Vector3.one, 0.15f));
		s.Insert(0f, loadingIndicator.GetComponent<RectTransform>().DOScale(Vector3.zero, 0.15f));
		// The indicator is deactivated only after its shrink finishes.
		s.OnComplete(()=>{loadingIndicator.gameObject.SetActive(false);});
		s.Play();
	}

	public void didClickEmailButton () {
		Application.OpenURL("mailto:"+Singleton<SystemConfigManager>.I.currentConfiguration.supportEmail);
    }

}
