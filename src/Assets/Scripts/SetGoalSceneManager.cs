/*
 * Keeps the first panel of the inherited panel list and replaces the panels after it with one of
 * two goal-specific lists, initialising each and setting the uppercased localized title. On each
 * panel change it also slides the top navigation bar to Y 0 for panel 1 and to Y 150 otherwise.
 */
using DG.Tweening;
using AlreDex.Utils;
using UnityEngine;
using UnityEngine.UI;

public class SetGoalSceneManager : BaseSceneManager
{
    public System.Collections.Generic.List<BasePanelController> LoseWeightPanelControllers;
    public System.Collections.Generic.List<BasePanelController> LiveHealthierPanelControllers;
    public Text title;
    public GameObject topNavBar;

    protected override void onPanelWillChange(int fromIndex, int toIndex, Sequence seq)
    {
        base.onPanelWillChange(fromIndex, toIndex, seq);
        var animtionDuration = 0.5f;
        Sequence topNavBarSeq = DOTween.Sequence();
        // For example, moving to index 2 sends the bar to Y 150 over 0.5 s.
        topNavBarSeq.Insert(0,
            topNavBar.GetComponent<RectTransform>()
                .DOAnchorPosY(toIndex == 1 ? 0 : 150, animtionDuration));
    }

    public void panelWillChangeToLoseWeight()
    {
        // Only index 0 survives, so an empty list gives a count of -1 and RemoveRange throws.
        panelControllers.RemoveRange(1, panelControllers.Count - 1);

        foreach (BasePanelController panel in LoseWeightPanelControllers)
        {
            panel.init(this);
        }

        panelControllers.AddRange(LoseWeightPanelControllers);

        title.text = LocalizationManager.I.getVal("loseWeight").ToUpper();
    }

    public void panelWillChangeToLiveHealthier()
    {
        // Clears whatever goal list was added before, so the two lists never stack.
        panelControllers.RemoveRange(1, panelControllers.Count - 1);

        foreach (BasePanelController panel in LiveHealthierPanelControllers)
        {
            panel.init(this);
        }

        panelControllers.AddRange(LiveHealthierPanelControllers);

        title.text = LocalizationManager.I.getVal("liveHealthier").ToUpper();
    }
}
