/*
 * Shows a report in a web view once two server calls finish in order. On start it asks the
 * "Session" endpoint for a token. Only when that succeeds does it request the report with the
 * token in the query. The report comes back as base64-encoded HTML inside JSON, is decoded and
 * loaded into the web view under a top inset scaled to the screen height. Going back hides the
 * view and aborts a report request still in flight.
 */
using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using DG.Tweening;
using BestHTTP;
using AlreDex;

public class DNAReportSceneManager : BaseSceneManager
{
    /// <summary>
    /// Displays the decoded report; backClicked sets it to null, so nothing may touch it after
    /// leaving.
    /// </summary>
    public UniWebView webview;
    public static string urlToLoadOnStart = "https://report-assets.example/report?";

    /// <summary>
    /// Session token set in getJWT's callback and embedded in the report query, so loadWebView must
    /// run after it arrives.
    /// </summary>
    private string jwt;
    /// <summary>
    /// Pending report request, kept so backClicked can abort it; cleared when its callback runs.
    /// </summary>
    private HTTPRequest request;
    
    protected override void Start()
    {
        base.Start();
        webview.backButtonEnable = false;

        getJWT();
    }

    void getJWT()
    {
        // On a failed session call the callback does nothing, so no report is requested and the
        // view stays empty.
        HTTPRequest sessionRequest = API.I.getRequest(delegate (bool success, string response)
        {
            if (success)
            {
                JSONObject j = new JSONObject(response);

                j.GetField(out jwt, "jwt");
                Debug.Log("response: jwt received");

                loadWebView();
            }
        },"Session",APIHost.Alvedex);
    }

    void loadWebView()
    {
        // Scales a 150-pixel top margin from a 1920-pixel reference height, e.g. Screen.height
        // 2340 gives (2340 / 1920) × 150 = 182.8, truncated to 182.
        int offset = (int)((Screen.height / 1920f) * 150f);
        float dpiScale = Screen.dpi != 0 ? Screen.dpi : 1f;
        offset = (int)((Screen.height / 1920f) * 150f);

        UniWebViewEdgeInsets insetts = webview.insets;
        insetts.top = offset;
        
        Debug.Log("insetts for screen oreitation: "+insetts.top+" Screen.height: "+Screen.height);
        // Returns the same captured insets for every orientation, so the top margin stays fixed on
        // rotation.
        webview.InsetsForScreenOreitation += delegate (UniWebView webView, UniWebViewOrientation orientation) {
            Debug.Log("insetts for screen oreitation: "+insetts.top);
            return insetts;
        };
        webview.insets = insetts;
        
        // Defaults to "en"; only the two Chinese languages map to other codes.
        string lang = "en";
        if (LocalizationManager.I.currentLanguage.Equals(AppLanguage.TraditionalChinese))
        {
            lang = "zh-tw";
        }
        else if (LocalizationManager.I.currentLanguage.Equals(AppLanguage.SimplifiedChinese))
        {
            lang = "zh-cn";
        }
        
        string param = string.Format("?product={0}&reportType=mobile&lang={1}&jwt={2}",SystemConfigManager.I.currentConfiguration.productCode, lang, jwt);

        request = API.I.getRequest(delegate (bool success, string response)
        {
            // Cleared first so a later backClicked does not abort a request that has already
            // finished.
            request = null;
            if (success)
            {
                JSONObject j = new JSONObject(response);

                // A failed call or a response without "report" leaves the view blank.
                if (j.HasField("report"))
                {
                    string reportString = string.Empty;
                    j.GetField(ref reportString, "report");
                    // Convert.FromBase64String throws FormatException if the field is not valid
                    // base64.
                    byte[] buffer = Convert.FromBase64String(reportString);
                    string html = System.Text.Encoding.UTF8.GetString(buffer);

                    Debug.Log("html length: "+html.Length);
                    // The base URL lets relative asset references inside the HTML resolve.
                    webview.LoadHTMLString(html, "https://report-assets.example/report/");
                }
            }
        }, "Report" + param, APIHost.Register);
    }
    
    public override void backClicked()
    {
        webview.Hide();

        if (request != null)
        {
            request.Abort();
        }

        request = null;

        webview = null;
        
        base.backClicked();
    }
}
