// The player's scene table, steps trackers: StepsTrackerScene (Google Fit and the Validic trackers, loaded
// on top of Home, the profile or onboarding) and FitnessTrackerScene.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Player
{
    public partial class SceneTable
    {
        /// <summary>One tracker row: logo, name and "connected" state; the button connects or disconnects it.</summary>
        static ProfileTrackerCell TrackerCell(GameObject row)
        {
            var cell = row.GetComponent<ProfileTrackerCell>();
            cell.imageLoader = Add<ImageLoader>("logo", row.transform);
            cell.title = Add<Text>("title", row.transform);
            cell.statusText = Add<Text>("statusText", row.transform);
            return cell;
        }

        [Scene]
        void StepsTrackerScene()
        {
            var canvas = Canvas();
            var manager = Add<StepsTrackerSceneManager>("StepsTrackerSceneManager", canvas);
            manager.titleText = Label(manager.transform, "activityTrackingSetup");
            manager.backBtn = Button<CustomButton>("backBtn", manager.transform, "back", manager.didClickBackButton);
            manager.closeBtn = Button<CustomButton>("closeBtn", manager.transform, "close", manager.closeWebView);
            manager.skipButton = Button<CustomButton>("skipButton", manager.transform, "skip", manager.userDidClickSkip);
            manager.webView = Add<UniWebView>("webView", manager.transform);

            var tracking = Add<ProfileActivityTrackingPanelController>("ActivityTrackingPanel", manager.transform);
            tracking.connectedToTitle = Add<Text>("connectedToTitle", tracking.transform);
            var scroll = Add<ScrollRect>("scrollRect", tracking.transform);
            tracking.scrollRect = scroll;
            scroll.content = SceneBuilder.Create("content", scroll.transform).GetComponent<RectTransform>();
            tracking.trackerContainer = SceneBuilder.Create("trackerContainer", scroll.content).GetComponent<RectTransform>();
            var defaultRow = SceneBuilder.Create("defaultCell", tracking.trackerContainer, typeof(ProfileTrackerCell), typeof(CustomButton));
            tracking.defaultCell = TrackerCell(defaultRow);
            tracking.defaultNameText = tracking.defaultCell.title;
            defaultRow.GetComponent<CustomButton>().onClick.AddListener(tracking.didClickDefaultTracker);
            tracking.loadingPanel = SceneBuilder.Create("loadingPanel", tracking.transform);
            tracking.trakerPrefab = SceneBuilder.Prefab("SettingTrackerPrefab", typeof(ProfileTrackerCell), typeof(CustomButton));
            TrackerCell(tracking.trakerPrefab);

            var connected = Add<ProfileConnectedTrackerPanelController>("ConnectedTrackerPanel", manager.transform);
            Label(connected.transform, "connected");
            Button<Button>("doneButton", connected.transform, "done", connected.didClickDoneButton);

            manager.panelControllers = new List<BasePanelController> { tracking, connected };
        }
    

        [Scene]
        void FitnessTrackerScene()
        {
            var canvas = Canvas();
            var manager = Add<FitnessTrackerSceneManager>("FitnessTrackerSceneManager", canvas);
            manager.topNavGroup = SceneBuilder.Create("topNavGroup", manager.transform);
            Label(manager.topNavGroup.transform, "connectToFinessTracker");

            // 0: connect the health app, add a device (the handlers are empty in the code)
            var home = Add<HomeTrackerPanel>("HomeTrackerPanel", manager.transform);
            home.connectToHealthBox = Button<Button>("connectToHealthBox", home.transform, "googleFit", home.didClickHealthButton).gameObject;
            home.connectToHealthText = home.connectToHealthBox.GetComponentInChildren<Text>();
            home.connectToHealthStatusText = Add<Text>("connectToHealthStatusText", home.connectToHealthBox.transform);
            Button<CustomButton>("addDeviceButton", home.transform, "addDevice", home.didClickAddDeviceButton);
            home.trackActivityDevices = new List<TrackActivityDevice> { Add<TrackActivityDevice>("TrackActivityDevice", home.transform) };
            home.trackWeightScales = new List<TrackWeightScale> { Add<TrackWeightScale>("TrackWeightScale", home.transform) };

            manager.panelControllers = new List<BasePanelController> { home };
        }
    }
}
