using System.Collections.Generic;
using DarkTonic.MasterAudio;
using DG.Tweening;
#if UNITY_EDITOR
using UnityEditor;
#endif
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Consultation scene manager.
/// </summary>
public class ConsultationSceneManager : BaseMenuSceneManager
{
    /// <summary>
    /// The open booking panels.
    /// </summary>
    public List<BasePanelController> openBookingPanels;
    /// <summary>
    /// The booked booking panels.
    /// </summary>
    public List<BasePanelController> bookedBookingPanels;
    /// <summary>
    /// The completed booking panels.
    /// </summary>
    public List<BasePanelController> completedBookingPanels;
    /// <summary>
    /// The title.
    /// </summary>
    public Text title;
    /// <summary>
    /// The top nav bar.
    /// </summary>
    public GameObject topNavBar;

    /// <summary>
    /// Start and hide all booking panels.
    /// </summary>
    protected override void Start(){
        base.Start();
        foreach (var panel in openBookingPanels)
        {
            panel.gameObject.SetActive(false);
        }
        foreach (var panel in bookedBookingPanels)
        {
            panel.gameObject.SetActive(false);
        }
        foreach (var panel in completedBookingPanels)
        {
            panel.gameObject.SetActive(false);
        }
    }

    public void toOpenBookingPanels()
    {
        int indexForNextPanel = panelControllers.Count;
        foreach (var panel in openBookingPanels)
        {
            panel.init(this);
        }
        panelControllers.AddRange(openBookingPanels);
        showPanel(indexForNextPanel);
    }

    public void toBookedBookingPanels()
    {
        int indexForNextPanel = panelControllers.Count;
        foreach (var panel in bookedBookingPanels)
        {
            panel.init(this);
        }
        panelControllers.AddRange(bookedBookingPanels);
        showPanel(indexForNextPanel);
    }

    public void toCompletedBookingPanels()
    {
        int indexForNextPanel = panelControllers.Count;
        foreach (var panel in completedBookingPanels)
        {
            panel.init(this);
        }
        panelControllers.AddRange(completedBookingPanels);
        showPanel(indexForNextPanel);
        title.text = LocalizationManager.I.getVal("consultation");
    }


    protected override void onPanelWillChange(int fromIndex, int toIndex, Sequence seq){
        base.onPanelWillChange(fromIndex, toIndex, seq);
        // change top inset
        float topInset = 0;
        if (panelControllers[toIndex] is ConsultationSuccessPanelController)
        {
            topInset = 200;
        }
        
        if (panelControllers[toIndex] is PhoneConsultationPanelController
            || panelControllers[toIndex] is ManageBookingPanelController)
        {
            title.text = LocalizationManager.I.getVal("consultation");
        }
        else if (panelControllers[toIndex] is CalendarPanelController)
        {
            title.text = LocalizationManager.I.getVal("bookConsultation");
        }

        float duration = 0.50f;
        seq.Insert(0, topNavBar.GetComponent<RectTransform>().DOAnchorPosY(topInset, duration));
        menuBtn.gameObject.SetActive(toIndex <= 1);
    }

    /// <summary>
    /// We need to handle when user is in the calendar panel press back,
    /// jump back to the loading panel
    /// </summary>
    public override void backClicked()
    {
        Debug.Log("activePanelIndex:"+activePanelIndex);

        if (panelControllers[activePanelIndex] is CalendarPanelController)
        {
            // go back to booking panel
            backToLoadingPanel();
        }
        else
        {
            base.backClicked();
        }
    }

    /// <summary>
    /// Backs to loading panel
    /// will remove all other panel instances
    /// </summary>
    public void backToLoadingPanel()
    {
        showPanel(0);
        // clear ref
        panelControllers.RemoveRange(1, panelControllers.Count - 1);
    }
}
