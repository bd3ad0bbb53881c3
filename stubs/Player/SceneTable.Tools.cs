// The player's scene table, developer tools: the debug canvas prefab that LaunchSceneManager instantiates
// in a development build — the on-device console (DebugCanvasManager), the push sender and the video test.
using AlreDex.OnDeviceDebug;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.Video;

namespace Player
{
    public partial class SceneTable
    {
        /// <summary>The debug canvas prefab: the (+) trigger, the console button, and the console panel (hidden until opened)
        /// with its log list, clear and debug-off buttons and the video test; the push sender sits on the canvas.</summary>
        static GameObject DebugCanvasPrefab()
        {
            var canvas = SceneBuilder.Prefab("DebugCanvas", typeof(Canvas), typeof(CanvasScaler), typeof(DebugCanvasManager), typeof(SendPushNotificationInUnityEditor));
            var debug = canvas.GetComponent<DebugCanvasManager>();
            var panel = SceneBuilder.Create("DebugPanel", canvas.transform);
            panel.SetActive(false);

            debug.debugTrigger = Button<Button>("debugTrigger", canvas.transform, "debugTrigger", () => debug.OnDebugModeOn(true));
            debug.showDebugPanelButton = Button<Button>("showDebugPanelButton", canvas.transform, "debugConsole", () => panel.SetActive(true));
            Button<Button>("closeButton", panel.transform, "back", () => panel.SetActive(false));
            Button<Button>("clearButton", panel.transform, "debugClear", debug.clearLog);
            Button<Button>("debugOffButton", panel.transform, "debugOff", () => debug.OnDebugModeOn(false));
            debug.logListParent = SceneBuilder.Create("logList", panel.transform);
            debug.debugTextLabelPrefab = SceneBuilder.Prefab("DebugTextLabel", typeof(Text));

            SceneBuilder.Create("VideoTest", panel.transform, typeof(VideoPlayer), typeof(VideoPlayerController));
            return canvas;
        }
    }
}
