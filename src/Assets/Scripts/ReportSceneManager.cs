/*
 * Shows a report inside a web view in two requests: it first fetches a session JWT, then asks the
 * register host for the report, passing product, locale, report type and that token. The reply
 * carries base64-encoded HTML, which is decoded and loaded into the web view. The request field
 * holds whichever request is in flight so the back button can abort it.
 */
using System;
using BestHTTP;
using DG.Tweening;
using AlreDex;
using AlreDex.Utils;
using TaldeDor;
using UnityEngine.SceneManagement;
using UnityEngine;
using UnityEngine.UI;

public class ReportSceneManager : BaseSceneManager
{
    public static String urlToLoadOnStart = "https://assets.example/report?";

    public ReportType reportType;
    public UniWebView webview;
    private HTTPRequest request;
    private String jwt;

    protected override void Start()
    {
        base.Start();
        getJWT();
    }

    void getJWT()
    {
        // On failure nothing happens and the web view stays empty; exceptions only log their stack
        // trace.
        this.request = API.I.getRequest(new APICallback(delegate(bool success, string response)
        {
            try
            {
                if (success)
                {
                    JSONObject result = new JSONObject(response);
                    result.GetField(out jwt, "jwt");
                    this.loadWebView();
                }
            }
            catch (Exception e)
            {
                Debug.LogError(e.StackTrace);
            }
        }), "Session", APIHost.Alvedex);
    }

    void loadWebView()
    {
        // The top margin scales 150 px at a screen height of 1920; for example, a height of 960
        // gives 960 / 1920 × 150 = 75 px.
        int topMarginInPixel = (int)(((float)Screen.height / 1920.0f) * 150.0f);
        var insets = webview.insets;
        insets.top = topMarginInPixel;
        Debug.Log("insetts for screen oreitation: " + insets.top + " Screen.height: " + Screen.height);
        // Returns the same captured insets for every orientation, so the top margin does not
        // change on rotation.
        webview.InsetsForScreenOreitation += (webView, orientation) =>
        {
            Debug.Log("insetts for screen oreitation: " + insets.top);
            return insets;
        };

        webview.insets = insets;

        String reportTypeText = string.Empty;
        // Any other report type sends an empty reportType value.
        switch (reportType)
        {
            case ReportType.DNAReport:
                reportTypeText = "mobile";
                break;
            case ReportType.HScoreReport:
                reportTypeText = "hScoreReport";
                break;
        }

        String locale = "en";
        if (Singleton<LocalizationManager>.I.currentLanguage.Equals(AppLanguage.TraditionalChinese))
        {
            locale = "zh-tw";
        }
        if (Singleton<LocalizationManager>.I.currentLanguage.Equals(AppLanguage.SimplifiedChinese))
        {
            locale = "zh-cn";
        }
        // Placeholders are out of order: {3} takes the report type and {2} the JWT.
        String query = string.Format(
            "?reportFormat=png&product={0}&reportType={3}&lang={1}&jwt={2}",
            Singleton<SystemConfigManager>.I.currentConfiguration.productCode,
            locale,
            jwt,
            reportTypeText
        );
        this.request = API.I.getRequest(new APICallback(delegate(bool success, string response)
        {
            // Cleared first so that backClicked does not abort a request that has already
            // finished.
            this.request = null;
            try
            {
                if (success)
                {
                    JSONObject result = new JSONObject(response);
                    if (result.HasField("report"))
                    {
                        String reportString = String.Empty;
                        result.GetField(ref reportString, "report", null);
                        // A malformed base64 string throws FormatException, which the catch below
                        // only logs.
                        byte[] reportBytes = System.Convert.FromBase64String(reportString);
                        String report = System.Text.Encoding.UTF8.GetString(reportBytes);
                        Debug.Log("html: " + report);
                        webview.LoadHTMLString(report, "https://assets.example/report/");
                    }
                }
            }
            catch (Exception e)
            {
                Debug.LogError(e.StackTrace);
            }
        }), "Report" + query, APIHost.Register);
    }

    public override void backClicked()
    {
        if (request != null)
        {
            request.Abort();
        }
        SceneManager.UnloadSceneAsync("HScoreReportScene");
    }
}
