/*
 * Drives the exercise video scene's panels on top of the base menu scene manager. Start opens
 * either the home panel (0) or the list panel (1). showExerciseDetails stores the chosen exercise
 * before opening panel 2, which can read it from currentSelectedExercise. Every panel change
 * updates the back button, menu button and top bar title.
 */
using System;
using DG.Tweening;
using AlreDex;
using UnityEngine;
using UnityEngine.UI;
using Random = UnityEngine.Random;

public class ExerciseVideoSceneManager : BaseMenuSceneManager
{
    public CustomButton menuBtn;
    public LocalizeText topBarTitle;
    public GameObject loadingPanel;
    public ExerciseDatum currentSelectedExercise;

    protected override void Start()
    {
        Debug.Log("ExerciseVideoSceneStarted");
        // The flag is a one-shot request: it is reset to 0 after use, so the next start opens the
        // home panel again.
        if (PlayerPrefs.GetInt("shouldShowExerciseList", 0) == 1)
        {
            showPanel(1);
            PlayerPrefs.SetInt("shouldShowExerciseList", 0);
        } else
        {
            showPanel(0);
            hideMenuButton.gameObject.SetActive(false);
            sceneBorders.gameObject.SetActive(false);
        }
        
    }
	
    public void showLoadingPanel(bool isShow)
    {
        loadingPanel.SetActive(isShow);
    }

    public override void showPanel(int index)
    {
        // The home panel (index 0) is the root, so it has no back button.
        backButton.gameObject.SetActive(index != 0);
        base.showPanel(index);
    }

    public void showExerciseDetails(ExerciseDatum ed)
    {
        currentSelectedExercise = ed;
        showPanel(2);
    }

    protected override void onPanelWillChange(int fromIndex, int toIndex, Sequence seq)
    {
        base.onPanelWillChange(fromIndex, toIndex, seq);
        updateTopBarTitle(panelControllers[toIndex]);
    }

    void updateTopBarTitle(BasePanelController panel)
    {
        // The menu button is hidden first so that only the home panel shows it; any panel other
        // than home or list gets an empty title key.
        menuBtn.gameObject.SetActive(false);
        if (panel is Exercise0HomePanel)
        {
            topBarTitle.key = "exerciseVideos";
            menuBtn.gameObject.SetActive(true);
        } else if (panel is Exercise1ListPanel)
        {
            topBarTitle.key = "CHOOSE_EXERCISE";
        } else
        {
            topBarTitle.key = string.Empty;
        }
    }
}
