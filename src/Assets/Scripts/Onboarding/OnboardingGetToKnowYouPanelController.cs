/*
 * Runs a two-step questionnaire inside one panel. Q1 and Q2 share the same area, and showingQ2
 * records which one is visible; it sets the bubble text, the Back button and what Next does.
 * Selecting any option enables Next, and each switch between questions re-checks whether the newly
 * shown question already has a selection. Next on Q2 parses both answers into a fresh
 * UserExtraData on User.I and raises the action-done event. Panel transitions slide the panel
 * horizontally in from off-screen.
 */
using DG.Tweening;
using AlreDex;
using AlreDex.Utils;
using UnityEngine;
using UnityEngine.UI;

public class OnboardingGetToKnowYouPanelController : BasePanelController
{
    /// <summary>
    /// The scene manager, cast once in init and read for isAllowBackToConsultation.
    /// </summary>
    OnboardingSceneManager _wireframe;

    public Button backButton;
    public Button nextButton;

	public RegisterOptionsFieldController Q1;
    public RegisterOptionsFieldController Q2;

    public Text bubbleText;

    /// <summary>
    /// False while Q1 is shown and true for Q2; it decides what Back and Next do and which bubble
    /// text showPanel restores.
    /// </summary>
    bool showingQ2;

    public override void init(BaseSceneManager manager)
    {
        base.init(manager);
        _wireframe = (OnboardingSceneManager)manager;
        // Parks the panel one canvas width to the right, off-screen, so showPanel can slide it in
        // to x 0.
        setObjectX(gameObject, canvasWidth);
        nextButton.interactable = false;
        showQuestion(1);
        backButton.gameObject.SetActive(_wireframe.isAllowBackToConsultation);

        var cMotivations = Q1.GetComponentsInChildren<RegisterOptionsItemController>();
        foreach (var item in cMotivations)
        {
            item.onUserSelected += Item_onUserSelected;
        }

        // The true argument includes inactive children; showQuestion(1) has just hidden Q2, so
        // without it none of Q2's items would be subscribed.
        var cCommitments = Q2.GetComponentsInChildren<RegisterOptionsItemController>(true);
        foreach (var item2 in cCommitments)
        {
            item2.onUserSelected += Item_onUserSelected;
        }
    }

    /// <summary>
    /// A selection in either question enables Next. Next is never disabled here, only by
    /// showQuestion re-evaluating the visible question.
    /// </summary>
    void Item_onUserSelected(RegisterOptionsItemController obj)
    {
        nextButton.interactable = true;
    }

    void showQuestion(int i)
    {
        if (i == 1)
        {
            bubbleText.text = string.Format(LocalizationManager.I.getVal("getToKnowYouBuddyBubble1"), getCoachName(User.I.selectedCoach));
            Q1.gameObject.SetActive(true);
            Q2.gameObject.SetActive(false);

            var cMotivations = Q1.GetComponentsInChildren<RegisterOptionsItemController>();
            // Next starts disabled and is re-enabled if any Q1 item is already selected, so an
            // answer kept from an earlier visit lets the user continue without choosing again.
            nextButton.interactable = false;
            foreach (var item in cMotivations)
            {
                if (item.isSelected)
                {
                    nextButton.interactable = true;
                }
            }
            showingQ2 = false;
            backButton.gameObject.SetActive(_wireframe.isAllowBackToConsultation);
        }
		else
        {
            bubbleText.text = LocalizationManager.I.getVal("getToKnowYouBuddyBubble2");
            Q1.gameObject.SetActive(false);
            Q2.gameObject.SetActive(true);

			var cCommitments = Q2.GetComponentsInChildren<RegisterOptionsItemController>();
            nextButton.interactable = false;
            foreach (var item in cCommitments)
            {
                if (item.isSelected)
                {
                    nextButton.interactable = true;
                }
            }
            showingQ2 = true;
            // On Q2, Back is always shown, because it returns to Q1 rather than leaving the panel.
            backButton.gameObject.SetActive(true);
        }
    }

    public void addParamToGoalData()
    {
        // Both answers go through ToString and int.Parse, so each question's value must be an
        // integer string; a non-numeric or empty value makes int.Parse throw before User.I is
        // changed.
        var motivationPoint = int.Parse(Q1.getValue().ToString());
		var healthCommitmentPoint = int.Parse(Q2.getValue().ToString());
		// A new UserExtraData replaces any existing one, so only the two fields set here carry
		// values.
		User.I.extraData = new UserExtraData();
        User.I.extraData.motivation = motivationPoint;
        User.I.extraData.healthCommitment = healthCommitmentPoint;
        fireOnActionDoneEvent();
    }

    public override Sequence showPanel(BasePanelController fromPanel)
    {
        // Re-applies the bubble text for the question that was last visible, so returning to the
        // panel shows the matching prompt.
        if (!showingQ2)
        {
            bubbleText.text = string.Format(LocalizationManager.I.getVal("getToKnowYouBuddyBubble1"), getCoachName(User.I.selectedCoach));
        }
        else
        {
            bubbleText.text = LocalizationManager.I.getVal("getToKnowYouBuddyBubble2");
        }
        var sequence = DOTween.Sequence();
        // Slides the panel from wherever init or leavePanel left it to x 0 over 0.5 seconds.
        sequence.Insert(0, GetComponent<RectTransform>().DOAnchorPosX(0, .5f));
        return sequence;
    }

    public override Sequence leavePanel(BasePanelController toPanel, bool isForward)
    {
        var sequence = DOTween.Sequence();
        // Going forward exits to the left (-canvasWidth); going back exits to the right, the same
        // side init parks the panel on.
        sequence.Insert(0, GetComponent<RectTransform>().DOAnchorPosX(isForward ? -canvasWidth : canvasWidth, .5f));
        return sequence;
    }

    public void backClicked()
    {
        // Back on Q2 stays in the panel and returns to Q1; on Q1 it hands navigation to the scene
        // manager.
        if (showingQ2)
        {
            showingQ2 = false;
            showQuestion(1);
        }
        else
        {
            ControllingSceneManager.backClicked();
        }
    }

    public void onNextClicked()
    {
        if (!showingQ2)
        {
            showQuestion(2);
        }
        else
        {
            addParamToGoalData();
        }
    }

    public static string getCoachName(string coach)
    {
        // Builds a localization key from the coach id, e.g. coach "coachA" reads the key
        // "coachA_name".
        return LocalizationManager.I.getVal(coach + "_name");
    }
}
