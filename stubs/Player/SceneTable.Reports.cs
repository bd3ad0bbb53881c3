// The player's scene table, DNA kit and reports: ResultsTrackingScene, DNAReportScene, HScoreReportScene, RetakeHScoreScene.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Player
{
    public partial class SceneTable
    {
        [Scene]
        void ResultsTrackingScene()
        {
            var canvas = Canvas();
            // the page fades out (its CanvasGroup) before onboarding opens
            var manager = SceneBuilder.Create("ResultsTrackingSceneManager", canvas, typeof(ResultsTrackingSceneManager), typeof(CanvasGroup)).GetComponent<ResultsTrackingSceneManager>();
            manager.statusHKGroup = StatusPanel("statusHKGroup", manager.transform);
            manager.statusMCHGroup = StatusPanel("statusMCHGroup", manager.transform);
            manager.startNowButton = manager.statusHKGroup.startButton;
            manager.logoutButton = Button<CustomButton>("logoutButton", manager.transform, "logout", manager.logout).GetComponent<RectTransform>();
        }

        /// <summary>The kit's lab states in the order they come, and "Start now" (shown once the report is complete).</summary>
        static ResultsTrackingStatusPanelController StatusPanel(string name, Transform parent)
        {
            var panel = SceneBuilder.Create(name, parent, typeof(ResultsTrackingStatusPanelController), typeof(CanvasGroup)).GetComponent<ResultsTrackingStatusPanelController>();
            var steps = new[] { ("registered", DNASampleStatus.State.Registered), ("sampleInLab", DNASampleStatus.State.SampleInLab),
                ("sampleInTransit", DNASampleStatus.State.SampleInTransit), ("reportComplete", DNASampleStatus.State.ReportComplete) };
            foreach (var (key, state) in steps)
            {
                var step = Add<ResultsTrackingStatusController>(key, panel.transform);
                step.state = state;
                step.title = Label(step.transform, key);
            }
            panel.status = new List<ResultsTrackingStatusController>(panel.GetComponentsInChildren<ResultsTrackingStatusController>());
            panel.startButton = Button<CustomButton>("startButton", panel.transform, "startNow", panel.didClickStartNowButton);
            panel.startButton.gameObject.SetActive(false);
            return panel;
        }
    

        [Scene]
        void DNAReportScene()
        {
            var canvas = Canvas();
            var manager = Add<DNAReportSceneManager>("DNAReportSceneManager", canvas);
            manager.webview = Add<UniWebView>("webview", manager.transform);
            manager.webview.autoShowWhenLoadComplete = true;
            manager.backButton = Button<Button>("backButton", manager.transform, "back", manager.backClicked);
        }

        [Scene]
        void HScoreReportScene()
        {
            var canvas = Canvas();
            var manager = Add<ReportSceneManager>("ReportSceneManager", canvas);
            manager.reportType = ReportType.HScoreReport;
            manager.webview = Add<UniWebView>("webview", manager.transform);
            manager.webview.autoShowWhenLoadComplete = true;
            manager.backButton = Button<Button>("backButton", manager.transform, "back", manager.backClicked);
        }

        [Scene]
        void RetakeHScoreScene()
        {
            var canvas = Canvas();
            var manager = Add<RetakeHScoreSceneManager>("RetakeHScoreSceneManager", canvas);
            manager.closeButton = Button<CustomButton>("closeButton", manager.transform, "cancel", manager.didClickCloseButton);
            manager.backButton = Button<Button>("backButton", manager.transform, "back", manager.backClicked);
            // the top bar, anchored to the top edge by its own top: the code slides it up by its height on the finish page
            manager.topNavbar = (RectTransform)Obj("topNavbar", manager.transform);
            manager.topNavbar.anchorMin = manager.topNavbar.anchorMax = manager.topNavbar.pivot = new Vector2(0.5f, 1f);
            manager.pageIndicator = Txt("pageIndicator", manager.topNavbar);

            var one = Add<RetakeHScorePanelOne>("RetakeHScorePanelOne", manager.transform);
            one.heightField = NumberField("height", one.transform, "hScoreHeight", SystemConfigValue.MinHeight, SystemConfigValue.MaxHeight);
            one.weightField = NumberField("weight", one.transform, "hScoreWeight", SystemConfigValue.MinWeight, SystemConfigValue.MaxWeight);
            one.waistField = NumberField("waistCircumference", one.transform, "hScoreWaist", SystemConfigValue.MinWaistCircumference, SystemConfigValue.MaxWaistCircumference);
            one.ethnicityField = OptionsField("ethnicity", one.transform, "hScoreEthnicity", "ethnicityChinese", "ethnicityOtherAsian", "ethnicityOther");
            one.nextButton = Button<CustomButton>("nextButton", one.transform, "next", one.onNextButtonClicked);

            var two = Add<RetakeHScorePanelTwo>("RetakeHScorePanelTwo", manager.transform);
            OptionsField("exercise", two.transform, "hScoreExercise", "exerciseNone", "exerciseLight", "exerciseModerate", "exerciseActive");
            two.nextButton = Button<CustomButton>("nextButton", two.transform, "next", two.onNextButtonClicked);

            var three = Add<RetakeHScorePanelThree>("RetakeHScorePanelThree", manager.transform);
            OptionsField("stress", three.transform, "hScoreStress", "stressLow", "stressMedium", "stressHigh");
            three.heightField = (RegisterInputRangeController)one.heightField;
            three.weightField = (RegisterInputRangeController)one.weightField;
            three.waistField = (RegisterInputRangeController)one.waistField;
            three.nextButton = Button<CustomButton>("nextButton", three.transform, "confirm", three.onNextButtonClicked);

            var finish = Add<RetakeHScoreFinishPanelController>("RetakeHScoreFinishPanel", manager.transform);
            finish.nextButton = Button<CustomButton>("doneButton", finish.transform, "ok", manager.fireHScoreDidRetakeEvent);
            finish.nextButton.onClick.AddListener(manager.didClickCloseButton);

            manager.panelControllers = new List<BasePanelController> { one, two, three, finish };
        }

        /// <summary>A required number field of the H-score form, its range from the app configuration.</summary>
        static RegisterInputRangeController NumberField(string fieldName, Transform parent, string labelKey, SystemConfigValue min, SystemConfigValue max)
        {
            var field = Add<RegisterInputRangeController>(fieldName, parent);
            field.fieldName = fieldName;
            field.isRequired = true;
            field.valueOverridingMin = min;
            field.valueOverridingMax = max;
            Label(field.transform, labelKey);
            field.inputField = Add<InputField>("input", field.transform);
            return field;
        }

        /// <summary>A required question of the H-score form: its answers (values 0, 1, ...) in a selector beneath it.</summary>
        static RegisterOptionsFieldController OptionsField(string fieldName, Transform parent, string labelKey, params string[] answerKeys)
        {
            var field = Add<RegisterOptionsFieldController>(fieldName, parent);
            field.fieldName = fieldName;
            field.isRequired = true;
            Label(field.transform, labelKey);
            field.selectionPopup = Add<RegisterSelectorUIController>("answers", field.transform);
            for (int i = 0; i < answerKeys.Length; i++)
            {
                var item = Add<RegisterOptionsItemController>(answerKeys[i], field.selectionPopup.transform);
                item.value = i.ToString();
                item.isValueNumeric = true;
                item.displayKey = answerKeys[i];
                item.text = Label(item.transform, answerKeys[i]);
            }
            return field;
        }
}
}
