/*
 * Drives the login panel. `init` subscribes to the `UserManager` login and lab-report events, and
 * `OnDestroy` removes them. Sign-in locks the panel, calls `Login` and swaps the button for a
 * loading indicator. A successful login stores the username and requests the lab report status. A
 * successful report load starts push notifications and loads the next scene asynchronously. Either
 * failure unlocks the panel and shows a shaken, localized error. The forgot-password button only
 * fires the action-done event.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using UnityEngine.EventSystems;
using AlreDex.Utils;
using UnityEngine.SceneManagement;

public class LoginPanelController : BasePanelController {

	public Image logo;
	public InputField usernameInput;
	public InputField pwdInput;
	public Text loginErrorMsg;
	public Text acceptTAndCWordingsText;
	public CustomButton signinButton;
	public RectTransform navBar;
	public CustomButton forgetPwdButton;
	public Image backgroundMask;
	public GameObject loadingIndicator;

	bool isUploadedDeviceToken;
	/// <summary>
	/// Set only after a successful lab-report load; `checkUserStatusToNextScene` does nothing until
	/// it is true.
	/// </summary>
	bool isLoadedReport;
	bool isCompletedReport;

	bool isPanelMovedForKeyboard;
	InputField lastListeningInputField;

	/// <summary>
	/// Subscribes to `UserManager` events; `OnDestroy` removes the same handlers so the singleton
	/// does not call into a destroyed panel.
	/// </summary>
	public override void init (BaseSceneManager manager) {
		base.init(manager);
		UserManager.I.UserLabReportDidUpdated += handleLabReportReady;
		UserManager.I.UserDidLogin += handleUserDidLogin;
        resetPanel();
	}

	public override void OnDestroy () {
		Debug.Log("loginpanel OnDestroy");
		UserManager.I.UserDidLogin -= handleUserDidLogin;
		UserManager.I.UserLabReportDidUpdated -= handleLabReportReady;
	}

	/// <summary>
	/// Setting the `CanvasGroup` alpha to 0 hides the whole panel until `showPanel` fades it in; a
	/// `CanvasGroup` must be on this object.
	/// </summary>
	void resetPanel () {
		this.setObjectX(usernameInput.gameObject, canvasWidth);
		this.setObjectX(pwdInput.gameObject, canvasWidth);
		this.setObjectX(signinButton.gameObject, -canvasWidth);
		this.setObjectX(forgetPwdButton.gameObject, -canvasWidth);
		CanvasGroup cg = this.GetComponent<CanvasGroup>();
		cg.alpha = 0;
		loginErrorMsg.text = string.Empty;
        loadingIndicator.gameObject.SetActive(false);
	}

	/// <summary>
	/// Runs in two stages. At 0 the panel fades to 1 and the mask to 0.6. At 0.15s the nav bar
	/// slides to y=0, the inputs and buttons slide to x=0, and the logo fades in. With the 0.2s
	/// delay, all of this ends about 0.5s after the sequence starts.
	/// </summary>
	public override Sequence showPanel(BasePanelController fromPanel) {
		float time = 0.15f;
		usernameInput.text = string.Empty;
		pwdInput.text = string.Empty;
        loginErrorMsg.text = string.Empty;
		this.navBar.GetComponentInChildren<Text>().text = Singleton<LocalizationManager>.I.getVal("signIn");
		this.setAlpha(acceptTAndCWordingsText, 0);
		Sequence s = DOTween.Sequence();
		CanvasGroup cg = this.GetComponent<CanvasGroup>();
        s.Insert(0.00f, cg.DOFade(1, time));
		s.Insert(0.00f, backgroundMask.DOFade(0.6f, time));
		s.Insert(time, navBar.DOAnchorPosY(0f, time));
		s.Insert(time, usernameInput.GetComponent<RectTransform>().DOAnchorPosX(0f, time));
		s.Insert(time, pwdInput.GetComponent<RectTransform>().DOAnchorPosX(0f, time));
		s.Insert(time, signinButton.GetComponent<RectTransform>().DOAnchorPosX(0f, time));
		s.Insert(time, forgetPwdButton.GetComponent<RectTransform>().DOAnchorPosX(0f, time));
		s.Insert(time, logo.DOFade(1f, time));
		// The terms text is optional; its fade is added only when it is assigned.
		if (acceptTAndCWordingsText != null) {
			s.Insert(time, acceptTAndCWordingsText.DOFade(1f, time));
		}
        s.SetDelay(0.2f);

        return s;
	}

	public override Sequence leavePanel(BasePanelController toPanel, bool isForward) {
		Debug.Log("loginpanel leaving");
		float time = 0.15f;
		Sequence s = DOTween.Sequence();
		s.Insert(0.00f, usernameInput.GetComponent<RectTransform>().DOAnchorPosX(this.canvasWidth, time));
		s.Insert(0.00f, pwdInput.GetComponent<RectTransform>().DOAnchorPosX(this.canvasWidth, time));
		s.Insert(0.00f, signinButton.GetComponent<RectTransform>().DOAnchorPosX(-this.canvasWidth, time));
		s.Insert(0.00f, forgetPwdButton.GetComponent<RectTransform>().DOAnchorPosX(-this.canvasWidth, time));
		s.Insert(0.00f, logo.DOFade(0f, time));
		if (acceptTAndCWordingsText != null) {
			s.Insert(0.00f, acceptTAndCWordingsText.DOFade(0f, time));
		}
		// Going forward leaves the panel alpha, mask and nav bar as they are. Going back fades
		// them out and moves the nav bar to y=200, the reverse of `showPanel`.
		if (!isForward) {
			CanvasGroup cg = this.GetComponent<CanvasGroup>();
			s.Insert(0.00f, cg.DOFade(0, time));
			s.Insert(0.00f, backgroundMask.DOFade(0f, time));
			s.Insert(0.00f, navBar.DOAnchorPosY(200f, time));
		}
		return s;
	}

	/// <summary>
	/// Turning off the canvas group blocks repeat taps. Only the failure paths of the two event
	/// handlers turn it back on.
	/// </summary>
	public void didClickSignInButton () {
		CanvasGroup cg = this.GetComponent<CanvasGroup>();
		cg.interactable = false;
		UserManager.I.Login(usernameInput.text, pwdInput.text);
		loginErrorMsg.text = string.Empty;

		Sequence s = DOTween.Sequence();
		loadingIndicator.GetComponent<RectTransform>().localScale = Vector3.zero;
        loadingIndicator.gameObject.SetActive(true);
		s.Insert(0f, signinButton.GetComponent<RectTransform>().DOScale(Vector3.zero, 0.15f));
		s.Insert(0f, loadingIndicator.GetComponent<RectTransform>().DOScale(Vector3.one, 0.15f));
		s.Play();
	}

	void handleUserDidLogin (bool success, string errMsg) {
		if (success) {
			// The username is read from the field when the event fires, not when sign-in was
			// clicked.
			User.I.username = usernameInput.text;
			UserManager.I.loadLabReportStatus();
		} else {
			CanvasGroup cg = this.GetComponent<CanvasGroup>();
			cg.interactable = true;
			showErrMsg(errMsg);
		}
	}

	/// <summary>
	/// On success, any sample in the `ReportComplete` state sets `isCompletedReport`. Nothing here
	/// resets it to false, so it stays true across later calls.
	/// </summary>
	void handleLabReportReady (bool success, string errMsg) {
		if (success) {
			isLoadedReport = true;
			foreach (DNASampleStatus d in User.I.dnaSampleStatus) {
				if (d.state == DNASampleStatus.State.ReportComplete) {
					isCompletedReport = true;
				}
			}
			checkUserStatusToNextScene();
		} else {
			CanvasGroup cg = this.GetComponent<CanvasGroup>();
			cg.interactable = true;
			showErrMsg(errMsg);
		}
	}

	void checkUserStatusToNextScene() {
		if (isLoadedReport) {
			Singleton<PushNotificationManager>.I.initPushNotification();
			if (User.I.goalData != null) {
				// When `goalData` is set the app goes to HomeScene; otherwise it goes to
				// ResultsTrackingScene.
				SceneManager.LoadSceneAsync("HomeScene");
			} else {
				SceneManager.LoadSceneAsync("ResultsTrackingScene");
			}
		}
	}

	/// <summary>
	/// `errMsg` is used as a localization key. The shake, the button restore and the indicator
	/// shrink match the forgot-password panel, and the indicator is deactivated after its shrink.
	/// </summary>
	void showErrMsg(string errMsg) {
		loginErrorMsg.text = Singleton<LocalizationManager>.I.getVal(errMsg);
		Sequence s = DOTween.Sequence();
		s.Insert(0f, loginErrorMsg.GetComponent<RectTransform>().DOShakeAnchorPos(0.3f, new Vector2(50, 0f), 10, 0, false, true));
		s.Insert(0f, signinButton.GetComponent<RectTransform>().DOScale(Vector3.one, 0.15f));
		s.Insert(0f, loadingIndicator.GetComponent<RectTransform>().DOScale(Vector3.zero, 0.15f));
		s.OnComplete(()=>{loadingIndicator.gameObject.SetActive(false);});
		s.Play();
	}

	/// <summary>
	/// The manager that handles the action-done event decides which panel comes next.
	/// </summary>
	public void toForgotPwdPannel () {
		this.fireOnActionDoneEvent();
	}

}
