/*
 * Runs the settings scene: it swaps which panels follow the first panel, keeps the top bar title
 * in step with the panel being shown, and hosts a web view. loadWebView marks the view as
 * displayed and starts a load. Each completed load runs a script that reads the page body, and a
 * successful load also shows the view. The script's result arrives in evalJsFinished, which closes
 * the view and raises WebViewDidClose when the body is empty or holds JSON with a "summary" field.
 * The displayingWebView flag decides whether the back or the close button is visible and what the
 * back action does.
 */
using UnityEngine;
using DG.Tweening;
using System.Collections.Generic;
using System;
using AlreDex.Utils;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class SettingsSceneManager : BaseSceneManager
{
    #region Client Hideen Var
    /// <summary>
    /// Cleared when leaving for the home scene; because it is static, the value outlives this
    /// component.
    /// </summary>
    [HideInInspector]
    public static string showPanelWhenStart = null;
    #endregion

    #region link for inspector
    public CustomButton backBtn;
    public CustomButton closeBtn;
    public UniWebView webView;

    //TopBarTitle
    public Text topBarTitle;
    #endregion

    #region private var
    bool displayingWebView;
    #endregion

    #region handle web view event
    /// <summary>
    /// Raised with true when the view closes on a page result (an empty body or a "summary" field),
    /// and with false when it is closed through closeWebView, which backClicked uses.
    /// </summary>
    public event Action<bool> WebViewDidClose;
    #endregion

    #region panel list
    /// <summary>
    /// Each list holds the panels that changePanels places after the first panel when the matching
    /// panelWillChangeTo method is called.
    /// </summary>
    public List<BasePanelController> languagePanels;
    public List<BasePanelController> unitOfMeasurePanels;
    public List<BasePanelController> fitnessTrackerPanels;
    public List<BasePanelController> aboutAppPanels;
    public List<BasePanelController> changeNicknamePanels;
    public List<BasePanelController> changePasswordPanels;
    #endregion

    #region MonoBehaviour
    protected override void Start()
    {
        base.Start();

        // The view starts hidden and not displayed, so the back button is visible and the close
        // button is hidden until a page is loaded.
        webView.backButtonEnable = false;
        webView.Hide(false, UniWebViewTransitionEdge.None, 0.4f, null);
        this.displayingWebView = false;
        this.updateTopNavBarButton();

        webView.zoomEnable = true;

        // The top inset scales 150 by screen height against a 1920 base, truncated to int: 1920 px
        // gives 150, and 1280 px gives 100.
        var topPadding = (int)(((float)Screen.height / 1920.0f) * 150);

        UniWebViewEdgeInsets insets = webView.insets;
        insets.top = topPadding;

        // Every orientation gets the same insets, captured here.
        webView.InsetsForScreenOreitation += (UniWebView webView, UniWebViewOrientation orientation) =>
        {
            return insets;
        };

        // Each completed load defines getHTMLContent and evaluates it, even when the load failed.
        // The body HTML comes back through OnEvalJavaScriptFinished into evalJsFinished, and only
        // a successful load shows the view.
        webView.OnLoadComplete += delegate (UniWebView webView, bool success, string errorMessage)
        {
            webView.AddJavaScript("function getHTMLContent() {return document.body.innerHTML;}");
            webView.EvaluatingJavaScript("getHTMLContent();");

            if (success)
            {
                webView.Show(false, UniWebViewTransitionEdge.None, 0.4f, null);
            }
        };

        //handle callback
        webView.OnEvalJavaScriptFinished += this.evalJsFinished;

        webView.insets = insets;
    }
    #endregion

    #region private function

    /// <summary>
    /// Back and close are mutually exclusive: back shows while no web view is displayed, close
    /// while one is. Either button may be unassigned.
    /// </summary>
    void updateTopNavBarButton()
    {
        if (this.backBtn != null)
        {
            this.backBtn.gameObject.SetActive(!this.displayingWebView);
        }

        if (this.closeBtn != null)
        {
            this.closeBtn.gameObject.SetActive(this.displayingWebView);
        }
    }

    protected override void onPanelWillChange(int fromIndex, int toIndex, Sequence seq)
    {
        base.onPanelWillChange(fromIndex, toIndex, seq);
        // The title follows the panel being moved to, not the one being left.
        updateTopBarTitle(panelControllers[toIndex]);
    }

    /// <summary>
    /// A panel of a type not listed here leaves the title as it is.
    /// </summary>
    private void updateTopBarTitle(BasePanelController panel)
    {
        if (panel is SettingListPanelController)
        {
            topBarTitle.text = LocalizationManager.I.getVal("settings").ToUpper();
        }
        else if (panel is SettingLanguagePanelController)
        {
            topBarTitle.text = LocalizationManager.I.getVal("language").ToUpper();
        }
        else if (panel is SettingUnitMeasurePanelController)
        {
            topBarTitle.text = LocalizationManager.I.getVal("unitOfMeasure").ToUpper();
        }
        else if (panel is SettingFitnessTrackerPanelController || panel is SettingFitnessManageTrackerPanel)
        {
            topBarTitle.text = LocalizationManager.I.getVal("connectToFinessTracker").ToUpper();
        }
        else if (panel is SettingAboutPanelController)
        {
            topBarTitle.text = LocalizationManager.I.getVal("aboutMyDNA").ToUpper();
        }
    }
    #endregion

    #region Handle Back/Close Button
    public override void backClicked()
    {
        Debug.Log("backClicked: " + this.displayingWebView);
        this.updateTopNavBarButton();
        // The order of checks matters: an open web view is closed first, then the panel stack
        // steps back, and only at the first panel does the scene unload.
        if (displayingWebView)
        {
            // The title is reset from the active panel because loadWebView may have replaced it.
            updateTopBarTitle(activePanelController);
            closeWebView();
        }
        else if (activePanelIndex > 0)
        {
            base.backClicked();
        }
        else
        {
            backToHomeScene();
        }
    }
    private void backToHomeScene()
    {
        showPanelWhenStart = null;
        SceneManager.UnloadSceneAsync("SettingsScene");
    }
    #endregion

    #region Change Panel

    public void panelWillChangeToLanguagePanel()
    {
        this.changePanels(this.languagePanels);
    }

    public void panelWillChangeToUnitOfMeasurePanel()
    {
        this.changePanels(this.unitOfMeasurePanels);
    }

    public void panelWillChangeToFitnessTrackerPanel()
    {
        this.changePanels(this.fitnessTrackerPanels);
    }

    public void panelWillChangeToAboutMyDNAPanel()
    {
        this.changePanels(this.aboutAppPanels);
    }

    public void panelWillChangeToChangeNicknamePanel()
    {
        this.changePanels(this.changeNicknamePanels);
    }

    public void panelWillChangeToChangePasswordPanel()
    {
        this.changePanels(this.changePasswordPanels);
    }

    /// <summary>
    /// Keeps element 0 and replaces everything after it: with [list, a, b] and languagePanels
    /// [lang], the result is [list, lang]. At least one controller must already be in the list;
    /// otherwise RemoveRange gets a negative count and throws. Each new panel is then initialized
    /// with this manager.
    /// </summary>
    void changePanels(List<BasePanelController> panels)
    {
        var fromPanelIdx = panelControllers.Count;

        panelControllers.RemoveRange(1, panelControllers.Count - 1);
        panelControllers.AddRange(panels);

        Debug.Log("change panels");

        foreach (BasePanelController panel in panels)
        {
            panel.init(this);                                   //BasePanelController must be initialized first
        }
    }
    #endregion

    #region webView related function
    /// <summary>
    /// Passes false to subscribers, marking a close not triggered by the page result;
    /// closeWebViewEmptyResult passes true.
    /// </summary>
    public void closeWebView()
    {
        hideWebView();
        if (WebViewDidClose != null)
        {
            WebViewDidClose(false);
        }
    }

    /// <summary>
    /// Deactivates and hides the view and stops loading, then clears the displayed flag. It also
    /// restores the title from the active panel and swaps the close button back to back.
    /// </summary>
    void hideWebView()
    {
        webView.gameObject.SetActive(false);
        this.displayingWebView = false;
        webView.Hide(false, UniWebViewTransitionEdge.None, 0.4f, null);
        webView.Stop();

        this.updateTopBarTitle(this.activePanelController);
        this.updateTopNavBarButton();
    }

    void closeWebViewEmptyResult()
    {
        hideWebView();
        if (WebViewDidClose != null)
        {
            WebViewDidClose(true);
        }
    }

    /// <summary>
    /// settingsTopBarTitle is a localization key that is upper-cased into the title; when it is
    /// null, the current title stays. The view is activated and loading starts, but it becomes
    /// visible only when the load completes successfully.
    /// </summary>
    public void loadWebView(string urlStr, string settingsTopBarTitle = null, bool isShowToolBar = false)
    {
        if (settingsTopBarTitle != null)
        {
            this.topBarTitle.text = LocalizationManager.I.getVal(settingsTopBarTitle).ToUpper();
        }

        this.displayingWebView = true;
        this.updateTopNavBarButton();
        webView.gameObject.SetActive(true);
        webView.Load(urlStr);
    }
    #endregion

    #region handle js event
    void evalJsFinished(UniWebView webView, string result)
    {
        // An empty body counts as a finished result and closes the view.
        if (result.Length == 0)
        {
            closeWebViewEmptyResult();
        }
        else
        {
            // Anything before the first brace is dropped so that markup around a JSON body can be
            // parsed; with no brace, the view stays open.
            var start = result.IndexOf("{");
            if (start < 0)
            {
                return;
            }
            result = result.Substring(start);

            // A body that fails to parse is ignored and the view stays open; only a parsed object
            // with a "summary" field closes it.
            try
            {
                JSONObject resultJson = new JSONObject(result);

                if (resultJson != null)
                {
                    if (resultJson.HasField("summary"))
                    {
                        this.closeWebViewEmptyResult();
                    }
                }
            }
            catch (Exception)
            {
                return;
            }
        }
    }
    #endregion
}
