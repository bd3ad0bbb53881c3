// The player's scene table, Home: HomeScene (the four tabs, their detail and chart panels, the bottom bar,
// logging weight, the walkthrough, sharing) and MenuScene (the side menu).
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;

namespace Player
{
    public partial class SceneTable
    {
        static Transform Obj(string name, Transform parent) => SceneBuilder.Create(name, parent).transform;

        static Text Txt(string name, Transform parent) => Add<Text>(name, parent);

        static T Sized<T>(T c, float width, float height) where T : Component
        {
            ((RectTransform)c.transform).sizeDelta = new Vector2(width, height);
            return c;
        }

        /// <summary>A detail or chart panel's stat and history groups.</summary>
        static (CanvasGroup stat, CanvasGroup history) Groups(Transform panel)
            => (Add<CanvasGroup>("statGroup", panel), Add<CanvasGroup>("historyGroup", panel));

        /// <summary>The prefabs of a history list: a week's title row and a day's row.</summary>
        static (LogChartGroupTitleController title, LogChartGroupBodyController body) ListPrefabs(string name)
        {
            var title = SceneBuilder.Prefab(name + "Title", typeof(LogChartGroupTitleController)).GetComponent<LogChartGroupTitleController>();
            var body = SceneBuilder.Prefab(name + "Row", typeof(LogChartGroupBodyController)).GetComponent<LogChartGroupBodyController>();
            return (title, body);
        }

        [Scene]
        void HomeScene()
        {
            var (manager, root) = MenuFrame<BaseHomeSceneManager>("HomeSceneManager");

            // the scrolling main view: the home panel (tabs, today / history chart) above the active tab's panels
            var scroll = Add<ScrollRect>("MainScrollView", root);
            scroll.viewport = (RectTransform)Obj("viewport", scroll.transform);
            scroll.content = (RectTransform)Obj("content", scroll.viewport);
            manager.mainScrollView = scroll;

            var home = Sized(Add<HomePanelController>("HomePanel", scroll.content), 1080, 800);
            manager.homePanelController = home;
            home.titleText = Txt("titleText", home.transform);
            home.themeColor = new List<Color> { new Color(0.79f, 0.16f, 0.15f), new Color(0.93f, 0.25f, 0.5f), new Color(0.14f, 0.44f, 0.71f), new Color(0.36f, 0.26f, 0.39f) };
            var group = Obj("controlButtonGroup", scroll.content);
            home.mainFuncControlButtons = new List<CustomButton>();
            manager.controlButtonGroup = (RectTransform)group;
            string[] tabs = { "diaryTab", "foodTab", "exerciseTab", "weightTab" }, tabKeys = { "diary", "food", "exercise", "titleWeight" };
            for (int i = 0; i < tabs.Length; i++)
            {
                int index = i;
                home.mainFuncControlButtons.Add(Button<CustomButton>(tabs[i], group, tabKeys[i], () => home.didSelectFuncButton(index)));
            }
            home.statBtn = Button<CustomButton>("statButton", home.transform, "today", home.didSelectToggleChartButton);
            home.historyBtn = Button<CustomButton>("historyButton", home.transform, "history", home.didSelectToggleChartButton);
            home.pinker = Obj("pinker", home.transform).gameObject;
            var periods = Add<HistoryPeriodPanelController>("HistoryPeriodPanel", home.transform);
            home.historyPeriodControlPanel = periods;
            periods.buttons = new List<HistoryPeriodButton>();
            string[] periodKeys = { "week", "month", "year" };
            for (int i = 0; i < 3; i++)
            {
                var b = Button<Button>(periodKeys[i] + "Button", periods.transform, periodKeys[i], null);
                var pb = b.gameObject.AddComponent<HistoryPeriodButton>();
                pb.period = (HomeHistoryPeriod)i;
                pb.text = b.GetComponentInChildren<Text>();
                b.onClick.AddListener(() => periods.didSelectHistoryPeriod(pb));
                periods.buttons.Add(pb);
            }
            var fit = Add<FitChartController>("FitChart", home.transform);
            home.fitChartController = fit;
            Sized(Add<WMG_Axis_Graph>("graph", fit.transform), 900, 600);
            fit.goalGameObject = Obj("goal", fit.transform).gameObject;
            Txt("goalText", fit.goalGameObject.transform);
            fit.maxGameObject = Obj("max", fit.transform).gameObject;
            Txt("maxText", fit.maxGameObject.transform);
            home.pointsRuleInstructionPanel = Obj("pointsRulePanel", home.transform).gameObject;
            Button<Button>("pointsRuleButton", home.transform, "pointsRule", home.showPointsRule);
            Button<Button>("closeButton", home.pointsRuleInstructionPanel.transform, "close", home.hidePointsRule);
            Label(home.pointsRuleInstructionPanel.transform, "pointsRuleText");
            home.redDot = Obj("foodRedDot", group.GetChild(1)).gameObject;
            home.redDotText = Txt("count", home.redDot.transform);

            // the chart panels (top) and the detail panels (below), one per tab
            var charts = Obj("ChartPanels", scroll.content);
            var diaryChart = Add<DiaryChartPanelController>("DiaryChartPanel", charts);
            (diaryChart.statGroup, diaryChart.historyGroup) = Groups(diaryChart.transform);
            diaryChart.diaryPointCurrentCntText = Txt("diaryPointCurrentCntText", diaryChart.statGroup.transform);
            diaryChart.diaryPointTotalCntText = Txt("diaryPointTotalCntText", diaryChart.statGroup.transform);
            Button<Button>("seePrizeButton", diaryChart.statGroup.transform, "seePrize", diaryChart.didClickSeePrizeButton);
            var foodChart = Add<FoodChartPanelController>("FoodChartPanel", charts);
            (foodChart.statGroup, foodChart.historyGroup) = Groups(foodChart.transform);
            foodChart.foodCalariesEatenText = Txt("foodCalariesEatenText", foodChart.statGroup.transform);
            foodChart.foodCalariesLeftText = Txt("foodCalariesLeftText", foodChart.statGroup.transform);
            var exerciseChart = Add<ExerciseChartPanelController>("ExerciseChartPanel", charts);
            (exerciseChart.statGroup, exerciseChart.historyGroup) = Groups(exerciseChart.transform);
            exerciseChart.dataContent = Add<CanvasGroup>("dataContent", exerciseChart.statGroup.transform);
            exerciseChart.emptyDataContent = Add<CanvasGroup>("emptyDataContent", exerciseChart.statGroup.transform);
            exerciseChart.exerciseStepsCntText = Txt("exerciseStepsCntText", exerciseChart.dataContent.transform);
            exerciseChart.scrollRect = Add<ScrollRect>("foodEquivalents", exerciseChart.dataContent.transform);
            exerciseChart.scrollSnap = exerciseChart.scrollRect.gameObject.AddComponent<HorizontalScrollSnap>();
            exerciseChart.scrollRect.content = (RectTransform)Obj("content", exerciseChart.scrollRect.transform);
            exerciseChart.foodCollection = new List<ExerciseFood>();
            string[] foods = { "APPLE", "RICE_BOWL", "CHOCOLATE_BAR" };
            float[] foodKcal = { 52, 204, 235 };
            for (int i = 0; i < foods.Length; i++)
            {
                var equivalent = Add<ExerciseFood>(foods[i], exerciseChart.scrollRect.content);
                equivalent.unitString = foods[i];
                equivalent.kcalAssume = foodKcal[i];
                equivalent.unitCountText = Txt("unitCountText", equivalent.transform);
                equivalent.kcalCountText = Txt("kcalCountText", equivalent.transform);
                exerciseChart.foodCollection.Add(equivalent);
            }
            Button<Button>("leftButton", exerciseChart.dataContent.transform, "previous", exerciseChart.didClickLeftButton);
            Button<Button>("rightButton", exerciseChart.dataContent.transform, "next", exerciseChart.didClickRightButton);
            Button<Button>("shareButton", exerciseChart.dataContent.transform, "share", exerciseChart.OnShareButtonClicked);
            var scaleChart = Add<ScaleChartPanelController>("ScaleChartPanel", charts);
            (scaleChart.statGroup, scaleChart.historyGroup) = Groups(scaleChart.transform);
            scaleChart.currentWeightText = Txt("currentWeightText", scaleChart.statGroup.transform);
            scaleChart.leftWeightText = Txt("leftWeightText", scaleChart.statGroup.transform);
            scaleChart.rightWeightText = Txt("rightWeightText", scaleChart.statGroup.transform);
            manager.chartPanelControllers = new List<BaseHomeChartPanelController> { diaryChart, foodChart, exerciseChart, scaleChart };

            var details = Obj("DetailPanels", scroll.content);
            var diaryList = ListPrefabs("DiaryList");
            var diary = Add<DiaryPanelController>("DiaryPanel", details);
            (diary.statGroup, diary.historyGroup) = Groups(diary.transform);
            var ds = diary.statGroup.transform;
            diary.diaryStatLogContainer = ds;
            diary.showingDateTitleText = Txt("showingDateTitleText", ds);
            diary.leftbtnImg = Button<Button>("leftButton", ds, "previous", diary.didClickLeftButton).GetComponent<Image>();
            diary.rightbtnImg = Button<Button>("rightButton", ds, "next", diary.didClickRightButton).GetComponent<Image>();
            diary.foodDiaryBox = Button<Button>("foodBox", ds, "food", () => diary.didClickMainContentButton(0)).gameObject;
            diary.diaryFoodCaloriesCntText = Txt("diaryFoodCaloriesCntText", diary.foodDiaryBox.transform);
            diary.foodFinishGoalDiaryBox = Button<Button>("foodOverBox", ds, "food", () => diary.didClickMainContentButton(0)).gameObject;
            diary.diaryFoodCaloriesFinishGoalCntText = Txt("diaryFoodCaloriesFinishGoalCntText", diary.foodFinishGoalDiaryBox.transform);
            diary.stepDiaryBox = Button<Button>("stepsBox", ds, "steps", () => diary.didClickMainContentButton(1)).gameObject;
            diary.diaryStepsCntText = Txt("diaryStepsCntText", diary.stepDiaryBox.transform);
            diary.diaryStepsBottomText = Txt("diaryStepsBottomText", diary.stepDiaryBox.transform);
            diary.stepDisconnectDiaryBox = Button<Button>("stepsDisconnectedBox", ds, "exerciseDisconnect", () => diary.didClickMainContentButton(1)).gameObject;
            var weightBox = Button<Button>("weightBox", ds, "titleWeight", () => diary.didClickMainContentButton(2));
            diary.diaryWeightCntText = Txt("diaryWeightCntText", weightBox.transform);
            diary.diaryWeightBottomText = Txt("diaryWeightBottomText", weightBox.transform);
            var lessonsBox = Button<Button>("lessonsBox", ds, "lessons", () => diary.didClickMainContentButton(3));
            diary.diaryLessonsCntText = Txt("diaryLessonsCntText", lessonsBox.transform);
            diary.diaryHistoryLogContainer = diary.historyGroup.transform;
            (diary.diaryLogTitlePrefab, diary.diaryLogContentPrefab) = diaryList;

            var food = Add<FoodPanelController>("FoodPanel", details);
            (food.statGroup, food.historyGroup) = Groups(food.transform);
            food.foodLogStatContainer = food.statGroup.transform;
            food.foodLogHistoryContainer = food.historyGroup.transform;
            Button<Button>("viewInsightsButton", food.transform, "viewInsights", food.didClickViewInsightsButton);
            food.titleBarPrefab = SceneBuilder.Prefab("FoodLogDayTitle");
            Txt("Text", food.titleBarPrefab.transform);
            food.foodLogPrefab = SceneBuilder.Prefab("FoodLogCard", typeof(FoodLogHistoryUIController));
            var foodCard = food.foodLogPrefab.GetComponent<FoodLogHistoryUIController>();
            Button<Button>("shareButton", foodCard.transform, "share", foodCard.OnShareButtonClicked);
            Button<Button>("detailsButton", foodCard.transform, "details", foodCard.didClickForDetails);
            Button<Button>("deleteButton", foodCard.transform, "delete", foodCard.deleteButtonDidPressed);
            (food.foodHistoryLogTitlePrefab, food.foodHistoryLogContentPrefab) = ListPrefabs("FoodList");

            var exercise = Add<ExercisePanelController>("ExercisePanel", details);
            (exercise.statGroup, exercise.historyGroup) = Groups(exercise.transform);
            exercise.exerciseStepsStatLogContainer = Obj("exerciseStepsStatLogContainer", exercise.statGroup.transform);
            exercise.exerciseDisconnectContent = Obj("exerciseDisconnectContent", exercise.statGroup.transform).gameObject;
            exercise.disconnectInstructionText = Txt("disconnectInstructionText", exercise.exerciseDisconnectContent.transform);
            exercise.connectButton = Add<CustomButton>("connectButton", exercise.exerciseDisconnectContent.transform);
            exercise.disconnectConnectBtnText = Txt("Text", exercise.connectButton.transform);
            exercise.connectButton.onClick.AddListener(exercise.didClickConnectButton);
            exercise.exerciseStepsHistoryLogContainer = exercise.historyGroup.transform;
            (exercise.exerciseStatLogTitlePrefab, exercise.exerciseStatLogContentPrefab) = ListPrefabs("StepsList");
            (exercise.exerciseHistoryLogTitlePrefab, exercise.exerciseHistoryLogContentPrefab) = (exercise.exerciseStatLogTitlePrefab, exercise.exerciseStatLogContentPrefab);
            manager.exercisePanelController = exercise;

            var scale = Add<ScalePanelController>("ScalePanel", details);
            (scale.statGroup, scale.historyGroup) = Groups(scale.transform);
            scale.weightStepsStatLogContainer = scale.statGroup.transform;
            scale.weightStepsHistoryLogContainer = scale.historyGroup.transform;
            Button<Button>("logWeightButton", scale.transform, "logWeightWithScale", scale.didClickLogWeightButton);
            Button<Button>("logManuallyButton", scale.transform, "logWeightManually", scale.didClickLogManuallyButton);
            Button<Button>("weightHistoryButton", scale.transform, "history", scale.didClickWeightHistoryButton);
            (scale.weightStatLogTitlePrefab, scale.weightStatLogContentPrefab) = ListPrefabs("WeightList");
            (scale.weightHistoryLogTitlePrefab, scale.weightHistoryLogContentPrefab) = (scale.weightStatLogTitlePrefab, scale.weightStatLogContentPrefab);
            manager.detailPanelControllers = new List<BaseHomeDetailPanelController> { diary, food, exercise, scale };

            var empty = SceneBuilder.Prefab("EmptyState", typeof(EmptyStateContentController)).GetComponent<EmptyStateContentController>();
            manager.emptyStateContentPrefab = empty;

            // sync indicator, bottom bar, the reports' web view
            manager.syncDataIndicator = (RectTransform)Obj("syncDataIndicator", root);
            Txt("Text", manager.syncDataIndicator);
            manager.youBurntText = Label(root, "youBurnt").gameObject;
            manager.youBurntText.name = "youBurntText";

            var report = Add<ReportLoader>("ReportLoader", root);
            var bar = Add<BottomNavBarController>("BottomNavBar", root);
            bar.diaryPanel = scroll.gameObject;
            bar.reportLoader = report;
            (string name, string key, BottomNavBarState state)[] barButtons =
            {
                ("diaryButton", "diary", BottomNavBarState.Diary), ("dnaButton", "dnaReport", BottomNavBarState.Dna),
                ("hScoreButton", "hScoreReport", BottomNavBarState.HScore), ("coachButton", "coach", BottomNavBarState.Coach),
                ("snapButton", "snap", BottomNavBarState.SnapFoodLog),
            };
            bar.btnList = new List<BottomNavBarButton>();
            foreach (var (name, key, state) in barButtons)
            {
                var b = Button<Button>(name, bar.transform, key, null);
                var nb = b.gameObject.AddComponent<BottomNavBarButton>();
                nb.state = state;
                nb.titleText = b.GetComponentInChildren<Text>();
                b.onClick.AddListener(() => bar.didClickButton(nb));
                bar.btnList.Add(nb);
            }
            bar.coachNotificationDot = Add<Image>("coachDot", bar.transform.Find("coachButton"));
            bar.hScoreNotificationDot = Add<Image>("hScoreDot", bar.transform.Find("hScoreButton"));
            bar.toast = Add<Toast>("Toast", root);
            bar.toast.text = Txt("Text", bar.toast.transform);

            // logging weight by hand: the number pad, the panel, the done panel (shown by the code)
            var logWeight = Add<LogWeightPanelController>("LogWeightPanel", manager.transform);
            scale.logWeightPanelController = logWeight;
            logWeight.scalePanelController = scale;
            logWeight.weightInputField = Add<InputField>("weightInput", logWeight.transform);
            logWeight.weightUnitText = Txt("weightUnitText", logWeight.transform);
            logWeight.logWeightBtn = Button<CustomButton>("logWeightBtn", logWeight.transform, "confirm", logWeight.didClickChangeButton);
            Button<Button>("cancelButton", logWeight.transform, "cancel", logWeight.didClickCancelButton);
            var pad = NumberPad(manager.transform);
            scale.customNumberPad = logWeight.customNumberPad = pad;
            logWeight.donePanel = Add<DoneSuccessPanel>("DonePanel", manager.transform);
            logWeight.donePanel.gameObject.SetActive(false);
            pad.gameObject.SetActive(false);
            logWeight.gameObject.SetActive(false);

            // the first-open walkthrough with its tutorial pages
            var walk = Add<WalkThroughPanelController>("WalkThroughPanel", manager.transform);
            manager.walkThroughPanelController = walk;
            walk.scrollSnap = Add<ScrollSnap>("pages", walk.transform);
            var tutor = Add<HomeTutorPanelController>("HomeTutorPanel", walk.transform);
            walk.walkThroughPanels = new List<WalkThroughAnimationPanel>();
            tutor.tutorPanels = new List<GameObject>();
            tutor.pageIndicator = new List<UICircle>();
            string[] pages = { "homeTutorPage1", "homeTutorPage2", "homeTutorPage3" };
            for (int i = 0; i < pages.Length; i++)
            {
                var page = Add<WalkThroughAnimationPanel>("page" + (i + 1), walk.scrollSnap.transform);
                Label(page.transform, pages[i]);
                walk.walkThroughPanels.Add(page);
                tutor.tutorPanels.Add(page.gameObject);
                tutor.pageIndicator.Add(Add<UICircle>("dot" + (i + 1), tutor.transform));
            }
            Button<Button>("nextButton", walk.transform, "next", walk.didClickNextButton);
            Button<Button>("skipButton", walk.transform, "skip", walk.didClickSkipButton);
            var gotIt = Button<Button>("gotItButton", tutor.transform, "gotIt", tutor.didClickGotitButton);
            gotIt.onClick.AddListener(walk.didClickDoneButton);
            tutor.gotitBtnRT = (RectTransform)gotIt.transform;

            manager.loadingPanel = Obj("loadingPanel", manager.transform).gameObject;

            // sharing renders its cards off screen; the controller lives on across scenes
            var share = SceneBuilder.Create("SocialSharing", null, typeof(SocialSharingController)).GetComponent<SocialSharingController>();
            share.foodLogHistoryController = FoodLogCard(Add<FoodLogHistoryUIController>("foodLogShareImage", share.transform).gameObject);
            share.foodLogShareImage = share.foodLogHistoryController.gameObject;
            share.exerciseFood = Add<ExerciseFood>("stepsShareImage", share.transform);
            share.stepsShareImage = share.exerciseFood.gameObject;
            share.shareTexture = new RenderTexture(540, 960, 24) { name = "shareTexture" };
        }
    

        [Scene]
        void MenuScene()
        {
            var canvas = Canvas();
            Sized(canvas, 1080, 1920);
            var menu = Add<MenuPanelController>("MenuPanel", canvas);
            var profile = Button<Button>("profileButton", menu.transform, "profile", menu.didClickProfileButton);
            menu.profilePicImageLoader = Add<ImageLoader>("profilePic", profile.transform);
            menu.usernameText = Txt("usernameText", profile.transform);
            menu.navigationItemsContainer = Obj("navigationItems", menu.transform);
            (string name, string key)[] items =
            {
                ("homeButton", "home"), ("editGoalButton", "editGoal"), ("exerciseVideoButton", "exerciseVideos"),
                ("leaderboardButton", "leaderboard"), ("offersButton", "offers"), ("consultationButton", "consultation"),
            };
            for (int i = 0; i < items.Length; i++)
            {
                int index = i;
                var item = Button<CustomButton>(items[i].name, menu.navigationItemsContainer, items[i].key, () => menu.menuButtonDidClick(index));
                Add<RawImage>("icon", item.transform);
            }
            Button<Button>("logoutButton", menu.transform, "logout", menu.didClickLogoutButton);
            menu.loadingCanvas = Obj("loadingCanvas", menu.transform).gameObject;
        }
    }
}
