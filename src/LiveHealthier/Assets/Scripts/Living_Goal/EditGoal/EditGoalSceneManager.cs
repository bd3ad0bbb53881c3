/*
 * Manages the goal-editing scene, switching the top bar between the goal panel and the weight
 * panel as the base class changes panels. It also exposes loading and success overlays that the
 * panels call into.
 */
using DG.Tweening;
using AlreDex;
using AlreDex.Utils;
using UnityEngine;
using UnityEngine.UI;

public class EditGoalSceneManager : BaseMenuSceneManager
{
    public CustomButton closeBtn;
    public Text topBarTitle;
    public CustomButton saveBtn;
    public GameObject loadingIndicator;
    public GameObject loadingPanel;

    public DoneSuccessPanel doneSuccessPanel;

    protected override void onPanelWillChange (int fromIndex, int toIndex, Sequence seq)
    {
        base.onPanelWillChange (fromIndex, toIndex, seq);
        // This runs before the transition sequence plays, so the title and buttons switch while
        // the new panel animates in; toIndex indexes panelControllers.
        updateTopBarTitle (panelControllers[toIndex]);
    }

    private void updateTopBarTitle (BasePanelController panel)
    {
        // The goal panel shows save, the loading indicator and the menu, while the weight panel
        // hides them and shows close instead. Any other panel type leaves the bar as it was.
        if (panel is EditGoalSetGoalPanel)
        {
            topBarTitle.text = LocalizationManager.I.getVal ("setYourGoals");
            saveBtn.gameObject.SetActive (true);
            loadingIndicator.SetActive(true);
            menuBtn.gameObject.SetActive (true);
            closeBtn.gameObject.SetActive (false);
        }
        else if (panel is EditGoalUpdateWeightPanel)
        {
            topBarTitle.text = LocalizationManager.I.getVal ("titleWeight");
            saveBtn.gameObject.SetActive (false);
            loadingIndicator.SetActive (false);
            menuBtn.gameObject.SetActive (false);
            closeBtn.gameObject.SetActive (true);
        }
    }

    public void showLoadingPanel (bool isShow)
    {
        loadingPanel.SetActive (isShow);
    }

    public void showDoneSuccessPanel ()
    {
        doneSuccessPanel.gameObject.SetActive (true);
    }
}
