/*
 * Drives a tab bar of buttons that each have child objects named "Image" and "Text". Start fills
 * the per-button highlight colours and paints the first button and the underline in its colour,
 * with the rest grey. setSelection changes the title key for the chosen index and, when the index
 * has a colour, runs one 0.5 s tween that moves and recolours the underline and recolours every
 * button. setSelection reads the colour list that Start builds, so it needs Start to have run
 * first.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using TMPro;
using DG.Tweening;
using AlreDex.Utils;

public class LogHistorySelectionBarController : MonoBehaviour
{

    public LocalizeText topBarTitle;
    public RectTransform underline;
    /// <summary>
    /// One colour per button, matched by index; filled in Start and read by setSelection.
    /// </summary>
    private List<Color> buttonColors;
    public List<RectTransform> buttons;


    void Start()
    {
        buttonColors = new List<Color>();
        buttonColors.Add(new Color(0.79215686f, 0.16078432f, 0.14901961f));
        buttonColors.Add(new Color(0.13725491f, 0.44313726f, 0.7058824f));
        buttonColors.Add(new Color(0.93333334f, 0.25490198f, 0.49803922f));

        // A size mismatch is only logged and execution carries on, so later indexing can still go
        // out of range.
        if (buttonColors.Count != buttons.Count)
        {
            Debug.LogError("buttonColors must have same size as buttons");
        }

        int selectedIndex = 0;

        underline.GetComponent<Image>().color = buttonColors[selectedIndex];

        for (int i = 0; i < buttons.Count; i++)
        {
            // Unselected buttons get a flat grey (0.6, 0.6, 0.6); the selected one takes its own
            // colour for both icon and label.
            buttons[i].Find("Image").GetComponent<Image>().color = (i != selectedIndex) ?
                new Color(0.6f, 0.6f, 0.6f, 1f) : buttonColors[selectedIndex];
            buttons[i].Find("Text").GetComponent<Text>().color = (i != selectedIndex) ?
                new Color(0.6f, 0.6f, 0.6f, 1f) : buttonColors[selectedIndex];
        }
    }

    public void setSelection(int index)
    {
        // Indices 0 to 2 switch the localized title, and any other index leaves the current title
        // as it is.
        if (index == 0) topBarTitle.key = "foodDiary";
        if (index == 1) topBarTitle.key = "EXERCISE_DIARY";
        if (index == 2) topBarTitle.key = "WEIGHT_DIARY";

        // The range check uses the colour count, and the same index is then used on buttons, so
        // both lists must be at least this long.
        if (index >= 0 && index < buttonColors.Count)
        {
            var seq = DOTween.Sequence();

            var duration = 0.5f;

            // Every tween is inserted at time 0, so the underline and all buttons animate together
            // over the same duration.
            seq.Insert(0, underline.GetComponent<Image>().DOColor(buttonColors[index], duration));
            // DOMoveX works in world space, so the underline lines up with the button's world x
            // and not its anchored position.
            seq.Insert(0, underline.DOMoveX(buttons[index].position.x, duration));

            for (int i = 0; i < buttons.Count; i++)
            {
                var image = buttons[i].Find("Image").GetComponent<Image>();
                var text = buttons[i].Find("Text").GetComponent<Text>();

                seq.Insert(0, image.DOColor((i != index) ?
                    new Color(0.6f, 0.6f, 0.6f, 1f) : buttonColors[index], duration));

                seq.Insert(0, text.DOColor((i != index) ?
                    new Color(0.6f, 0.6f, 0.6f, 1f) : buttonColors[index], duration));
            }

            seq.Play();
        }
    }
}
