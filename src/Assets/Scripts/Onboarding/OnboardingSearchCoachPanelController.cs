/*
 * Shows the coach cards in a horizontally snapping carousel in shuffled order, with page dots and
 * texts that follow the current page, and sends the chosen coach to the server before moving on.
 * init reorders the children of coachParent, hooks the page-change listener and fills the texts
 * for the first card. showPanel slides the panel in, holds a loading overlay, fades it out and
 * then scrolls to the coach already stored on the user. onNextClicked reads the coach on the
 * current page, posts an assign request and, on success, stores the choice and hands control to
 * the scene manager.
 */
using DG.Tweening;
using AlreDex;
using AlreDex.Utils;
using TaldeDor;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;

public class OnboardingSearchCoachPanelController : BasePanelController
{
    OnboardingSceneManager _manager;

    public HorizontalScrollSnap scrollSnap;
    public Transform coachParent;
    public Text buttonText;
    public RectTransform dotsContainer;
    public Text popupText;

    public Color selectedDotColor;
    public Color unselectedDotColor = new Color(.6f, .6f, .6f, 1);

    UICircle[] dots;

    public CanvasGroup searchCoachLoadingPanel;
    protected override void Start()
    {
        base.Start();
    }

    public override void init(BaseSceneManager manager)
    {
        base.init(manager);
        _manager = (OnboardingSceneManager)manager;
        // Parks the panel one canvas width to the right so showPanel can slide it in to x = 0.
        setObjectX(gameObject, canvasWidth);
        dots = dotsContainer.GetComponentsInChildren<UICircle>();
        // Builds the indices 0 to 6 and shuffles them. Each child of coachParent except the last
        // is then given one of them as its new sibling index.
        List<int> ls = new List<int>();
        for (int i = 0; i < 7; i++)
        {
            ls.Add(i);
        }
        Helper.Shuffle(ls);
        for (int i = 0; i < (coachParent.childCount - 1); i++)
        {
            coachParent.GetChild(i).SetSiblingIndex(ls[i]);
        }
        // Collected after the reordering, so the array follows the new hierarchy order that the
        // carousel pages index into.
        var coaches = GetComponentsInChildren<OnboardingCoachController>();
        scrollSnap.OnSelectionPageChangedEvent.AddListener((page) =>
        {
            // Only the dot whose index equals the new page gets selectedDotColor, and every other
            // dot is reset.
            for (int i = 0; i < dots.Length; i++)
            {
                if (i == page)
                {
                    dots[i].color = selectedDotColor;
                }
                else
                {
                    dots[i].color = unselectedDotColor;
                }
            }
            var coach = coaches[scrollSnap.CurrentPage];
            buttonText.text = string.Format(LocalizationManager.I.getVal("selectCoachButtonFormat"), LocalizationManager.I.getVal(coach.coachId + "_name"));
            popupText.text = string.Format(LocalizationManager.I.getVal("bookConsultationBuddyBubble"), LocalizationManager.I.getVal(coach.coachId + "_name"));
        });
        // Assumes the first card is showing before any page-change event has fired.
        buttonText.text = string.Format(LocalizationManager.I.getVal("selectCoachButtonFormat"), LocalizationManager.I.getVal(coaches[0].coachId + "_name"));
        popupText.text = string.Format(LocalizationManager.I.getVal("bookConsultationBuddyBubble"), LocalizationManager.I.getVal(coaches[0].coachId + "_name"));
        dots[0].color = selectedDotColor;
    }

    public override Sequence showPanel(BasePanelController fromPanel)
    {
        var time = .5f;
        searchCoachLoadingPanel.gameObject.SetActive(true);
        searchCoachLoadingPanel.alpha = 1;
        var sequence = DOTween.Sequence();
        sequence.Insert(0, GetComponent<RectTransform>().DOAnchorPosX(0, time));
        // The fade starts at 2.5 s (the 0.5 s slide plus a 2 s hold) and ends at 3 s. The appended
        // callback runs after it.
        sequence.Insert(time + 2, searchCoachLoadingPanel.DOFade(0, time));
        sequence.AppendCallback(() =>
        {
            searchCoachLoadingPanel.gameObject.SetActive(false);
            updateScrollPosition();
        });

        return sequence;
    }

    /// <summary>
    /// Counts cards in hierarchy order up to the one whose coachId equals User.I.selectedCoach. If
    /// none match, i ends equal to the number of cards.
    /// </summary>
    void updateScrollPosition()
    {
        var coaches = GetComponentsInChildren<OnboardingCoachController>();
        var i = 0;
        foreach (var item in coaches)
        {
            if (item.coachId.Equals(User.I.selectedCoach))
            {
                break;
            }
            ++i;
        }
        scrollSnap.ChangePage(i);
    }

    public override Sequence leavePanel(BasePanelController toPanel, bool isForward)
    {
        var sequence = DOTween.Sequence();
        // Moving forward exits to the left, and going back exits to the right.
        sequence.Insert(0, GetComponent<RectTransform>().DOAnchorPosX(isForward ? -canvasWidth : canvasWidth, .5f));
        return sequence;
    }

    public void onNextClicked()
    {
        var coaches = GetComponentsInChildren<OnboardingCoachController>();
        var coach = coaches[scrollSnap.CurrentPage];
        // Held in a local so the callback stores the id chosen at click time, even if the carousel
        // moves while the request is pending.
        string selectedCoachStr = string.Copy(coach.coachId);
        Dictionary<string, object> data = new Dictionary<string, object>();
        data.Add("action", "assign_coach");
        data.Add("pseudoCoachId", selectedCoachStr);
        data.Add("serviceAccount", User.I.serviceAccount);
        Singleton<API>.I.postRequest((bool success, string response) =>
        {
            if (success)
            {
                Debug.Log("update alvedex coach done");
                NativePlugin.I.track("coach_selected_on_sign_in", null);
                User.I.selectedCoach = selectedCoachStr;
                Singleton<IntercomManager>.I.setDietianTag(User.I.selectedCoach);
                toConsultation();
            }
            else
            {
                // On failure only an alert is shown, and the panel stays as it is so the user can
                // press again.
                NativePlugin.I.showAlertDialog(string.Empty, LocalizationManager.I.getVal("connectToServerFail"),
                    null, LocalizationManager.I.getVal("confirm"), null);
            }
        }, "ServiceAccount", data, APIHost.Alvedex, null, null);
    }

    public void toConsultation()
    {
        _manager.redirectUserToNextPage();
    }
}
