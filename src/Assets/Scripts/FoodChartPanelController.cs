/*
 * Shows today's food calories and animates this chart panel in and out. After init subscribes to
 * the manager's health-data event, each load stores the data and refreshes the calories-left text,
 * the calories-eaten text and the progress oval. showPanel and leavePanel build horizontal DOTween
 * slide sequences and return them for the caller to run. init must run before OnDestroy, which
 * unsubscribes through the stored manager.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using DG.Tweening;

public class FoodChartPanelController : BaseHomeChartPanelController {
    /// <summary>
    /// Stays null until the first load event, so refreshes before then change nothing.
    /// </summary>
    UserHealthData _userHealthData;
    BaseHomeSceneManager _manager;

    [Header("Stat Panel")]
    public Image foodProgressOval;
    public Text foodCalariesLeftText;
    public Text foodCalariesEatenText;

    public override void init(BaseHomeSceneManager manager) {
        base.init(manager);
        _manager = manager;
        _manager.userHealthDataDidLoad += DisplayFoodData;
    }

    void OnDestroy() {
        _manager.userHealthDataDidLoad -= DisplayFoodData;
    }

    public override Sequence showPanel (BaseHomeChartPanelController fromPanel) {
        Debug.Log("food chart panel controller show panel");
        updateStatListView();

        //slide in from right
        RectTransform panelTransform = GetComponent<RectTransform>();
        Vector2 pos = panelTransform.anchoredPosition;
        Rect parentRect = transform.parent.GetComponent<RectTransform>().rect;
        // Starts one parent-width off to the right, or to the left when the previous panel comes
        // later in the manager's list; a width of 1080 gives x = -1080 in that case.
        pos.x = parentRect.width;
        if(fromPanel != null) {
            if(_manager.chartPanelControllers.IndexOf(fromPanel) > _manager.chartPanelControllers.IndexOf(this)) {
                pos.x *= -1;
            }
        }
        panelTransform.anchoredPosition = pos;
        Sequence seq = DOTween.Sequence();
        seq.Append(GetComponent<RectTransform>().DOAnchorPosX(0.0f, changePanelDuration));
        seq.SetEase(Ease.InOutCubic);
        seq.OnComplete(() => {
            
        });
        return seq;
    }

//From the current panel to other panel, the current panel disappears
//toPanel is the destination panel during leavePanel()
//isForward is the swipe direction if the panel exits from left or right side of the screen
    public override Sequence leavePanel (BaseHomeChartPanelController toPanel, bool isForward) {
        Sequence seq = DOTween.Sequence();
        RectTransform panelTransform = GetComponent<RectTransform>();

        Vector2 pos = panelTransform.anchoredPosition;
        // Exits one parent-width to the right, or to the left when the swipe is forward.
        pos.x = transform.parent.GetComponent<RectTransform>().rect.width;
        if(isForward) {
            pos.x *= -1;
        }

        seq.Append(GetComponent<RectTransform>().DOAnchorPosX(pos.x, changePanelDuration));
        seq.SetEase(Ease.InOutCubic);
        return seq;;
    }

    void DisplayFoodData(UserHealthData healthData){
        _userHealthData = healthData;
        updateStatListView();
    }

    void updateStatListView(){
        if(_userHealthData == null)
        {
            return;
        }
        int totalCalories = _userHealthData.caloriesConsumedToday;
        int leftCalories = User.I.goalData.goalCaloriesPerDay - totalCalories;
        // Clamps an overshoot to zero: goal 2000 and eaten 2300 give -300, shown as 0.
        leftCalories = leftCalories >= 0 ? leftCalories : 0;
        // "N0" adds group separators and drops decimals, following the current culture.
        foodCalariesLeftText.text = leftCalories.ToString("N0");
        foodCalariesEatenText.text = totalCalories.ToString("N0");
        Debug.Log("leftCalories: " + leftCalories);
        Debug.Log("totalCalories: " + totalCalories);
        Debug.Log("User.I.goalData.goalCaloriesPerDay: " + User.I.goalData.goalCaloriesPerDay);

        // Avoids dividing by a zero or negative goal; 1500 of 2000 fills 0.75, and Unity clamps
        // values above 1.
        if (User.I.goalData.goalCaloriesPerDay > 0) {
            foodProgressOval.fillAmount = (float)totalCalories / (float)User.I.goalData.goalCaloriesPerDay;
        }
        else {
            foodProgressOval.fillAmount = 0;
        }
        
    }
    
}
