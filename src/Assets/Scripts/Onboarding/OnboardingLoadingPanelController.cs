/*
 * Shows a fade-in screen that starts onboarding routing: once the panel's CanvasGroup reaches full
 * opacity after 0.5 seconds, the scene manager's redirectUserToNextPage picks the next panel.
 */
using DG.Tweening;
using AlreDex;
using AlreDex.Utils;
using UnityEngine;
using UnityEngine.SceneManagement;

public class OnboardingLoadingPanelController : BasePanelController
{
    OnboardingSceneManager _manager;

    public override void init(BaseSceneManager manager)
    {
        base.init(manager);
        _manager = (OnboardingSceneManager)manager;
    }

    public override Sequence showPanel(BasePanelController fromPanel)
    {
        var sequence = DOTween.Sequence();
        float time = .5f;
        sequence.Insert(0, GetComponent<CanvasGroup>().DOFade(1, time));
        // The redirect is attached to OnComplete, so routing starts only after the fade-in has
        // finished.
        sequence.OnComplete(() =>
        {
            _manager.redirectUserToNextPage();
        });
        return sequence;
    }

    public override Sequence leavePanel(BasePanelController toPanel, bool isForward)
    {
        var sequence = DOTween.Sequence();
        float time = .5f;
        // Leaving fades the panel out over the same 0.5 seconds, whatever the direction.
        sequence.Insert(0, GetComponent<CanvasGroup>().DOFade(0, time));
        return sequence;
    }
}
