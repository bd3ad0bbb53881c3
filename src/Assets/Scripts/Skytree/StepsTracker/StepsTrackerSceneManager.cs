/*
 * Runs the activity-tracker setup scene, which switches between its panel flow and an embedded web
 * page. loadWebView shows the web view and turns the top bar to the close button. After each page
 * load, a JavaScript helper is injected to read the page body, and evalJsFinished closes the view
 * when that text is empty or holds a JSON object with a "summary" field. Every close goes through
 * hideWebView, which restores the title and buttons, and then WebViewDidClose is raised. The
 * static onUserSetTrackerDone event is raised only after a confirmed skip or from
 * userDidSetTrackerDone.
 */
using UnityEngine;
using TMPro;
using AlreDex.Utils;
using UnityEngine.UI;
using DG.Tweening;

using UnityEngine.SceneManagement;
using TaldeDor;

public class StepsTrackerSceneManager : BaseSceneManager {
	public CustomButton backBtn;
	public CustomButton closeBtn;
	public CustomButton skipButton;
	public UniWebView webView;
	public Text titleText;

	/// <summary>
	/// Static, so subscribers hear it from whichever instance raises it.
	/// </summary>
	public static event System.Action onUserSetTrackerDone;

	/// <summary>
	/// The argument is true when the page content closed the view, and false when closeWebView was
	/// called.
	/// </summary>
	public event System.Action<bool> WebViewDidClose;
	private bool displayingWebView;
	/// <summary>
	/// Static flag read by updateTopNavBarButton; it is cleared when the
	/// ProfileConnectedTrackerPanelController panel is entered.
	/// </summary>
	public static bool showSkipButton;

	protected override void Start () {
		base.Start ();

		webView.backButtonEnable = false;
		webView.Hide (false);
		displayingWebView = false;
		updateTopNavBarButton ();
		webView.zoomEnable = true;

		// Scales 200 pixels on a 1920-pixel-tall screen to the current height, so a 1280-pixel
		// screen gets (int)(1280/1920*200) = 133.
		int insetTopHeight = (int)((float)Screen.height / 1920.0f * 200);
		UniWebViewEdgeInsets insets = webView.insets;
		insets.top = insetTopHeight;
        
        // insets is a struct, so the lambda returns this local copy with the new top value for
        // every orientation.
        webView.InsetsForScreenOreitation += ((UniWebView webView, UniWebViewOrientation orientation) => {
            return insets;
        });
        
        webView.OnLoadComplete += ((UniWebView webView, bool success, string errorMessage) => {
            // The helper returns the body's innerHTML, and the result is delivered to
            // evalJsFinished; the page is shown only when the load succeeded.
            webView.AddJavaScript("function getHTMLContent() {return document.body.innerHTML;}");
            webView.EvaluatingJavaScript("getHTMLContent();");
            if( success ) {
                webView.Show(false);
            }
        });
        webView.OnEvalJavaScriptFinished += evalJsFinished;
        webView.insets = insets;
	}

	/// <summary>
	/// The back and close buttons are exclusive, keyed on displayingWebView; when the skip branch
	/// applies, it forces back on and close off again.
	/// </summary>
	void updateTopNavBarButton() {
		if( backBtn!=null ) {
			backBtn.gameObject.SetActive( !displayingWebView );
		}

		if( closeBtn!=null ) {
			closeBtn.gameObject.SetActive( displayingWebView );
		}

		if( skipButton!=null ) {
			if( !displayingWebView && showSkipButton ) {
				skipButton.gameObject.SetActive( true );
                if( backBtn != null ) {
                    backBtn.gameObject.SetActive( true );
                }

                if( closeBtn != null ) {
                    closeBtn.gameObject.SetActive( false );
                }
			}
			else {
				skipButton.gameObject.SetActive( false );
			}
		}
	}

	public void closeWebView() {
		hideWebView ();

		if (WebViewDidClose != null) {
			WebViewDidClose (false);
		}
	}

	public void userDidClickSkip() {
		NativePlugin.I.showAlertDialog(string.Empty, Singleton<LocalizationManager>.I.getVal("areYouSureYouWantToSkip"), Singleton<LocalizationManager>.I.getVal("cancel"), Singleton<LocalizationManager>.I.getVal("confirm"), (string button, bool isError) => {
			// The tapped button's label is matched against the localized "confirm" text, so cancel
			// raises nothing.
			if( button.Equals(Singleton<LocalizationManager>.I.getVal("confirm"))) {
				if( onUserSetTrackerDone!=null ) {
					onUserSetTrackerDone();
				}
			}
		});
	}

	public void userDidSetTrackerDone() {
		Debug.Log ("stepstrackerscenemanager userDidSetTrackerDone");
		if (onUserSetTrackerDone != null) {
			onUserSetTrackerDone ();
		}
	}

	private void hideWebView() {
		titleText.text = Singleton<LocalizationManager>.I.getVal("activityTrackingSetup");

		// The view is deactivated, hidden and stopped before displayingWebView is reset and the
		// buttons refresh.
		webView.gameObject.SetActive (false);
		displayingWebView = false;
		webView.Hide (false);
		webView.Stop();
		updateTopNavBarButton ();
	}

	private void closeWebViewEmptyResult() {
		hideWebView ();
		if (WebViewDidClose != null) {
			WebViewDidClose (true);
		}
	}

	/// <summary>
	/// The buttons switch before loading, so close is available while the page loads; the page
	/// becomes visible later, from OnLoadComplete. A null title keeps the current one.
	/// </summary>
	public void loadWebView(string urlStr, string settingsTopBarTitle = null, bool isShowToolBar = false) {
		displayingWebView = true;
		updateTopNavBarButton ();
		if (settingsTopBarTitle != null) {
			titleText.text = settingsTopBarTitle;
		}

		webView.gameObject.SetActive (true);
		webView.Load(urlStr);
	}

	/// <summary>
	/// Text before the first "{" is dropped, so "x{\"summary\":{}}" parses as {"summary":{}} and
	/// closes the view. With no brace, or when parsing throws, the view stays open.
	/// </summary>
	private void evalJsFinished(UniWebView webView, string result) {
		if (result.Length == 0) {
			closeWebViewEmptyResult ();
		} else {
			int position = result.IndexOf("{");
			if (position < 0) return;
			result = result.Substring (position);

			JSONObject jsonData;
			try {
				jsonData = new JSONObject (result);
				if (jsonData != null && jsonData.HasField ("summary")) {
					closeWebViewEmptyResult ();
				}
			} catch (System.Exception) {
			}
		}
	}

	public void didClickBackButton() {
		SceneManager.UnloadSceneAsync ("StepsTrackerScene");
	}

	protected override void onPanelWillChange (int fromIndex, int toIndex, Sequence seq)
	{
		base.onPanelWillChange (fromIndex, toIndex, seq);

		// On the connected-tracker panel, the skip flag is cleared and both buttons are hidden
		// after the update. Other panels turn both on, then let updateTopNavBarButton settle them.
		if (panelControllers [toIndex] is ProfileConnectedTrackerPanelController) {
			showSkipButton = false;
			updateTopNavBarButton ();
			backBtn.gameObject.SetActive (false);
			closeBtn.gameObject.SetActive (false);
		} else {
			backBtn.gameObject.SetActive (true);
			closeBtn.gameObject.SetActive (true);
			updateTopNavBarButton ();
		}
	}
}
