/*
 * Colours one period button: the button whose period equals the selected one gets a filled
 * background in the main colour, while the others show main-colour text.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(RectTransform))]
public class HistoryPeriodButton : MonoBehaviour
{
    public Image bgImg;
    public Text text;
    public HomeHistoryPeriod period;

    public void updateUI(Color color, Color normalBGColor, Color normalTextColor, HomeHistoryPeriod p)
    {
        bgImg.color = period != p ? normalBGColor : color;
        text.color = period != p ? color : normalTextColor;
    }
}
