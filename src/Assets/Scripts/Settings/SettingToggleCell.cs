/*
 * Keeps a selected flag for a list cell and shows exactly one of two images: the tick when
 * selected, the untick otherwise.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(RectTransform))]
public class SettingToggleCell : MonoBehaviour
{
    public Image tickImg;
    public Image untickImg;
    bool _isSelected;

    public void cellDidSelect(bool isSelected)
    {
        this._isSelected = isSelected;
        this.tickImg.gameObject.SetActive(isSelected);
        this.untickImg.gameObject.SetActive(!isSelected);
    }

    public bool isCellSelected()
    {
        return _isSelected;
    }
}
