/*
 * Scene manager for the offers screens. It hides the back button on panel 0, toggles a loading
 * overlay, and sends back presses to panel 0 from any other panel.
 */
using DG.Tweening;
using AlreDex;
using AlreDex.Utils;
using UnityEngine;
using UnityEngine.UI;

public class OffersSceneManager : BaseMenuSceneManager {
    public CustomButton menuBtn;
    public Text topBarTitle;
    public GameObject loadingPanel;

    protected override void onPanelWillChange(int fromIndex, int toIndex, Sequence seq)
    {
        base.onPanelWillChange(fromIndex, toIndex, seq);
    }

    public void showLoadingPanel(bool isShow)
    {
        loadingPanel.SetActive(isShow);
    }

    public override void showPanel(int index)
    {
        backButton.gameObject.SetActive(index != 0);
        base.showPanel(index);
    }

    public override void backClicked()
    {
        //cancel back event if not main panel
        if (activePanelIndex > 0)
        {
            // Goes through the override above, which also hides the back button again.
            showPanel(0);
        } else
        {
            // Only panel 0 passes the back press to the base behaviour.
            base.backClicked();
        }
        
    }
}
