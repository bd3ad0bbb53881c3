// The player's scene table, goals: EditGoalScene (opened from the side menu's EditGoal item), WalkthroughScene
// (LaunchSceneManager.toWalkThroughScene) and SetGoalScene (its done button) — what the finished scenes hold
// (manager, panels in order, wired buttons, fields and sliders).
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;

namespace Player
{
    public partial class SceneTable
    {
        [Scene]
        void EditGoalScene()
        {
            var (manager, root) = MenuFrame<EditGoalSceneManager>("EditGoalSceneManager");
            manager.closeBtn = Button<CustomButton>("closeButton", root, "close", manager.backClicked);
            manager.topBarTitle = Txt("topBarTitle", root);

            // the goals: points slider (meals and steps follow), target-weight slider (kcal and time follow)
            var setGoal = Add<EditGoalSetGoalPanel>("EditGoalSetGoalPanel", root);
            manager.saveBtn = Button<CustomButton>("saveButton", root, "save", setGoal.didClickSaveButton);
            setGoal.pointsGoalGroupRT = (RectTransform)Obj("pointsGoalGroup", setGoal.transform);
            setGoal.weightGoalGroupRT = (RectTransform)Obj("weightGoalGroup", setGoal.transform);
            var points = Add<EditGoalPointGoalView>("pointGoalView", setGoal.pointsGoalGroupRT);
            setGoal.pointGoalView = points;
            points.pointGoalSlider = Add<Slider>("pointGoalSlider", points.transform);
            points.pointGoalSlider.minValue = 7;
            points.pointGoalSlider.maxValue = 30;
            points.pointGoalSlider.wholeNumbers = true;
            points.pointGoalSlider.onValueChanged.AddListener(points.pointsGoalSliderOnValueChanged);
            var target = Add<EditGoalTargetWeightView>("targetWeightView", setGoal.weightGoalGroupRT);
            setGoal.targetWeightView = target;
            target.targetWeightSlider = Add<Slider>("targetWeightSlider", target.transform);
            target.targetWeightSlider.onValueChanged.AddListener(target.targetWeightSliderOnValueChanged);
            target.CurrentWeightInputButton = Button<Button>("currentWeightButton", target.transform, "titleWeight", setGoal.didClickEditCurrentWeightButton);

            // the current weight on the number pad
            var update = Add<EditGoalUpdateWeightPanel>("EditGoalUpdateWeightPanel", root);
            setGoal.updateWeightPanel = update;
            update.inputText = Txt("inputText", update.transform);
            var pad = NumberPad(update.transform);
            update.numberPad = pad;

            manager.loadingPanel = Obj("loadingPanel", manager.transform).gameObject;
            manager.loadingPanel.SetActive(false);
            manager.doneSuccessPanel = Add<DoneSuccessPanel>("DonePanel", manager.transform);
            manager.doneSuccessPanel.gameObject.SetActive(false);
            manager.panelControllers = new List<BasePanelController> { setGoal, update };
        }
            [Scene]
        void WalkthroughScene()
        {
            var canvas = Canvas();
            Sized(canvas, 1080, 1920);
            // the pages (WalkthroughItem, found by the manager's Awake) in a horizontal scroll snap
            var scroll = SceneBuilder.Create("pageScrollSnap", canvas, typeof(ScrollRect), typeof(HorizontalScrollSnap));
            Sized(scroll.transform, 1080, 1920);
            var content = Obj("content", scroll.transform);
            scroll.GetComponent<ScrollRect>().content = (RectTransform)content;
            string[] pages = { "walkthroughPage1", "walkthroughPage2", "walkthroughPage3" };
            Color[] colors = { new Color(0.2f, 0.6f, 0.8f), new Color(0.4f, 0.7f, 0.3f), new Color(0.9f, 0.5f, 0.2f) };
            WalkthroughItem item = null;
            for (int i = 0; i < pages.Length; i++)
            {
                item = Add<WalkthroughItem>("page" + (i + 1), content);
                item.backgroundColor = colors[i];
                item.title = Label(item.transform, pages[i]);
            }
            var manager = Add<WalkThroughSceneManager>("WalkThroughSceneManager", canvas);
            manager.snap = scroll.GetComponent<HorizontalScrollSnap>();
            manager.snap.OnSelectionPageChangedEvent.AddListener(page => manager.onPageChanged());
            manager.dotsContainer = (RectTransform)Obj("dots", manager.transform);
            manager.background = Add<RawImage>("background", canvas);
            manager.background.transform.SetAsFirstSibling();
            // the last page's button goes on to the goal setting
            Button<Button>("setGoalButton", item.transform, "setYourGoals", manager.toGoalSettingScene);
        }

        /// <summary>A goal field: its input, the underline and the input's text, with the range the Inspector gives.</summary>
        static GoalInputField GoalField(string name, Transform parent, string labelKey, float min, float max)
        {
            var field = Add<GoalInputField>(name, parent);
            Label(field.transform, labelKey);
            field.InputField = Add<InputField>("input", field.transform);
            field.InputText = field.InputField.textComponent = Txt("Text", field.InputField.transform);
            field.UnderLine = Add<Image>("underline", field.transform);
            field.minVal = min;
            field.maxVal = max;
            return field;
        }

        [Scene]
        void SetGoalScene()
        {
            var canvas = Canvas();
            Sized(canvas, 1080, 1920);
            var manager = Add<SetGoalSceneManager>("SetGoalSceneManager", canvas);
            manager.topNavBar = Obj("topNavBar", manager.transform).gameObject;
            manager.title = Txt("title", manager.topNavBar.transform);
            manager.backButton = Button<Button>("backButton", manager.topNavBar.transform, "back", manager.backClicked);

            // lose weight or live healthier
            var home = Add<SetGoalHomePanelController>("SetGoalHomePanel", manager.transform);
            home._manager = manager;
            home.titleText = Add<CanvasGroup>("titleText", home.transform);
            Label(home.titleText.transform, "setYourGoals");
            home.LoseWeightButton = Button<CustomButton>("loseWeightButton", home.transform, "loseWeight", home.didClickLoseWeightButton);
            home.LiveHealthierButton = Button<CustomButton>("liveHealthierButton", home.transform, "liveHealthier", home.didClickLiveHealthierButton);

            var finish = Add<SetGoalFinishPanelController>("SetGoalFinishPanel", manager.transform);
            finish.img = Add<Image>("img", finish.transform);
            finish.text = Label(finish.transform, "welldone");
            finish.loadingIndicator = Obj("loadingIndicator", finish.transform).gameObject;

            // lose weight: age, height, weight, goal weight and speed; the weekly loss and daily kcal follow
            var lose = Add<SetGoalLoseWeightPanelController>("SetGoalLoseWeightPanel", manager.transform);
            lose.finishPanel = finish;
            lose.titleText = Add<CanvasGroup>("titleText", lose.transform);
            Label(lose.titleText.transform, "targetLoseWeight");
            lose.scrollRect = Add<ScrollRect>("scrollRect", lose.transform);
            var form = lose.scrollRect.transform;
            lose.goalInputFields = new List<GoalInputField>
            {
                GoalField("yourAge", form, "age", 18, 100),
                GoalField("yourHeight", form, "height", 100, 250),
                GoalField("yourWeight", form, "weight", 30, 300),
                GoalField("goalWeight", form, "goalWeight", 30, 300),
            };
            lose.goalInputFields[2].InputField.onValueChanged.AddListener(lose.YourWeightDidEdit);
            lose.goalInputFields[3].InputField.onValueChanged.AddListener(lose.GoalWeightDidEdit);
            var speed = Add<Slider>("speedSlider", form);
            speed.minValue = 4;
            speed.maxValue = 16;
            speed.wholeNumbers = true;
            speed.value = 4;
            speed.onValueChanged.AddListener(lose.speedSliderDidChanged);
            lose.speedReachWeekText = Txt("speedReachWeekText", form);
            lose.loseWeightCalorieConsumption = Add<CanvasGroup>("loseWeightCalorieConsumption", form);
            lose.loseWeightPerWeekText = Txt("loseWeightPerWeekText", lose.loseWeightCalorieConsumption.transform);
            lose.dailyCalorieConsumptionText = Txt("dailyCalorieConsumptionText", lose.loseWeightCalorieConsumption.transform);
            lose.errorMsgText = Label(Obj("errorMsg", form), "invalidGoalData");
            lose.submitButton = Button<CustomButton>("submitButton", form, "next", lose.didClickSubmitButton);
            lose.loadingIndicator = Obj("loadingIndicator", form).gameObject;

            // live healthier: age, height, weight and the daily steps
            var live = Add<SetGoalLiveHealthierPanelController>("SetGoalLiveHealthierPanel", manager.transform);
            live.finishPanel = finish;
            live.titleText = Add<CanvasGroup>("titleText", live.transform);
            Label(live.titleText.transform, "liveHealthier");
            live.scrollRect = Add<ScrollRect>("scrollRect", live.transform);
            form = live.scrollRect.transform;
            live.goalInputFields = new List<GoalInputField>
            {
                GoalField("yourAge", form, "age", 18, 100),
                GoalField("yourHeight", form, "height", 100, 250),
                GoalField("yourWeight", form, "weight", 30, 300),
            };
            var steps = Add<Slider>("stepsSlider", form);
            steps.minValue = 3;
            steps.maxValue = 15;
            steps.wholeNumbers = true;
            steps.value = 5;
            steps.onValueChanged.AddListener(live.dailyMovementGoalSliderDidChanged);
            live.dailyMovementGoalText = Txt("dailyMovementGoalText", form);
            live.errorMsgText = Label(Obj("errorMsg", form), "invalidGoalData");
            live.submitButton = Button<CustomButton>("submitButton", form, "next", live.didClickSubmitButton);
            live.loadingIndicator = Obj("loadingIndicator", form).gameObject;

            lose.gameObject.SetActive(false);
            live.gameObject.SetActive(false);
            finish.gameObject.SetActive(false);
            manager.panelControllers = new List<BasePanelController> { home };
            manager.LoseWeightPanelControllers = new List<BasePanelController> { lose, finish };
            manager.LiveHealthierPanelControllers = new List<BasePanelController> { live, finish };
        }
    }
}
