// The player's scene table, onboarding: OnboardingScene — what the finished scene holds (manager, panels in
// order, wired buttons), and the register family's numeric and single-choice fields its form is built from.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;

namespace Player
{
    public partial class SceneTable
    {
        /// <summary>A numeric field of the register family: an InputField child, a range, required.</summary>
        static RegisterInputRangeController RangeField(string name, Transform parent, float min, float max)
        {
            var field = Add<RegisterInputRangeController>(name, parent);
            field.inputField = Add<InputField>("InputField", field.transform);
            field.fieldName = name;
            field.min = min;
            field.max = max;
            field.isRequired = true;
            return field;
        }

        /// <summary>A single-choice field; its options (buttons with a value and a label) are listed in the selector it holds.</summary>
        static RegisterOptionsFieldController OptionsField(string name, Transform parent, params (string value, string key)[] options)
        {
            var field = Add<RegisterOptionsFieldController>(name, parent);
            field.fieldName = name;
            field.selectionPopup = Add<RegisterSelectorUIController>("options", field.transform);
            foreach (var (value, key) in options)
            {
                var item = Add<RegisterOptionsItemController>(key, field.selectionPopup.transform);
                item.value = value;
                item.displayKey = key;
                item.isValueNumeric = int.TryParse(value, out _);
                item.text = Label(item.transform, key);
            }
            return field;
        }

        [Scene]
        void OnboardingScene()
        {
            var canvas = Canvas();
            var manager = Add<OnboardingSceneManager>("OnboardingSceneManager", canvas);

            var loading = Add<OnboardingLoadingPanelController>("OnboardingLoadingPanel", manager.transform);

            var verify = Add<OnboardingVerifyDataController>("OnboardingVerifyDataPanel", manager.transform);
            var view = Add<OnboardingVerifyDataView>("verifyDataView", verify.transform);
            verify.verifyDataView = view;
            view.titleLabel = Add<Text>("titleLabel", view.transform);
            view.dob = Add<RegisterDOBUIController>("dob", view.transform);
            view.dob.displayLabel = Add<Text>("displayLabel", view.dob.transform);
            view.heightInput = RangeField("heightInput", view.transform, 0, 0);
            view.heightInput.valueOverridingMin = SystemConfigValue.MinHeight;
            view.heightInput.valueOverridingMax = SystemConfigValue.MaxHeight;
            view.weightInput = RangeField("weightInput", view.transform, 0, 0);
            view.weightInput.valueOverridingMin = SystemConfigValue.MinWeight;
            view.weightInput.valueOverridingMax = SystemConfigValue.MaxWeight;
            view.targetWeightInput = RangeField("targetWeightInput", view.transform, 0, 0);
            view.targetWeightInput.valueOverridingMin = SystemConfigValue.MinWeight;
            view.targetWeightInput.valueOverridingMax = SystemConfigValue.MaxWeight;
            view.targetCaloriesLabel = Add<Text>("targetCaloriesLabel", view.transform);
            view.timeToTargetObj = SceneBuilder.Create("timeToTarget", view.transform);
            view.timeToTargetLabel = Add<Text>("timeToTargetLabel", view.timeToTargetObj.transform);
            view.nextButton = (RectTransform)Button<Button>("nextButton", view.transform, "next", view.didClickNextButton).transform;
            view.customNumberPad = NumberPad(view.transform);
            view.customNumberPad.name = "customNumberPad";
            view.customNumberPad.gameObject.SetActive(false);
            var pad = view.customNumberPad;
            view.targetWeightBtn = Add<Button>("targetWeightBtn", view.targetWeightInput.transform);
            view.targetWeightBtn.onClick.AddListener(() => pad.ShowWithAnimation(view.targetWeightInput.inputField));

            var coach = Add<OnboardingSearchCoachPanelController>("OnboardingSearchCoachPanel", manager.transform);
            var scroll = SceneBuilder.Create("coachScrollSnap", coach.transform, typeof(ScrollRect), typeof(HorizontalScrollSnap));
            coach.scrollSnap = scroll.GetComponent<HorizontalScrollSnap>();
            var content = SceneBuilder.Create("content", scroll.transform).GetComponent<RectTransform>();
            scroll.GetComponent<ScrollRect>().content = content;
            coach.coachParent = content;
            coach.dotsContainer = SceneBuilder.Create("dots", coach.transform).GetComponent<RectTransform>();
            foreach (var id in new[] { "coach_amy", "coach_ben", "coach_cindy", "coach_david", "coach_emily", "coach_frank", "coach_grace" })
            {
                var card = Add<OnboardingCoachController>(id, content);
                card.coachId = id;
                Label(card.transform, id + "_name");
                card.specialtiesButton = Button<Button>("specialtiesButton", card.transform, "specialties", null);
                card.biographyButton = Button<Button>("biographyButton", card.transform, "biography", null);
                Add<UICircle>("dot", coach.dotsContainer);
            }
            var select = Add<Button>("selectCoachButton", coach.transform);
            select.onClick.AddListener(coach.onNextClicked);
            coach.buttonText = Add<Text>("Text", select.transform);
            coach.popupText = Add<Text>("popupText", coach.transform);
            coach.searchCoachLoadingPanel = Add<CanvasGroup>("searchCoachLoadingPanel", coach.transform);
            Label(coach.searchCoachLoadingPanel.transform, "searchingCoach");

            var book = Add<OnboardingBookConsultationController>("OnboardingBookConsultationPanel", manager.transform);
            book.consultationDetailsPanel = SceneBuilder.Create("consultationDetailsPanel", book.transform).GetComponent<RectTransform>();
            var details = book.consultationDetailsPanel;
            Label(details, "bookConsultation");
            book.calendar = Calendar(details);
            book.bookingTimeSlotList = TimeSlotList(details);
            book.languageField = LanguageField(details);
            book.nextButton = Button<Button>("bookButton", details, "bookConsultation", book.onUserDidClickBook);
            book.bookSuccessPanel = SceneBuilder.Create("bookSuccessPanel", book.transform).GetComponent<RectTransform>();
            book.consultationSuccessText = Add<Text>("consultationSuccessText", book.bookSuccessPanel);
            Button<Button>("nextButton", book.bookSuccessPanel, "next", book.onNextClicked);
            book.bookConsultationPopup = SceneBuilder.Create("bookConsultationPopup", book.transform);
            var popup = book.bookConsultationPopup;
            book.bookConsultationPopupText = Add<Text>("bookConsultationPopupText", popup.transform);
            Button<Button>("bookNowButton", popup.transform, "bookConsultation", () => popup.SetActive(false));
            Button<Button>("skipButton", popup.transform, "skip", book.skipConsultation);

            var know = Add<OnboardingGetToKnowYouPanelController>("OnboardingGetToKnowYouPanel", manager.transform);
            know.bubbleText = Add<Text>("bubbleText", know.transform);
            know.Q1 = OptionsField("motivation", know.transform, ("1", "motivationLow"), ("2", "motivationMedium"), ("3", "motivationHigh"));
            know.Q2 = OptionsField("healthCommitment", know.transform, ("1", "commitmentLow"), ("2", "commitmentMedium"), ("3", "commitmentHigh"));
            Label(know.Q1.transform, "motivationQuestion");
            Label(know.Q2.transform, "healthCommitmentQuestion");
            know.backButton = Button<Button>("backButton", know.transform, "back", know.backClicked);
            know.nextButton = Button<Button>("nextButton", know.transform, "next", know.onNextClicked);
            book.getToKnowYouBackButton = know.backButton.gameObject;

            var goal = Add<OnboardingSetGoalPanelController>("OnboardingSetGoalPanel", manager.transform);
            goal.targets = new List<int> { 800, 1000, 1200 };
            goal.buttons = new List<Button>();
            goal.inactiveImages = new List<Sprite>();
            goal.activeImages = new List<Sprite>();
            string[] levels = { "sedentary", "lightlyActive", "active" };
            for (int i = 0; i < levels.Length; i++)
            {
                int index = i;
                goal.buttons.Add(Button<Button>(levels[i] + "Button", goal.transform, levels[i], () => goal.selectGoals(index)));
                goal.inactiveImages.Add(Sprite.Create(new Texture2D(1, 1), new Rect(0, 0, 1, 1), Vector2.zero));
                goal.activeImages.Add(Sprite.Create(new Texture2D(1, 1), new Rect(0, 0, 1, 1), Vector2.zero));
            }
            goal.pointsTarget = Add<Text>("pointsTarget", goal.transform);
            goal.exerciseTitle = Add<Text>("exerciseTitle", goal.transform);
            goal.summaryTitle = Add<Text>("summaryTitle", goal.transform);
            goal.mealsTitle = Add<Text>("mealsTitle", goal.transform);
            goal.mealsContent = Add<Text>("mealsContent", goal.transform);
            goal.stepsTitle = Add<Text>("stepsTitle", goal.transform);
            goal.stepsContent = Add<Text>("stepsContent", goal.transform);
            goal.backButton = Button<Button>("backButton", goal.transform, "back", manager.backClicked);
            goal.nextButton = Button<Button>("nextButton", goal.transform, "next", goal.onNextClicked);

            var steps = Add<OnboardingStepsTrackingController>("OnboardingStepsTrackingPanel", manager.transform);
            steps.exerciseText = Add<Text>("exerciseText", steps.transform);
            var track = Add<Button>("nextButton", steps.transform);
            track.onClick.AddListener(steps.onNextClicked);
            steps.nextBtnTitle = Add<Text>("Text", track.transform);
            steps.notNowButton = Button<Button>("notNowButton", steps.transform, "notNow", steps.didClickNotNowButton);
            steps.loadingPanel = SceneBuilder.Create("loadingPanel", steps.transform);

            manager.panelControllers = new List<BasePanelController> { loading, verify, coach, book, know, goal, steps };
        }
    }
}
