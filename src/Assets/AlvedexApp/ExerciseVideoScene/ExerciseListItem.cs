/*
 * Builds one clickable row of an exercise list: init sets the background sprite, gives the title
 * and level keys to their LocalizeText components, keeps copies of both keys and shows the index
 * as plain text.
 */
using AlreDex;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class ExerciseListItem : MonoBehaviour
{
    [HideInInspector]
    public string titleKey;

    [HideInInspector]
    public string exerciseLevelKey;

    public Button btn;

    public Image bg;

    public LocalizeText titleText;

    public LocalizeText exerciseLevelText;

    public UnityEngine.UI.Text indexLabel;

    public void init(Sprite bgImg, string titleKey, string exerciseLevelKey, int index, UnityAction onClickAction)
    {
        bg.sprite = bgImg;
        titleText.key = titleKey;
        this.titleKey = titleKey;
        exerciseLevelText.key = exerciseLevelKey;
        this.exerciseLevelKey = exerciseLevelKey;
        indexLabel.text = index.ToString();
        // Each init call adds one more listener, so a row that is set up twice runs both callbacks
        // on click.
        btn.onClick.AddListener(onClickAction);
    }
}
