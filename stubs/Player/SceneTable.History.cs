// The player's scene table, history: HistoryDetailScene (the weight tab's history button), the food, steps and
// weight diaries of LogHistorySceneManager with their selection bar.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Player
{
    public partial class SceneTable
    {
        /// <summary>A list row prefab with the named texts the history panels fill.</summary>
        static GameObject HistoryRow(string name, params string[] texts)
        {
            var row = SceneBuilder.Prefab(name);
            foreach (var t in texts) Txt(t, row.transform);
            return row;
        }

        [Scene]
        void HistoryDetailScene()
        {
            var canvasRoot = Canvas();
            Sized(canvasRoot, 1080, 1920);
            var canvas = canvasRoot.GetComponent<Canvas>();
            var manager = Add<LogHistorySceneManager>("LogHistorySceneManager", canvasRoot);
            var topBar = Obj("topBar", manager.transform);
            manager.topBarTitle = Label(topBar, "foodDiary");
            manager.topBarTitle.name = "titleText";
            manager.backButton = Button<Button>("backButton", topBar, "back", manager.backClicked);
            manager.topBarBackBtn = manager.backButton.GetComponent<Image>();

            // the selection bar: food, exercise, weight
            var bar = Add<LogHistorySelectionBarController>("SelectionBar", manager.transform);
            manager.selectionBarController = bar;
            bar.topBarTitle = manager.topBarTitle.GetComponent<LocalizeText>();
            bar.underline = (RectTransform)Add<Image>("underline", bar.transform).transform;
            bar.buttons = new List<RectTransform>();
            string[] barButtons = { "foodButton", "exerciseButton", "weightButton" }, barKeys = { "food", "exercise", "titleWeight" };
            for (int i = 0; i < barButtons.Length; i++)
            {
                int index = i;
                var b = Button<Button>(barButtons[i], bar.transform, barKeys[i], () => manager.userDidSelectBar(index));
                Add<Image>("Image", b.transform);
                bar.buttons.Add((RectTransform)b.transform);
            }
            var page = Obj("wholePage", manager.transform);
            manager.wholePage = page;

            // the food diary: star-rating bars over a period, meals logged per day
            var food = Add<LogHistoryFoodPanelController>("FoodPanel", page);
            food.canvas = canvas;
            var period = Add<ChartPeriodSelectController>("periodSelect", food.transform);
            period.buttons = new List<GameObject>();
            string[] periodKeys = { "all", "month", "week", "day" };
            for (int i = 0; i < periodKeys.Length; i++)
            {
                int index = i;
                period.buttons.Add(Button<Button>(periodKeys[i] + "Button", period.transform, periodKeys[i], () => food.changeDataPeriod(index)).gameObject);
            }
            string[] stars = { "fiveStars", "fourStars", "threeStars", "twoStars", "oneStars" };
            var bars = new RectTransform[5];
            var counts = new Text[5];
            for (int i = 0; i < stars.Length; i++)
            {
                var row = Obj(stars[i], food.transform);
                bars[i] = (RectTransform)Obj("bar", row);
                counts[i] = Txt("count", row);
            }
            (food.fiveStarProgress, food.fourStarProgress, food.threeStarProgress, food.twoStarProgress, food.oneStarProgress) = (bars[0], bars[1], bars[2], bars[3], bars[4]);
            (food.fiveStarCount, food.fourStarCount, food.threeStarCount, food.twoStarCount, food.oneStarCount) = (counts[0], counts[1], counts[2], counts[3], counts[4]);
            food.dataListingContainer = (RectTransform)Obj("dataListing", food.transform);
            food.groupHeaderPrefab = HistoryRow("FoodHistoryHeader", "description", "value");
            food.groupBodyPrefab = HistoryRow("FoodHistoryRow", "date", "description");

            // the exercise diary: the last 7 days of steps against the goal
            var steps = Add<LogHistoryStepsPanelController>("StepsPanel", page);
            steps.canvas = canvas;
            Add<WMG_Axis_Graph>("graph", steps.transform);
            steps.dataListingContainer = (RectTransform)Obj("dataListing", steps.transform);
            steps.groupHeader = Obj("header", steps.dataListingContainer).gameObject;
            Txt("value", steps.groupHeader.transform);
            steps.groupBodyPrefab = HistoryRow("StepsHistoryRow", "date", "description");
            Add<Image>("Image", steps.groupBodyPrefab.transform);

            // the weight diary: the line from the first weight to today, the goal line, the changes so far
            var weight = Add<LogHistoryWeightPanelController>("WeightPanel", page);
            weight.canvas = canvas;
            var graph = Add<WMG_Axis_Graph>("graph", weight.transform);
            var change = Add<ChangeWeightInfoController>("ChangeWeightInfo", weight.transform);
            change.weightLineGraph = graph.transform;
            change.changeWeightInfo = Obj("changeWeightInfo", change.transform).gameObject;
            change.weightChangeSoFarText = Txt("weightChangeSoFarText", change.changeWeightInfo.transform);
            change.changeSoFarTriangle = Obj("changeSoFarTriangle", change.changeWeightInfo.transform);
            change.weightChangeWeekText = Txt("weightChangeWeekText", change.changeWeightInfo.transform);
            change.changeWeekTriangle = Obj("changeWeekTriangle", change.changeWeightInfo.transform);
            change.finalGoalText = Txt("finalGoalText", change.changeWeightInfo.transform);
            weight.dataListingContainer = (RectTransform)Obj("dataListing", weight.transform);
            weight.groupHeader = Obj("header", weight.dataListingContainer).gameObject;
            weight.groupBodyPrefab = HistoryRow("WeightHistoryRow", "date", "description");

            manager.panelControllers = new List<BasePanelController> { food, steps, weight };
        }
    }
}
