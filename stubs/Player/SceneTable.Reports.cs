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
            var manager = Add<ResultsTrackingSceneManager>("ResultsTrackingSceneManager", canvas);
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
    }
}
