/*
 * Lets the user pick one of several daily health-point targets, splits it into a fixed meal share
 * and a step share for display, and saves the resulting goal. Picking goes through selectGoals. It
 * always refreshes the texts but animates the buttons and selector only when the index changes,
 * and it commits selectedGoals only when that animation ends. onNextClicked writes the goal into
 * User.I, shows a loading indicator, subscribes a handler and starts the update. The handler hides
 * the indicator, removes itself, and then either tracks the choice and fires the action-done event
 * or offers a retry that repeats onNextClicked.
 */
using DG.Tweening;
using AlreDex;
using AlreDex.Utils;
using TaldeDor;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class OnboardingSetGoalPanelController : BasePanelController
{
    OnboardingSceneManager _wireframe;

    public List<Button> buttons;
    public List<Sprite> inactiveImages;
    public List<Sprite> activeImages;
    /// <summary>
    /// Health-point target for each button. The lists buttons, inactiveImages, activeImages and
    /// targets are indexed in parallel.
    /// </summary>
    public List<int> targets;

    public LoadingAnimation loadingIndicator;

    public Button nextButton;
    public Button backButton;

    public RectTransform selector;

    public Text pointsTarget;
    public Text exerciseTitle;
    public Text summaryTitle;
    public Text mealsTitle;
    public Text mealsContent;
    public Text stepsTitle;
    public Text stepsContent;

    /// <summary>
    /// Index of the highlighted goal. It starts at 1 and changes only when a selection animation
    /// completes.
    /// </summary>
    int selectedGoals = 1;

    public override void init(BaseSceneManager manager)
    {
        base.init(manager);
        _wireframe = (OnboardingSceneManager)manager;
        setObjectX(gameObject, canvasWidth);
    }

    public void selectGoals(int index)
    {
        float time = .3f;
        pointsTarget.text = targets[index].ToString();

        exerciseTitle.text = string.Format(LocalizationManager.I.getVal("onboardingSetGoalTitleFormat"), targets[index]);
        int meals = 300;
        // Meals are fixed at 300 points. For example, a target of 500 gives a meals title of 3,
        // step points of 200 and a steps title of 2000.
        mealsTitle.text = string.Format(LocalizationManager.I.getVal("onboardingMealsTitleFormat"), meals / 100);
        mealsContent.text = string.Format(LocalizationManager.I.getVal("onboardingPointsFormat"), meals);
        int steps = targets[index] - meals;
        stepsTitle.text = string.Format(LocalizationManager.I.getVal("onboardingStepsTitleFormat"), steps * 10);
        stepsContent.text = string.Format(LocalizationManager.I.getVal("onboardingPointsFormat"), steps);

        summaryTitle.text = string.Format(LocalizationManager.I.getVal("onboardingSetGoalTitleFormat"), targets[index]);

        // For indices 0 to 2, the formatted exercise title is replaced by an activity-level name.
        if (index == 0)
        {
            exerciseTitle.text = LocalizationManager.I.getVal("sedentary");
        }
        else if (index == 1)
        {
            exerciseTitle.text = LocalizationManager.I.getVal("lightlyActive");
        }
        else if (index == 2)
        {
            exerciseTitle.text = LocalizationManager.I.getVal("active");
        }

        // Choosing the current goal again only refreshes the texts. showPanel relies on this to
        // fill them in without animating.
        if (selectedGoals == index)
        {
            return;
        }

        // All goal buttons and the next button stay disabled until the sequence ends, so a second
        // tap can't start an overlapping animation.
        foreach (var item in buttons)
        {
            item.interactable = false;
        }
        nextButton.interactable = false;
        var sequence = DOTween.Sequence();
        buttons[selectedGoals].image.sprite = inactiveImages[selectedGoals];
        sequence.Insert(0, buttons[selectedGoals].transform.DOScale(1, time));
        sequence.Insert(0, buttons[index].transform.DOScale(1.4f, time));
        buttons[index].image.sprite = activeImages[index];
        var posX = buttons[index].GetComponent<RectTransform>().anchoredPosition.x;
        // Shifts the selector to the negative of the chosen button's anchored x.
        sequence.Insert(0, selector.DOAnchorPosX(-posX, time));
        sequence.AppendCallback(() =>
        {
            // Set only here, so while the animation runs selectedGoals still names the previous
            // button.
            selectedGoals = index;
            foreach (var item in buttons)
            {
                item.interactable = true;
            }
            nextButton.interactable = true;
        });
        sequence.Play();
    }


    public override Sequence showPanel(BasePanelController fromPanel)
    {
        // The back button is shown only when the scene manager allows returning to the
        // consultation.
        backButton.gameObject.SetActive(_wireframe.isAllowBackToConsultation);
        var sequence = DOTween.Sequence();
        sequence.Insert(0, GetComponent<RectTransform>().DOAnchorPosX(0, .5f));
        sequence.AppendCallback(() =>
        {
            selectGoals(selectedGoals);
        });
        return sequence;
    }

    public override Sequence leavePanel(BasePanelController toPanel, bool isForward)
    {
        var sequence = DOTween.Sequence();
        sequence.Insert(0, GetComponent<RectTransform>().DOAnchorPosX(isForward ? -canvasWidth : canvasWidth, .5f));
        return sequence;
    }

    public void onNextClicked()
    {
        // Uses the same split as selectGoals: a target of 500 gives 200 exercise points and 2000
        // goal steps.
        var healthPoints = targets[selectedGoals];
        var meals = 300;
        var exercise = healthPoints - meals;
        var stepsCount = exercise * 10;
        
        User.I.goalData.goalSteps = stepsCount;
        User.I.goalData.goalHealthPoints = healthPoints;

        showLoadingIndicator();
        // Creates extraData when it is absent, so the selected coach can be stored on it before
        // the update.
        if (User.I.extraData == null)
        {
            User.I.extraData = new UserExtraData();
        }
        // Subscribed before the update starts, and the handler removes itself. Each click,
        // including a retry, therefore leaves at most one live subscription.
        UserManager.I.UserProfileDidUpdateGoalData += UserManager_I_UserProfileDidUpdateGoalData;
        User.I.extraData.selectedCoach = User.I.selectedCoach;
        UserManager.I.updateUserGoalData(User.I.goalData, User.I.extraData);
    }

    void UserManager_I_UserProfileDidUpdateGoalData(bool success, string response)
    {
        hideLoadingIndicator();
        UserManager.I.UserProfileDidUpdateGoalData -= UserManager_I_UserProfileDidUpdateGoalData;
        if (success)
        {
            JSONObject goalSettingObj = new JSONObject();
            // Maps selectedGoals 0, 1 and 2 to the answer sent with the tracking event.
            var goals = new string[] { "low_goal", "med_goal", "high_goal" };
            goalSettingObj.AddField("answer", goals[selectedGoals]);

            NativePlugin.I.track("goal_set_on_sign_in", goalSettingObj, null);

            fireOnActionDoneEvent();
        }
        else
        {
            // The response is used as the localization key for the message. Pressing the retry
            // button runs onNextClicked again.
            NativePlugin.I.showAlertDialog(string.Empty, LocalizationManager.I.getVal(response),
                    LocalizationManager.I.getVal("cancel"), LocalizationManager.I.getVal("retry"), (btn, sucess) =>
                    {
                        if (LocalizationManager.I.getVal("retry").Equals(btn))
                        {
                            onNextClicked();
                        }
                    });
        }
    }

    void StepsTrackerSceneManager_onUserSetTrackerDone()
    {
        StepsTrackerSceneManager.showSkipButton = false;
        StepsTrackerSceneManager.onUserSetTrackerDone -= StepsTrackerSceneManager_onUserSetTrackerDone;
        SceneManager.LoadSceneAsync("HomeScene");
    }

    void SceneManager_sceneLoaded(Scene arg0, LoadSceneMode arg1)
    {
        if (arg0.name.Equals("HomeScene"))
        {
            SceneManager.sceneLoaded -= SceneManager_sceneLoaded;
            SceneManager.UnloadSceneAsync("StepsTrackerScene");
        }
    }

    void showLoadingIndicator()
    {
        var sequence = DOTween.Sequence();

        loadingIndicator.GetComponent<RectTransform>().localScale = Vector3.zero;
        loadingIndicator.gameObject.SetActive(true);

        sequence.Insert(0, nextButton.GetComponent<RectTransform>().DOScale(Vector3.zero, .15f));

        sequence.Insert(0, loadingIndicator.GetComponent<RectTransform>().DOScale(Vector3.one, .15f));
        // Blocks all input on the panel while the request runs. hideLoadingIndicator turns it back
        // on.
        GetComponent<CanvasGroup>().interactable = false;
        sequence.Play();
    }

    void hideLoadingIndicator()
    {
        // Completes and kills every running DOTween tween, not only this panel's, so the scales
        // reach their end values before the reverse animation starts.
        DOTween.KillAll(true);
        GetComponent<CanvasGroup>().interactable = true;
        var sequence = DOTween.Sequence();

        sequence.Insert(0, nextButton.GetComponent<RectTransform>().DOScale(Vector3.one, .15f));
        sequence.Insert(0, loadingIndicator.GetComponent<RectTransform>().DOScale(Vector3.zero, .15f));
        sequence.OnComplete(() =>
        {
            // The indicator is deactivated only after it has shrunk to zero.
            loadingIndicator.gameObject.SetActive(false);
        });
        sequence.Play();
    }
}
