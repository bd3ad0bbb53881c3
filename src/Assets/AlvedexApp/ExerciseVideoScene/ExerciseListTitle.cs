/*
 * Sets up an exercise-list header: init tints the background and gives the title key to the
 * LocalizeText, keeping a copy.
 */
using AlreDex;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class ExerciseListTitle : MonoBehaviour
{
    [HideInInspector]
    public string titleKey;

    public Image bg;

    public LocalizeText text;

    public void init(Color bgColor, string titleKey)
    {
        bg.color = bgColor;
        text.key = titleKey;
        this.titleKey = titleKey;
    }
}
