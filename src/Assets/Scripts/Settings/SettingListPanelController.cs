/*
 * Runs the settings menu list: a click is matched by the name of the button's parent object,
 * records that row's index and asks the scene manager to move to the matching sub-panel, or starts
 * the tutorial or logout. On entry every row slides in from off-canvas with staggered timing. On
 * exit every row except the selected one slides back out, so the chosen row stays on screen. A
 * logout handler added in init and removed in OnDestroy loads the login scene.
 */
using DG.Tweening;
using AlreDex.Utils;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class SettingListPanelController : BasePanelController
{
    SettingsSceneManager _manager;
    /// <summary>
    /// The indices 0–7 set in didClickSettingButton and Start refer to positions in this list, so
    /// reordering it changes which row stays visible when leaving.
    /// </summary>
    public List<GameObject> settingContentObjs;  //The order should be same as the hierachy order.

    public Text selectedLang;
    /// <summary>
    /// -1 means no row is chosen, and leavePanel then returns an empty sequence.
    /// </summary>
    int selectedIndex = -1;

    #region BasePanelController
    public override void init(BaseSceneManager manager)
    {
        base.init(manager);

        UserManager.I.UserDidLogout += UserDidLogout;
        this._manager = (SettingsSceneManager)manager;
    }

    // Use this for initialization
    void Start()
    {
        // When the scene was opened asking for the fitness tracker panel, this selects the Tracker
        // row (index 2) and moves on without waiting for a click.
        if (SettingsSceneManager.showPanelWhenStart != null && SettingsSceneManager.showPanelWhenStart.Equals("SettingFitnessTrackerPanelController"))
        {
            _manager.panelWillChangeToFitnessTrackerPanel();
            selectedIndex = 2;
            fireOnActionDoneEvent();
        }
    }

    private void OnDestroy()
    {
        UserManager.I.UserDidLogout -= UserDidLogout;
    }
    #endregion

    void resetPanel()
    {
        AppLanguage lang = LocalizationManager.I.currentLanguage;
        selectedLang.text = LocalizationManager.I.getAppLanguageDisplayName(lang);

        foreach (GameObject obj in settingContentObjs)
        {
            // Places every row one canvas width to the left, off screen, so that showPanel can
            // slide the rows in.
            setObjectX(obj, -canvasWidth);
        }
    }

    public override Sequence showPanel(BasePanelController fromPanel)
    {
        resetPanel();
        //animation get every child object
        float duration = 0.5f;

        Sequence seq = DOTween.Sequence();

        foreach (GameObject obj in settingContentObjs)
        {
            RectTransform rtf = obj.GetComponent<RectTransform>();
            // Start times are spread across the duration. With 4 rows and 0.5 s, the rows start at
            // 0, 0.125, 0.25 and 0.375 s. Each row moves to half its own width.
            seq.Insert(duration / (float)settingContentObjs.Count * settingContentObjs.IndexOf(obj), rtf.DOAnchorPosX(rtf.sizeDelta.x / 2f, duration));
        }

        seq.SetEase(Ease.OutQuad);
        seq.OnComplete(() =>
        {
        });

        return seq;
    }
    public override Sequence leavePanel(BasePanelController toPanel, bool isForward)
    {
        //animation get every child object
        float duration = 0.5f;
        int idx = 0;

        Sequence resultSeq = DOTween.Sequence();

        if (selectedIndex != -1)
        {
            Sequence seq = DOTween.Sequence();

            foreach (GameObject obj in settingContentObjs)
            {
                if (settingContentObjs.IndexOf(obj) != selectedIndex)
                {
                    RectTransform rtf = obj.GetComponent<RectTransform>();
                    // idx counts only the rows that move, so skipping the selected row leaves no
                    // gap in the stagger.
                    seq.Insert(duration / (float)settingContentObjs.Count * idx++, rtf.DOAnchorPosX(-this.canvasWidth, duration));
                }
            }
            seq.SetEase(Ease.OutQuad);
            resultSeq.Append(seq);
        }

        return resultSeq;
    }

    #region override button related function
    public void didClickSettingButton(CustomButton btn)
    {
        var btnName = btn.GetComponent<RectTransform>().parent.name;
        if (btnName.Equals("Language"))
        {
            this._manager.panelWillChangeToLanguagePanel();
            selectedIndex = 0;
        }

        if (btnName.Equals("UnitOfMeasure"))
        {
            this._manager.panelWillChangeToUnitOfMeasurePanel();
            selectedIndex = 1;
        }

        if (btnName.Equals("Tracker"))
        {
            this._manager.panelWillChangeToFitnessTrackerPanel();
            selectedIndex = 2;
        }

        if (btnName.Equals("AboutMyDNA"))
        {
            this._manager.panelWillChangeToAboutMyDNAPanel();
            selectedIndex = 3;
        }

        if (btnName.Equals("ChangeNickname"))
        {
            this._manager.panelWillChangeToChangeNicknamePanel();
            selectedIndex = 4;
        }

        if (btnName.Equals("ChangePassword"))
        {
            this._manager.panelWillChangeToChangePasswordPanel();
            selectedIndex = 5;
        }

        if (btnName.Equals("ShowTutorial"))
        {
            selectedIndex = 6;
            // ShowTutorial sets the flag and goes back instead of opening a sub-panel.
            User.I.shouldShowTutorPanel = true;

            this._manager.backClicked();
        }

        if (btnName.Equals("LogOut"))
        {
            selectedIndex = 7;
            UserManager.I.logout();
        }


        fireOnActionDoneEvent();
    }

    private void UserDidLogout()
    {
        SceneManager.LoadSceneAsync("LoginScene");
    }
    #endregion
}
