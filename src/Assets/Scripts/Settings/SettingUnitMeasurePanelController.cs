/*
 * Drives the unit-of-measure settings panel. When shown, it ticks the weight and height cells
 * matching the user's stored units and slides the content rows in one after another; when left, it
 * slides them back out. Clicking a cell ticks it alone within its group and writes the matching
 * unit to the user. Cells are linked to units only by their GameObject names, compared in lower
 * case against "kilogram", "pound", "centimeter" and "inch".
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using DG.Tweening;
using System.Linq;
using System;

public class SettingUnitMeasurePanelController : BasePanelController
{
    /// <summary>
    /// Each row is parked at x = -canvasWidth and animated in the order of its position in this
    /// list, so the list order sets the stagger order.
    /// </summary>
    public List<GameObject> settingContentObjs;  //The order should be same as the hierachy order.

    public List<SettingToggleCell> weightCells;
    public List<SettingToggleCell> heightCells;

    #region Init Panel
    private void resetPanel()
    {
        foreach (GameObject obj in settingContentObjs)
        {
            setObjectX(obj, -this.canvasWidth);
        }

        this.clearCellTick(weightCells);
        this.clearCellTick(heightCells);

        // Falls back to "kilogram" when the stored unit is neither kg nor lbs; height falls back
        // to "centimeter" the same way.
        string weightStr = "kilogram";
        if (User.I.SelectedWeightUnit.Equals(WeightUnitType.kg))
        {
            weightStr = "kilogram";
        }
        else if (User.I.SelectedWeightUnit.Equals(WeightUnitType.lbs))
        {
            weightStr = "pound";
        }

        string heightStr = "centimeter";
        if (User.I.SelectedHeightUnit.Equals(HeightUnitType.cm))
        {
            heightStr = "centimeter";
        }
        else if (User.I.SelectedHeightUnit.Equals(HeightUnitType.inch))
        {
            heightStr = "inch";
        }

        //Select the cell that match the current setting
        foreach (SettingToggleCell cell in weightCells)
        {
            if (cell.name.ToLower().Equals(weightStr))
            {
                cell.cellDidSelect(true);
            }
        }

        foreach (SettingToggleCell cell in heightCells)
        {
            if (cell.name.ToLower().Equals(heightStr))
            {
                cell.cellDidSelect(true);
            }
        }
    }
    #endregion

    #region Base Panel Controller
    public override Sequence showPanel(BasePanelController fromPanel)
    {
        resetPanel();
        //animation get every child object
        float duration = 0.5f;
        
        Sequence seq = DOTween.Sequence();

        foreach (GameObject obj in settingContentObjs)
        {
            RectTransform rtf = obj.GetComponent<RectTransform>();
            // Each row starts at duration / count * index, so with 4 rows the starts are 0, 0.125,
            // 0.25 and 0.375 s, and each slides over 0.5 s to x equal to half its own width.
            seq.Insert(duration / (float)settingContentObjs.Count * settingContentObjs.IndexOf(obj), rtf.DOAnchorPosX(rtf.sizeDelta.x / 2f, duration));
        }

        seq.SetEase(Ease.OutQuad);

        return seq;
    }
    public override Sequence leavePanel(BasePanelController toPanel, bool isForward)
    {
        //animation get every child object
        float duration = 0.5f;
        int idx = 0;

        Sequence resultSeq = DOTween.Sequence();

        Sequence seq = DOTween.Sequence();
        foreach (GameObject obj in settingContentObjs)
        {
            RectTransform rtf = obj.GetComponent<RectTransform>();
            // Uses the same stagger as showPanel, with a running counter; each row slides back to
            // x = -canvasWidth, which is where resetPanel parks it before the next showing.
            seq.Insert(duration / (float)settingContentObjs.Count * idx++, rtf.DOAnchorPosX(-this.canvasWidth, duration));
        }
        seq.SetEase(Ease.OutQuad);
        resultSeq.Append(seq);
        
        return resultSeq;
    }
    #endregion

    #region taggle relaterd function
    void clearCellTick(List<SettingToggleCell> cells)
    {
        foreach (SettingToggleCell cell in cells)
        {
            cell.cellDidSelect(false);
        }
    }
    #endregion

    #region override button related function
    /// <summary>
    /// Clearing the whole group before ticking the clicked cell keeps a single tick. A cell named
    /// neither "kilogram" nor "pound" is still ticked but leaves the stored unit unchanged.
    /// </summary>
    public void didClickWeightUnit(SettingToggleCell cell)
    {
        var btnName = cell.name.ToLower();
        this.clearCellTick(weightCells);
        cell.cellDidSelect(true);

        if (btnName.Equals("kilogram"))
        {
            User.I.SelectedWeightUnit = WeightUnitType.kg;
        }
        else if (btnName.Equals("pound"))
        {
            User.I.SelectedWeightUnit = WeightUnitType.lbs;
        }
    }

    /// <summary>
    /// Works like didClickWeightUnit for the height group, mapping "centimeter" to cm and "inch" to
    /// inch.
    /// </summary>
    public void didClickHeightUnit(SettingToggleCell cell)
    {
        var btnName = cell.name.ToLower();
        this.clearCellTick(heightCells);
        cell.cellDidSelect(true);
        
        if (btnName.Equals("centimeter"))
        {
            User.I.SelectedHeightUnit = HeightUnitType.cm;
        }
        else if (btnName.Equals("inch"))
        {
            User.I.SelectedHeightUnit = HeightUnitType.inch;
        }
    }
    #endregion
}
