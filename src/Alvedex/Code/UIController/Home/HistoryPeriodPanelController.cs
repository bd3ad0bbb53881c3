/*
 * Keeps the selected history period and the main colour, and repaints the border lines and every
 * button whenever either changes. Each repaint also reports the selected period through the
 * callback, so init and colour changes notify listeners, not only button clicks.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

using AlreDex;

[RequireComponent (typeof (RectTransform))]
public class HistoryPeriodPanelController : MonoBehaviour
{
    public Image border;
    public Image leftLine;
    public Image rightLine;
    public List<HistoryPeriodButton> buttons;
    public delegate void OnHistoryPeriodButtonsClicked(HomeHistoryPeriod historyPeriod);
    public OnHistoryPeriodButtonsClicked onHistoryPeriodButtonsClicked;

    [Space(10)]
    [Header("Config")]
    [Tooltip("Normal Background Color")]
    public Color normalBGColor = new Color(1f, 1f, 1f, 0f);
    [Tooltip("Normal Text Color")]
    public Color normalTextColor = Color.white;

    [HideInInspector]
    public HomeHistoryPeriod selectedPeriod;

    [HideInInspector]
    public Color mainColor;

    public void init(Color color)
    {
        this.mainColor = color;
        updateUI();
    }

    /// <summary>
    /// Stores the clicked button's period; the repaint then highlights it and notifies the
    /// listener.
    /// </summary>
    public void didSelectHistoryPeriod(HistoryPeriodButton btn)
    {
        this.selectedPeriod = btn.period;
        updateUI();
    }

    public void didChangeMainColor(Color color)
    {
        this.mainColor = color;
        updateUI();
    }

    private void updateUI()
    {
        // The border and both lines always take the main colour.
        border.color = leftLine.color = rightLine.color = mainColor;

        foreach (var b in buttons)
        {
            b.updateUI(mainColor, normalBGColor, normalTextColor, selectedPeriod);
        }

        // Action to update period chart UI
        if (onHistoryPeriodButtonsClicked != null)
        {
            onHistoryPeriodButtonsClicked(selectedPeriod);
        }
    }
}
