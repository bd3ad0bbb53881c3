/*
 * Each time the exercise detail panel is shown, it fills itself from the manager's
 * currentSelectedExercise before the inherited slide-in animation runs. It sets the image and the
 * localized title and description keys, and shows up to one tag per tag slot.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class Exercise2ContentPanel : ExerciseBasePanel
{
    public CustomButton backButton;
    public CustomButton playButton;
    public LocalizeText title;
    public LocalizeText content;
    public Image image;
    public List<RectTransform> tags;

    ExerciseVideoSceneManager _manager;

    public override void init(BaseSceneManager manager)
    {
        _manager = manager as ExerciseVideoSceneManager;
        base.init(manager);
    }

    public override DG.Tweening.Sequence showPanel(BasePanelController fromPanel)
    {
        refreshContent();
        return base.showPanel(fromPanel);
    }

    void refreshContent(){
        // With no selected exercise, the panel keeps whatever it showed last.
        if(_manager.currentSelectedExercise != null){
            var exerciseDatum = _manager.currentSelectedExercise;
            image.sprite = exerciseDatum.previewImageContent;
            title.key = exerciseDatum.exerciseNameKey;
            content.key = exerciseDatum.descKey;
            // All tags are hidden first so slots left over from an exercise with more tags do not
            // stay visible. Then as many are shown as both lists allow, so 4 slots and 2 keys show
            // 2.
            for(int i = 0; i < tags.Count; i++){
                tags[i].gameObject.SetActive(false);
            }
            for(int i = 0; i < tags.Count && i < exerciseDatum.tagKeys.Length; i++){
                tags[i].gameObject.SetActive(true);
                var tagText = tags[i].GetComponentInChildren<Text>();
                tagText.text = LocalizationManager.I.getVal(exerciseDatum.tagKeys[i]);
            }
        }
    }
    
}
