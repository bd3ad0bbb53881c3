/*
 * Switches the fitness workouts scene between a playlist flow and an exercise flow. Both flows
 * share panel 0 and swap in their own panels after it. Each flow's panels are initialised with
 * this manager when they are added. Back steps from panel 1 to 0 and unloads the scene from panel
 * 0.
 */
using System.Collections.Generic;
using DG.Tweening;
using AlreDex;
using UnityEngine;
using UnityEngine.UI;

public class FitnessWorkoutsSceneManager : BaseSceneManager
{
	public GameObject topNavBar;
	public Text title;

	public List<BasePanelController> exercisePanels;
	public List<BasePanelController> playListPanels;

	protected override void onPanelWillChange(int fromIndex, int toIndex, Sequence seq)
	{
		base.onPanelWillChange(fromIndex, toIndex, seq);

	}

	public void panelWillChangeToPlaylist()
	{
		// Keeps only panel 0 and drops the other flow's panels, so the list needs at least one
		// entry.
		panelControllers.RemoveRange(1, panelControllers.Count - 1);
		foreach (BasePanelController bpc in playListPanels)
		{
			bpc.init(this);
		}
		panelControllers.AddRange(playListPanels);
	}

	public void panelWillChangeToExercise()
	{
		panelControllers.RemoveRange(1, panelControllers.Count - 1);
		foreach (BasePanelController bpc in exercisePanels)
		{
			bpc.init(this);
		}
		panelControllers.AddRange(exercisePanels);
	}

    public override void backClicked()
    {
        // Back only acts on indices 0 and 1; on deeper panels it does nothing.
        if (activePanelIndex == 1)
            showPanel(activePanelIndex - 1);
        else if (activePanelIndex == 0)
            UnityEngine.SceneManagement.SceneManager.UnloadSceneAsync("FitnessWorkoutsScene");
    }
}
