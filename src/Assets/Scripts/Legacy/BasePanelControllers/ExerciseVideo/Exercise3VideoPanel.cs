/*
 * Plays the selected exercise's video when the panel is shown. It first slides the panel out to
 * the right, then hands VideoView a language-to-link map for the current exercise; when
 * VideoView's callback runs, it asks the manager to show panel 2.
 */
using AlreDex.Unity;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class Exercise3VideoPanel : ExerciseBasePanel
{
    ExerciseVideoSceneManager _manager;
    public override void init(BaseSceneManager manager)
    {
        _manager = manager as ExerciseVideoSceneManager;
        base.init(manager);
    }

    public override Sequence showPanel(BasePanelController fromPanel)
    {
        playExerciseVideo();
        return base.showPanel(fromPanel);
    }

    public void playExerciseVideo(){
        var seq = leavePanelAnimation();
        seq.OnComplete(() =>
        {
            var languageLinks = new Dictionary<AppLanguage, string>();
            // The map holds one link per language, read from the exercise selected at the moment
            // the slide finishes.
            languageLinks.Add(AppLanguage.TraditionalChinese, _manager.currentSelectedExercise.tcStreamLink);
            languageLinks.Add(AppLanguage.SimplifiedChinese, _manager.currentSelectedExercise.scStreamLink);
            languageLinks.Add(AppLanguage.English, _manager.currentSelectedExercise.enStreamLink);
            VideoView.I.playVideo(languageLinks, () => {
                _manager.showPanel(2);
            }, AppLanguage.English);
        });
        seq.Play();
    }

    Sequence leavePanelAnimation(){
        Sequence seq = DOTween.Sequence();
        float animTime = 0.3f;
        seq.Insert(0.0f, GetComponent<RectTransform>().DOAnchorPosX(canvasWidth, animTime));
        // The slide runs over 0.3 seconds with an in-out cubic ease.
        seq.SetEase(Ease.InOutCubic);
        return seq;
    }
}
