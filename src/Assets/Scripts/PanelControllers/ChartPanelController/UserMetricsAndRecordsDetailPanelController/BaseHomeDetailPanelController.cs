/*
 * Abstract base for home detail panels. Like the chart base, it declares transition sequences and
 * fades the stat and history groups, but it also activates a group before fading it in and
 * deactivates it once a fade-out completes. It also rebuilds list content under a container.
 * updateEmptyView replaces the list with a single empty-state item. updateRecordListView writes
 * one row per day that has a nonzero value, plus a summary title per seven-day group. Both take
 * the caller's list of created objects, destroy its contents and refill it, so the caller must
 * keep passing the same list.
 */
using DG.Tweening;
using AlreDex.Utils;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public abstract class BaseHomeDetailPanelController : BaseHomePanelController
{
	public CanvasGroup statGroup;
	public CanvasGroup historyGroup;

    public abstract Sequence showPanel(BaseHomeDetailPanelController fromPanel);

    public abstract Sequence leavePanel(BaseHomeDetailPanelController toPanel, bool isForward);

    public virtual Sequence showHistoryPanel()
    {
        // The group is activated before the fade starts, so the fade-in is visible.
        this.historyGroup.gameObject.SetActive(true);
        Sequence seq = DOTween.Sequence();
        seq.Insert(0, this.historyGroup.DOFade(1, toggleModeDuration));
        return seq;
    }
    public virtual Sequence hideHistoryPanel()
	{
		Sequence seq = DOTween.Sequence();
		seq.Insert(0, this.historyGroup.DOFade(0, toggleModeDuration));
        // Deactivation waits for the fade-out to finish. Hidden groups then stop taking input and
        // layout.
        seq.OnComplete(() =>
        {
            this.historyGroup.gameObject.SetActive(false);
        });
        return seq;
	}
	public virtual Sequence showStatPanel()
	{
        this.statGroup.gameObject.SetActive(true);
        Sequence seq = DOTween.Sequence();
        seq.Insert(0, this.statGroup.DOFade(1, toggleModeDuration));

        return seq;
	}
	public virtual Sequence hideStatPanel()
	{
		Sequence seq = DOTween.Sequence();
		seq.Insert(0, this.statGroup.DOFade(0, toggleModeDuration));
        seq.OnComplete(() =>
        {
            this.statGroup.gameObject.SetActive(false);
        });
        return seq;
	}


    public virtual void resizePanelContainer()
    {
        
    }


    public void updateEmptyView(ref List<GameObject> createdGameObj, ref Transform container, string titleStr, string descriptionStr, EmptyStateContentController emptyStateContentPrefab)
    {
        foreach (var item in createdGameObj)
        {
            GameObject.DestroyImmediate(item);
        }
        createdGameObj.Clear();
        Debug.Log("update empty view");
            // The new item is placed first under the container, above any children the list did
            // not create.
            EmptyStateContentController newItem = Instantiate(emptyStateContentPrefab);
            newItem.transform.SetParent(container, false);
            newItem.transform.SetAsFirstSibling();
            newItem.updateUI(titleStr, descriptionStr);
            createdGameObj.Add(newItem.gameObject);
            Debug.Log("updateUI: " + titleStr + ", descriptionStr: " + descriptionStr);
    }
    /// <summary>
    /// Walks the last dayCount days from oldest to newest. A day gets a row when datetimeList has
    /// an entry for that date with a nonzero value. Whenever i is a multiple of 7 and the group's
    /// total is nonzero, a title is added.
    /// </summary>
    public void updateRecordListView(int dayCount, string titleUnitStr, ref List<GameObject> createdGameObj, ref Transform container, LogChartGroupTitleController titlePrefab, LogChartGroupBodyController bodyPrefab, float[] dataList, System.DateTime[] datetimeList, System.Action callBack = null, bool isTitleShowDiffVal = false, bool isTitleShowAvgVal = false, string titleSubfix = "",string thisWeekTitleStr = "THIS_WEEK", string lastWeekTitleStr = "lastWeek")
    {
        // The method returns before touching existing rows only when both arrays are null.
        if (datetimeList == null && dataList == null)
        {
            return;
        }

        foreach (var item in createdGameObj)
        {
            GameObject.DestroyImmediate(item);
        }
        createdGameObj.Clear();
        float weekTotal = 0;
        float dataValue = 0;
        string todayDateStr = string.Empty;
        bool isFound = false;
        try
        {
            List<float> thisWeekValues = new List<float>();
            for (int i = dayCount - 1; i >= 0; i--)
            {
                dataValue = 0;
                todayDateStr = string.Empty;
                isFound = false;
                System.DateTime today = System.DateTime.Today.AddDays(-i);
                // The first entry whose date matches wins. A zero value ends the search without
                // marking the day as found, so that day gets no row.
                for (int j = 0; j < datetimeList.Length; j++)
                {
                    System.DateTime dt = datetimeList[j];
                    if (dt.Date == today.Date)
                    {
                        dataValue = dataList[j];
                        if (dataValue == 0)
                        {
                            break;
                        }
                        weekTotal += dataValue;
                        isFound = true;
                        break;
                    }
                }
                if (isFound)
                {
                    LogChartGroupBodyController newItem = Instantiate(bodyPrefab);
                    newItem.transform.SetParent(container, false);
                    // Each new item is placed at the top, so the finished list reads newest first.
                    // Each title lands above the days of its own group.
                    newItem.transform.SetAsFirstSibling();
                    newItem.updateText(today, dataValue);
                    createdGameObj.Add(newItem.gameObject);
                    thisWeekValues.Add(dataValue);
                }
                // print one row of summary
                if (i % 7 == 0 && weekTotal != 0)
                {
                    LogChartGroupTitleController newItem = Instantiate(titlePrefab);
                    newItem.transform.SetParent(container, false);
                    newItem.transform.SetAsFirstSibling();
                    float displayVal = weekTotal;
                    if (isTitleShowDiffVal)
                    {
                        // Values were added oldest first, so the difference is newest minus
                        // oldest. For 70, 71.5 and 72 it gives 2, shown as "+2".
                        displayVal = thisWeekValues[thisWeekValues.Count - 1] - thisWeekValues[0];
                    }
                    else if (isTitleShowAvgVal)
                    {
                        displayVal = thisWeekValues.Average();
                    }
                    // "#,##0.#" keeps at most one decimal, so 1234.56 is shown as "1,234.6". A
                    // plus sign is added only for a positive difference.
                    string summaryVal = (displayVal > 0 && isTitleShowDiffVal ? "+" : string.Empty) + displayVal.ToString("#,##0.#");
                    if (i == 0)
                    {
                        newItem.updateText(LocalizationManager.I.getVal(thisWeekTitleStr), summaryVal, titleUnitStr);
                    }
                    else if (i == 7)
                    {
                        newItem.updateText(LocalizationManager.I.getVal(lastWeekTitleStr), summaryVal, titleUnitStr);
                    }
                    else
                    {
                        newItem.updateText(newItem.getFormattedDateString(today) + " " + LocalizationManager.I.getVal(titleSubfix), summaryVal, titleUnitStr);
                    }
                    createdGameObj.Add(newItem.gameObject);
                    // The running total and group values reset only after a title is written.
                    weekTotal = 0;
                    thisWeekValues.Clear();
                }
            }
        }
        catch (System.Exception e)
        {
            Debug.LogError("Error: " + e.Message + ", " + e.StackTrace);
        }
        // The callback runs even when an exception was caught above, but not after the early
        // return.
        if (callBack != null)
        {
            callBack();
        }
    }

}
