/*
 * Shows the settings "about" list. Its entries slide in from the left one after another and slide
 * back out on leave, and taps on its buttons open a phone call, email, in-app web view or external
 * page. showPanel calls resetPanel first, which fills the version and support email texts and
 * parks each entry at -canvasWidth. That way every showing starts off screen.
 */
using System.Collections.Generic;
using DG.Tweening;
using AlreDex.Utils;
using UnityEngine;
using UnityEngine.UI;

public class SettingAboutPanelController : BasePanelController
{
    public List<GameObject> settingContentObjs;

    public Text versionText;
    
    public Text contactUsEmailText;
    
    [Space(10)]
    public string faqEnURL = "https://www.healthapp.example/faq/";

    public string faqCURL = "https://www.healthapp.example/zh_sg/faq/";

    [Space(10)]
    public string supportTel = "6500000000";

    void resetPanel()
    {
        versionText.text = string.Format("{0}{1}", LocalizationManager.I.getVal("version"), Application.version);
        foreach (GameObject go in settingContentObjs)
        {
            setObjectX(go, -canvasWidth);
        }
        contactUsEmailText.text = SystemConfigManager.I.currentConfiguration.supportEmail;
    }

    public override Sequence showPanel(BasePanelController fromPanel)
    {
        resetPanel();
        float animationDuration = 0.5f;

        Sequence seq = DOTween.Sequence();

        foreach (GameObject go in settingContentObjs)
        {
            RectTransform rt = go.GetComponent<RectTransform>();
            // Each entry starts at duration / count × index. With 4 entries, each starts 0.125 s
            // after the previous one and ends with its x at half its own width. IndexOf returns
            // the first match, so an object listed twice gets the same start time both times.
            seq.Insert(animationDuration / settingContentObjs.Count * settingContentObjs.IndexOf(go),
                rt.DOAnchorPosX(rt.sizeDelta.x / 2, animationDuration));
        }

        seq.SetEase(Ease.OutCubic);
        return seq;
    }

    public override Sequence leavePanel(BasePanelController toPanel, bool isForward)
    {
        float animationDuration = 0.5f;
        int i = 0;

        // The staggered leaveSeq is appended to this outer sequence, and the outer one is what the
        // caller receives.
        Sequence leaveEachSeq = DOTween.Sequence();

        Sequence leaveSeq = DOTween.Sequence();

        foreach (GameObject go in settingContentObjs)
        {
            RectTransform rt = go.GetComponent<RectTransform>();
            leaveSeq.Insert(animationDuration / settingContentObjs.Count * i,
                rt.DOAnchorPosX(-canvasWidth, animationDuration));

            i++;
        }

        leaveSeq.SetEase(Ease.OutCubic);
        leaveEachSeq.Append(leaveSeq);
        return leaveEachSeq;
    }

    public void didClickSettingButton(CustomButton btn)
    {
        // The action depends on the name of the button's parent transform. A name matching none of
        // the cases does nothing, but the action-done event below still fires.
        string topParentName = btn.GetComponent<RectTransform>().parent.name;
        if (topParentName.Equals("Phone"))
        {
            Application.OpenURL("tel://" + supportTel);
        }
        else if (topParentName.Equals("Email"))
        {
            Application.OpenURL("mailto:" + SystemConfigManager.I.currentConfiguration.supportEmail);
        }
        else if (topParentName.Equals("TermsAndConditions"))
        {
            // The web view URLs are localization keys, so each language can point to its own page.
            loadWebView(LocalizationManager.I.getVal("termsOfServiceURL"));
        }
        else if (topParentName.Equals("PrivacyPolicy"))
        {
            loadWebView(LocalizationManager.I.getVal("termsOfPrivacyURL"));
        }
        else if (topParentName.Equals("FAQ"))
        {
            loadWebView(LocalizationManager.I.getVal("faqURL"));
        }
        else if (topParentName.Equals("VisitWebsite"))
        {
            Application.OpenURL(LocalizationManager.I.getVal("visitWebsiteUrl"));
        }

        fireOnActionDoneEvent();
    }

    private void loadWebView(string url)
    {
        // The cast throws InvalidCastException unless the controlling scene manager is a
        // SettingsSceneManager.
        SettingsSceneManager sm = (SettingsSceneManager) ControllingSceneManager;
        sm.loadWebView(url, null, false);
    }
}
