/*
 * Shows a server-generated report in a UniWebView overlay. Each public load method sets the
 * showing flag, sets the bottom inset, shows a loading page and fetches a JWT. It then requests
 * the report with the token in the query, decodes the Base64 "report" field into HTML and loads it
 * against an asset root picked by report type. The showingWebView flag is shared: hide clears it,
 * and both the token callback and the report callback drop results that arrive after that. Start
 * makes a "retakeHScore" message from the page open the retake scene additively and hide the view.
 */
using System;
using System.Text;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using TMPro;
using TaldeDor;
using DG.Tweening;
using AlreDex;
using AlreDex.Utils;
using BestHTTP;


public class ReportLoader: MonoBehaviour {
	public TextAsset loadingHtmlTextAsset;
	public UniWebView webview;
	/// <summary>
	/// Holds the in-flight report request and is cleared when its response arrives.
	/// </summary>
	HTTPRequest request = null;
	string jwt = null;
	bool showingWebView = false;


	private void getJWT (Action<string, string> callback, string reportType, string reportNotReadyPlaceholderKey) {
		UserManager.I.getJWT ((bool success, string jwt) => {
			// A token arriving after hide is discarded and the report is never requested.
			if (success && showingWebView) {
				
				this.jwt = jwt;
				if (callback != null) {
					callback (reportType, reportNotReadyPlaceholderKey);
				}
			}
		});
	}

	private void showLoading () {
		webview.LoadHTMLString (loadingHtmlTextAsset.text, null);
	}

	private void initWebViewInset () {
		webview.SetShowSpinnerWhenLoading (false);
		showLoading ();

		float bottomDp = 300f;
		// The 300 px reference inset scales with a 1920 px tall design. On a 1080 px tall screen
		// this gives 1080 / 1920 * 300 = 168.75, truncated to 168.
		int insetPixel = (int)(Screen.height / 1920f * bottomDp);
		if (Renvivel.iPhoneXFitter.iPhoneXFitter.isIphoneX) {
			insetPixel = 250;
		}
		UniWebViewEdgeInsets insets = webview.insets;
		insets.bottom = insetPixel;
		//set insets for specified orientation.
		webview.InsetsForScreenOreitation += delegate (UniWebView webView, UniWebViewOrientation orientation) {	
			return insets;
		};
		webview.insets = insets;
	}

	/// <summary>
	/// This method and loadDNAReport run the same setup and differ only in report name and
	/// placeholder key.
	/// </summary>
	public void loadHScoreReport () {
		showingWebView = true;
		initWebViewInset ();
		webview.Show ();
		webview.HideToolBar (false);
		webview.backButtonEnable = false;
		webview.CleanCache ();
		getJWT (loadReportContent, "h-score", "hScoreNotReadyPlaceholder");
			

	}

	public void Start () {
		webview.OnReceivedMessage += (UniWebView webView, UniWebViewMessage message) => {
			
			if (message.path.Equals ("retakeHScore")) {
				SceneManager.LoadSceneAsync ("RetakeHScoreScene", LoadSceneMode.Additive);
				hide ();
			}
		};
	}

	public void loadDNAReport () {
		showingWebView = true;
		initWebViewInset ();
		webview.Show ();
		webview.HideToolBar (false);
		webview.backButtonEnable = false;
		webview.CleanCache ();

		getJWT (loadReportContent, "normal", "dnaReportNotReadyPlaceholder");
		
	}

	private void loadReportContent (string reportType, string notReadyPlaceHolder) {
		
		// Placeholder {3} takes the report name and {2} the token, and the query language is fixed
		// at en-US. The page language is set later inside the HTML.
		var req = string.Format ("?product={0}&reportType=mobile&reportFormat=html&reportName={3}&lang={1}&jwt={2}", SystemConfigManager.I.currentConfiguration.productCode, "en-US", jwt, reportType);
		Debug.Log ("loadReportContent: " + reportType);
		webview.Show ();
		request = API.I.getRequest ( new APICallback ((bool success, string response) => {
			request = null;
			
			if (success && showingWebView) {
				JSONObject r = new JSONObject (response);
				if (r.HasField ("report")) {
					string rootUrl = string.Empty;


					// Report type "normal" gets one asset root and any other type gets the h-score
					// root. Relative URLs in the HTML resolve against it.
					if (reportType.Equals ("normal")) {
						rootUrl = "https://report-assets.example/pro/";
					} else {
						rootUrl = "https://report-assets.example/h-score/";
					}
					var base64String = string.Empty;
					r.GetField (ref base64String, "report");
					byte[] reportBytes = System.Convert.FromBase64String (base64String);
					string html = System.Text.Encoding.UTF8.GetString (reportBytes);

					// An empty decoded report is replaced by the localized not-ready text for the
					// given key.
					if (string.IsNullOrEmpty (html)) {
						html = Singleton<LocalizationManager>.I.getVal (notReadyPlaceHolder);
					} else {
						var version = "en-US";
						if (Singleton<LocalizationManager>.I.currentLanguage == AppLanguage.TraditionalChinese) {
							version = "zh-Hant-HK";
						} else if (Singleton<LocalizationManager>.I.currentLanguage == AppLanguage.SimplifiedChinese) {
							version = "zh-Hans-CN";
						} 
						html = html.Replace ("/*APPLANG*/", string.Format ("lang = \"{0}\";", version));
	
					}

					Debug.Log ("html: " + html);
					webview.LoadHTMLString (html, rootUrl);

				}
			}
		}), "Report" + req, APIHost.Register);
	}

	public void hide () {
		try{
			// The flag is cleared first so that pending callbacks ignore late results. Errors from
			// the web view calls are logged and not rethrown.
			showingWebView = false;
			webview.Hide ();
			webview.Stop ();
		}catch (System.Exception ex) {
			AlreDex.Logger.Log(ex.Message + ", " + ex.StackTrace, AlreDex.LogLevel.Error);
		}
	}
}
