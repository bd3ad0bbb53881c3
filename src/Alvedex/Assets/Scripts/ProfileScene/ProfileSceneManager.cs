/*
 * Coordinates the profile scene's panels. It keeps the first entry of panelControllers and swaps
 * everything after it for one of four configured lists. When the target is the index panel it
 * fades the overlay out and slides the top bar away, and otherwise it shows both. It also sets the
 * bar title and save button for each panel. A displayingWebView flag swaps the back button for a
 * close button and makes back handle the web view state first, and WebViewDidClose is raised with
 * false when the user closes it and true when an evaluated script result is empty or has a summary
 * field.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using System;
using AlreDex;
using AlreDex;
using AlreDex.Utils;

public class ProfileSceneManager : BaseMenuSceneManager
{
    [HideInInspector]
    public static string showPanelWhenStart;

    public CustomButton backBtn;
    public CustomButton closeBtn;
    public CustomButton menuBtn;

    /// <summary>
    /// Set by loadWebView and read by the back handler and the button visibility code.
    /// </summary>
    bool displayingWebView = false;
    public Text topBarTitle;

    public List<BasePanelController> profileInfoPanels;
    public List<BasePanelController> languagePanels;
    public List<BasePanelController> changePwPanels;
    public List<BasePanelController> fitnessTrackerPanels;

    public event Action<bool> WebViewDidClose;
    public GameObject subPanelParent;
    public GameObject topNavBar;
    public CustomButton saveBtn;
    public GameObject loadingIndicator;
    public DoneSuccessPanel successPanel;

    protected override void Awake()
    {
        base.Awake();
        this.subPanelParent.gameObject.SetActive(false);
        // A zero-duration fade makes the overlay transparent at once, so the first sub-panel fades
        // it in from 0.
        this.subPanelParent.GetComponent<RawImage>().DOFade(0f, 0f);
    }
    
    private void updateTopNavBarButton()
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
        // seq.Duration(true) is read as each Insert runs, so the overlay and top bar tweens last
        // as long as the panel tweens already in the sequence. Returning to the index panel moves
        // the top bar up by its own height.
        if (panelControllers[toIndex] is ProfileIndexPanelController)
        {
            seq.Insert(0, this.subPanelParent.GetComponent<RawImage>().DOFade(0f, seq.Duration(true)));
            seq.Insert(0, this.topNavBar.GetComponent<RectTransform>().DOAnchorPosY(this.topNavBar.GetComponent<RectTransform>().rect.height, seq.Duration(true)));
            // OnComplete sets the sequence's single completion callback, so the overlay is
            // deactivated only after the whole transition ends.
            seq.OnComplete(() =>
            {
                this.subPanelParent.SetActive(false);
            });
        } else
        {
            // The overlay is activated before its fade starts so that the fade is visible.
            this.subPanelParent.SetActive(true);
            seq.Insert(0, this.subPanelParent.GetComponent<RawImage>().DOFade(1f, seq.Duration(true)));
            seq.Insert(0, this.topNavBar.GetComponent<RectTransform>().DOAnchorPosY(0f, seq.Duration(true)));
        }

        this.updateTopBarTitle(panelControllers[toIndex]);
    }

    void updateTopBarTitle(BasePanelController panel)
    {
        // The save button and spinner are hidden by default, and panels other than these two keep
        // the title they had.
        this.saveBtn.gameObject.SetActive(false);
        this.loadingIndicator.SetActive(false);

        if (panel is ProfileInformationPanelController)
        {
            this.topBarTitle.text = Singleton<LocalizationManager>.I.getVal("personalInformation");
            this.saveBtn.gameObject.SetActive(true);
        }
        else if (panel is ProfileChangePasswordPanelController)
        {
            this.topBarTitle.text = Singleton<LocalizationManager>.I.getVal("changePassword");
        }
    }

    public override void backClicked()
    {
        Debug.Log("backClicked: " + this.displayingWebView);
        // The buttons are refreshed from the flag before it is checked, so they reflect the state
        // before any close.
        this.updateTopNavBarButton();
        if (displayingWebView)
        {
            this.updateTopBarTitle(this.activePanelController);
            this.closeWebView();
        }
        else if (this.activePanelIndex > 0)
        {
            base.backClicked();
        }
    }

    private void backToHomeScene()
    {
        showPanelWhenStart = null;
        base.backClicked();
    }

    public void panelWillChangeToProfileInfoPanel()
    {
        this.changePanels(this.profileInfoPanels);
    }

    public void panelWillChangeToLanguagePanel()
    {
        this.changePanels(this.languagePanels);
    }

    public void panelWillChangeToChangePasswordPanel()
    {
        this.changePanels(this.changePwPanels);
    }

    public void panelWillChangeToFitnessTrackerPanel()
    {
        this.changePanels(this.fitnessTrackerPanels);
    }

    private void changePanels(List<BasePanelController> panels)
    {
        int oriCount = this.panelControllers.Count;
        // For example, [index, A, B] with panels [C] becomes [index, C]. An empty list makes
        // RemoveRange throw because the count would be -1.
        this.panelControllers.RemoveRange(1, this.panelControllers.Count - 1);
        this.panelControllers.AddRange(panels);

        // Swapped-in panels are initialised again on every swap.
        foreach (BasePanelController p in panels)
        {
            p.init(this);
        }
    }

    public void closeWebView()
    {
        this.hideWebView();
        // The null check is needed because an event with no subscribers is null.
        if (this.WebViewDidClose != null)
        {
            this.WebViewDidClose(false);
        }
    }

    private void hideWebView()
    {
        return;
    }

    void closeWebViewEmptyResult()
    {
        this.hideWebView();
        if (this.WebViewDidClose != null)
        {
            this.WebViewDidClose(true);
        }
    }
    
    public void loadWebView(string urlStr, string settingsTopBarTitle = null, bool isShowToolBar = false)
    {
        if (settingsTopBarTitle != null)
        {
            this.topBarTitle.text = Singleton<LocalizationManager>.I.getVal(settingsTopBarTitle).ToUpper();
        }
        
        this.displayingWebView = true;
        this.updateTopNavBarButton();
        return;
    }

    /// <summary>
    /// A null result would throw at Length. For example, "x{"summary":1}" is cut at the first "{",
    /// parses, has summary and closes with true, while a result with no "{" or a JSON parse error
    /// is ignored.
    /// </summary>
    private void evalJsFinished(UniWebView webView, string result)
    {
        if (result.Length == 0)
        {
            this.closeWebViewEmptyResult();
        }
        else
        {
            int startIndex = result.IndexOf("{");
            if (startIndex < 0) return;
            result = result.Substring(startIndex);

            try
            {
                JSONObject json = new JSONObject(result);
                if (json != null)
                {
                    if (json.HasField("summary"))
                    {
                        this.closeWebViewEmptyResult();
                    }
                }
            }
            catch (Exception)
            {
            }
        }
    }

    /// <summary>
    /// Only activates the success panel, and nothing shown here hides it again.
    /// </summary>
    public void showSuccessPanel()
    {
        this.successPanel.gameObject.SetActive(true);
    }
}
