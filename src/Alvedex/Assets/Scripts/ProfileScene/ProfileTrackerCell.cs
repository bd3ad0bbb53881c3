/*
 * Shows one tracker's logo, name and connection status, with green text for connected and grey for
 * not connected. The parameterless updateCell loads the logo and the title. The one-flag overload
 * sets the status from the tracker's is_synced value and can also refresh that basic info. The
 * two-flag overload sets the status from its first flag alone.
 */
using UnityEngine;
using UnityEngine.UI;
using AlreDex;
using AlreDex.Utils;

[RequireComponent(typeof(RectTransform))]
public class ProfileTrackerCell : MonoBehaviour {
    public ImageLoader imageLoader;
    public Text title;
    public Text statusText;

    [HideInInspector]
    public ValidicTracker tracker;

    void updateCell()
    {
        if (this.tracker != null)
        {
            // System.Uri throws if logo_url is null or is not a valid absolute URI.
            this.imageLoader.load(new System.Uri(this.tracker.logo_url), false);
            this.title.text = this.tracker.name;
        }
    }

    public void updateCell(bool isUpdateBasicInfo)
    {
        if(this.tracker != null)
        {
            this.statusText.color = this.tracker.is_synced ? new Color(0.3137255f, 0.7254902f, 0.23137255f) : new Color(0.76862746f, 0.76862746f, 0.76862746f);
            this.statusText.text = this.tracker.is_synced ? Singleton<LocalizationManager>.I.getVal("connected") : Singleton<LocalizationManager>.I.getVal("notConnected");
        }

        if (isUpdateBasicInfo)
        {
            this.updateCell();
        }
    }

    public void updateCell(bool isForceConnected, bool isUpdateBasicInfo)
    {
        // The status comes only from the flag and never reads the tracker, so this overload also
        // works while the tracker is null.
        this.statusText.color = isForceConnected ? new Color(0.3137255f, 0.7254902f, 0.23137255f) : new Color(0.76862746f, 0.76862746f, 0.76862746f);
        this.statusText.text = isForceConnected ? Singleton<LocalizationManager>.I.getVal("connected") : Singleton<LocalizationManager>.I.getVal("notConnected");
    }
}
