// The player's scene table, goals: EditGoalScene (opened from the side menu's EditGoal item) — what the
// finished scene holds (manager, panels in order, wired buttons and sliders).
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Player
{
    public partial class SceneTable
    {
        [Scene]
        void EditGoalScene()
        {
            var canvas = Canvas();
            Sized(canvas, 1080, 1920);
            var manager = Add<EditGoalSceneManager>("EditGoalSceneManager", canvas);
            var root = Obj("rootContainer", manager.transform);
            manager.rootContainer = (RectTransform)root;
            manager.menuBtn = Button<CustomButton>("menuButton", root, "menu", manager.didClickMenuButton);
            manager.hideMenuButton = Button<Button>("hideMenuButton", manager.transform, "close", manager.hideMenu);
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
    }
}
