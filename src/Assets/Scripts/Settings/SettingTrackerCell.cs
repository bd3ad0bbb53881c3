/*
 * Extends the toggle cell to show a tracker's logo, name and excerpt. When asked to show sync
 * state, it hides both tick images and shows a text instead, reading the localized "connected" for
 * a synced tracker and empty otherwise.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(RectTransform))]
public class SettingTrackerCell : SettingToggleCell
{
    public ImageLoader imageLoader;
    public Text title;
    public Text description;
    public Text contentText; //available for connect / view data
    [HideInInspector]
    public ValidicTracker tracker;

    private void Start()
    {
    }

    #region Public Custom Interface
    public void updateCell()
    {
        imageLoader.load(new Uri(this.tracker.logo_url));
        this.title.text = this.tracker.name;
        this.description.text = this.tracker.excerpt;
    }

    /// <summary>
    /// With showSynced false, the tick images and content text are left as they were, and only the
    /// tracker fields are refreshed.
    /// </summary>
    public void updateCell(bool showSynced)
    {
        if (showSynced)
        {
            contentText.text = this.tracker.is_synced ? LocalizationManager.I.getVal("connected") : string.Empty;
            contentText.gameObject.SetActive(showSynced);
            tickImg.gameObject.SetActive(!showSynced);
            untickImg.gameObject.SetActive(!showSynced);
        }

        updateCell();
    }
    #endregion

    // Update is called once per frame
    void Update()
    {

    }
}
