/*
 * Scene manager for retaking a score. Panels step forward and back while a top navbar slides in
 * and out, and a page counter and title follow the target panel. Awake parks the navbar at the
 * offset used for the last panel. onPanelWillChange updates the labels, toggles close versus back,
 * and animates the navbar. Back input steps to the previous panel, or closes and unloads the scene
 * from the first, and is ignored while isLoadingAPI is set. The static hScoreDidRetake event is
 * raised through fireHScoreDidRetakeEvent.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using TaldeDor;
using DG.Tweening;
using AlreDex.Utils;
using UnityEngine.SceneManagement;

public class RetakeHScoreSceneManager : BaseSceneManager
{
    public static event Action hScoreDidRetake;

    public static Color BackgroundColor = new Color(0.9f, 0.9f, 0.9f);

    public CustomButton closeButton;
    public Text pageIndicator;
    public Text titleText;

    public RectTransform topNavbar;
    [HideInInspector]
    public bool isLoadingAPI = false;

    protected override void Awake()
    {
        base.Awake();
        // The y offset equals the navbar's own height, the same position animateNavigationPanel
        // gives the last panel, so the bar starts there until the first panel change.
        Vector2 pos = topNavbar.anchoredPosition;
        pos.y = topNavbar.sizeDelta.y;
        topNavbar.anchoredPosition = pos;
  	}

    protected override void onPanelWillChange(int fromIndex, int toIndex, Sequence seq)
    {
        base.onPanelWillChange(fromIndex, toIndex, seq);

        // The last panel is left out of the total. Example: with four panels and toIndex 0 the
        // text reads "1 / 3".
        pageIndicator.text = (toIndex + 1) + " / " + (panelControllers.Count-1);
        closeButton.gameObject.SetActive(toIndex == 0);
        backButton.gameObject.SetActive(toIndex != 0);

        switch (toIndex)
        {
            case 0: titleText.text = LocalizationManager.I.getVal("tellUsYourselves"); break;
            case 1: titleText.text = LocalizationManager.I.getVal("dietAndExercise"); break;
            default: titleText.text = LocalizationManager.I.getVal("mindTitle"); break;
        }
            
        animateNavigationPanel(toIndex, fromIndex < toIndex);
    }

    private void animateNavigationPanel(int index, bool isForward)
    {
        float duration = 0.5f;
        Sequence seq;
        seq = DOTween.Sequence();
        // Every panel except the last brings the navbar to y 0; the last panel pushes it back by
        // its height.
        seq.Insert(0, topNavbar.GetComponent<RectTransform>().DOAnchorPosY(index < panelControllers.Count - 1 ? 0 : topNavbar.sizeDelta.y, duration));
        seq.SetEase(Ease.InOutCubic);
        seq.Play();
    }

    public override void backClicked()
    {
        if (isLoadingAPI) return;

        if (activePanelIndex == 0)
        {
            Debug.Log("backClicked backToLoginScene");
            didClickCloseButton();
        }
        else
        {
            Debug.Log("backClicked activePanelIndex");
            showPanel(activePanelIndex - 1);
        }
    }

    public void didClickCloseButton()
    {
        float duration = 0.5f;

        BasePanelController activePanel = panelControllers[activePanelIndex];
        // Reuses the active panel's leave animation and adds the navbar slide at time 0, so the
        // scene unloads only after both have finished.
        Sequence seq = activePanel.leavePanel(null, false);
        seq.Insert(0, topNavbar.DOAnchorPosY(topNavbar.sizeDelta.y, duration));
        seq.AppendCallback(delegate ()
        {
            SceneManager.UnloadSceneAsync("RetakeHScoreScene");
        });

        seq.Play();
    }

    void Update()
    {
        if (Input.GetKeyUp(KeyCode.Escape))
            backClicked();
    }

    public void fireHScoreDidRetakeEvent()
    {
        if (hScoreDidRetake != null) hScoreDidRetake();
    }
}
