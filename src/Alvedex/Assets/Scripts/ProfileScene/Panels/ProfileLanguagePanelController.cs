/*
 * Shows one selectable cell per supported language, slides the cells in from the left with
 * staggered starts, and slides the unselected ones out again. init has to run first: it stores the
 * profile scene manager and hides the template. Each showPanel rebuilds the cells from the
 * localization manager's list, so the list and the current language are read fresh every time. A
 * click on a cell sets the current language, updates the selected state of every cell and plays
 * the exit animation. It then asks for a localization file update and goes back once that call
 * reports.
 */
using System.Collections.Generic;
using System;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using AlreDex;
using AlreDex.Utils;
using AlreDex;

public class ProfileLanguagePanelController : BasePanelController
{
    private ProfileSceneManager _manager;

    public RectTransform languageContainer;
    public SettingLanguageToggleCell template;
    List<SettingLanguageToggleCell> createdCells = new List<SettingLanguageToggleCell>();

    public override void init(BaseSceneManager manager)
    {
        base.init(manager);
        this._manager = (ProfileSceneManager)manager;
        // The template serves only as a prototype for cloning, so it stays inactive; each clone is
        // turned on separately in recreatePanel.
        this.template.gameObject.SetActive(false);
    }

    private void recreatePanel()
    {
        foreach (SettingLanguageToggleCell cell in this.createdCells)
        {
            // DestroyImmediate removes the old cells right away, so the container holds only the
            // new set before the clones are added.
            UnityEngine.Object.DestroyImmediate(cell.gameObject);
        }
        this.createdCells.Clear();

        Debug.Log("supporting language: " + Singleton<LocalizationManager>.I.supportingLanguage.Count);

        foreach (AppLanguage lang in Singleton<LocalizationManager>.I.supportingLanguage)
        {
            Debug.Log("creating cell for language: " + lang);
            GameObject go = GameObject.Instantiate(this.template).gameObject;
            // Passing false keeps the clone's local layout values instead of keeping its world
            // position under the new parent.
            go.transform.SetParent(this.languageContainer, false);
            SettingLanguageToggleCell cell = go.GetComponent<SettingLanguageToggleCell>();
            this.createdCells.Add(cell);
            cell.language = lang;
            go.SetActive(true);
            cell.languageText.text = Singleton<LocalizationManager>.I.getAppLanguageDisplayName(lang);
            // Only the cell whose language matches the current language starts out selected.
            cell.cellDidSelect(cell.language == Singleton<LocalizationManager>.I.currentLanguage);
        }
    }
    
    private void resetPanel()
    {
        this.recreatePanel();
        foreach (SettingLanguageToggleCell cell in this.createdCells)
        {
            // Puts every cell one canvas width to the left, which is the off-screen start point
            // that showPanel animates from.
            this.setObjectX(cell.gameObject, -canvasWidth);
        }
    }

    public override Sequence showPanel(BasePanelController fromPanel)
    {
        this.resetPanel();
        var duration = 0.5f;

        Sequence seq = DOTween.Sequence();

        foreach (SettingLanguageToggleCell cell in this.createdCells)
        {
            var rect = cell.gameObject.GetComponent<RectTransform>();
            // Each cell's start is delayed by duration / count × index, so with 4 cells the delays
            // are 0, 0.125, 0.25 and 0.375 s. Each cell ends at an x of half its own width.
            seq.Insert(duration / this.createdCells.Count * this.createdCells.IndexOf(cell), rect.DOAnchorPosX(rect.sizeDelta.x / 2, duration));
        }

        seq.SetEase(Ease.OutCubic);
        return seq;
    }

    public override Sequence leavePanel(BasePanelController toPanel, bool isForward)
    {
        var duration = 0.5f;
        var delayIndex = 0;

        Sequence seq = DOTween.Sequence();

        foreach (SettingLanguageToggleCell cell in this.createdCells)
        {
            // The selected language's cell stays visible. delayIndex counts only the cells that
            // move, so their starts have no gaps, but each step is still sized by the full cell
            // count.
            if (cell.language != Singleton<LocalizationManager>.I.currentLanguage)
            {
                var rect = cell.gameObject.GetComponent<RectTransform>();
                seq.Insert(duration / this.createdCells.Count * delayIndex, rect.DOAnchorPosX(-canvasWidth, duration));
                delayIndex++;
            }
        }

        seq.SetEase(Ease.OutCubic);
        return seq;
    }
    
    public void didClickLangButton(CustomButton btn)
    {
        SettingLanguageToggleCell cell = btn.GetComponentInParent<SettingLanguageToggleCell>();
        Singleton<LocalizationManager>.I.currentLanguage = cell.language;

        foreach (SettingToggleCell otherCells in createdCells)
        {
            otherCells.cellDidSelect(otherCells == cell);
        }

        {
            var seq = this.leavePanel(null, true);
            seq.Play();
        }

        // Going back waits for the update callback and does not depend on the value of success.
        Singleton<LocalizationManager>.I.updateLocalizationFile((bool success) =>
        {
            this._manager.backClicked();
        });
    }
}
