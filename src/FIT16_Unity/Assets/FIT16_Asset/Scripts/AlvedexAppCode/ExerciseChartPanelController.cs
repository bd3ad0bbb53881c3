/*
 * Shows today's step count and a horizontally snapped carousel of ExerciseFood pages, each turning
 * the steps into a food equivalent. init subscribes to health data and to scene load and unload,
 * saving and restoring the carousel position around other scenes. It also sets the start state
 * with the empty-data group visible. A fade shows either the data group or the empty group,
 * depending on whether a step tracker is selected. HorizontalScrollSnap callbacks keep the arrow
 * tints in step with the current page, and sharing sends the current page's food with the step
 * text.
 */
using System.Collections.Generic;
using UnityEngine;
using AlreDex.Utils;
using AlreDex;
using UnityEngine.SceneManagement;
using DG.Tweening;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;

public class ExerciseChartPanelController : BaseHomeChartPanelController
{
    #region Stat Panel
    [Header("Stat Panel")]
    public Text exerciseStepsCntText;
    public ScrollRect scrollRect;
    public HorizontalScrollSnap scrollSnap;
    /// <summary>
    /// Indexed by the snap page number when sharing, so its order must match the carousel pages.
    /// </summary>
    public List<ExerciseFood> foodCollection;
    public GameObject appleHealthIcon;
    public GameObject googleFitIcon;

    public CanvasGroup dataContent;
    public CanvasGroup emptyDataContent;
    
    public Image leftBtnArrow;
    public Image rightBtnArrow;

    int showingIndex = 0;
    /// <summary>
    /// True between the start and end of a snap scroll, which keeps updateArrowButton from
    /// re-enabling both arrows mid-scroll.
    /// </summary>
    bool isScrolling = false;
    #endregion

    [Header("Config")]
    public Color inactiveArrowBtnColor = new Color(211 / 255f, 211 / 255f, 211 / 255f);
    public Color activeArrowBtnColor = new Color(56 / 256f, 56 / 256f, 56 / 256f);

    /// <summary>
    /// Editor helper that appends every ExerciseFood under scrollRect without clearing the list
    /// first.
    /// </summary>
    [ContextMenu("Fill Exercise Food")]
    public void fillExerciseFood()
    {
        ExerciseFood[] food = scrollRect.GetComponentsInChildren<ExerciseFood>();
        foreach (ExerciseFood f in food)
        {
            foodCollection.Add(f);
        }
    }

    protected override void Start()
    {
        base.Start();

        // Shows 0 steps until health data arrives.
        updateStatView(0);
    }

    private void OnDestroy()
    {
        _manager.userHealthDataDidLoad -= DisplayExerciseData;
        Debug.Log("ExerciseChartPanelController OnDestroy");
    }

    UserHealthData _userHealthData;
    BaseHomeSceneManager _manager;
    /// <summary>
    /// Saved carousel content position. Vector2.zero means nothing is saved, so a genuine zero
    /// position is never restored.
    /// </summary>
    Vector2 oriContentPosition = Vector2.zero;

    public override void init(BaseHomeSceneManager manager)
    {
        base.init(manager);
        _manager = manager;
        _manager.userHealthDataDidLoad += DisplayExerciseData;
        Debug.Log("ExerciseChartPanelController init");

        // Any scene loading records the carousel position and any scene unloading puts it back.
        SceneManager.sceneLoaded += ((scene, mode) =>
        {
            if(scrollRect != null)
                oriContentPosition = scrollRect.content.anchoredPosition;
        });

        SceneManager.sceneUnloaded  += ((scene) =>
        {
            if (scrollRect != null)
                scrollRect.content.anchoredPosition = oriContentPosition;
        });
       
        // Start state: the empty group is opaque and active, the data group hidden, and the left
        // arrow dimmed as for the first page.
        dataContent.alpha = 0;
        emptyDataContent.alpha = 1;

        dataContent.gameObject.SetActive(false);
        emptyDataContent.gameObject.SetActive(true);

        leftBtnArrow.color = inactiveArrowBtnColor;
        rightBtnArrow.color = activeArrowBtnColor;

        // The Google Fit icon is shown and the Apple Health icon hidden on every init.
        appleHealthIcon.SetActive(false);
        googleFitIcon.SetActive(true);
    }

    /// <summary>
    /// Stores the data and shows today's steps; the fade runs only while the panel is active, and
    /// showPanel runs it again on entry.
    /// </summary>
    void DisplayExerciseData(UserHealthData healthData)
    {
        _userHealthData = healthData;
        updateStatView(_userHealthData.stepsToday);
        if(gameObject.activeSelf)
        dataContentCircleAnimation();
    }

    /// <summary>
    /// Both fades start at time 0 and run 0.5 s together. Only afterwards does the callback switch
    /// which group is active and restore the saved carousel position.
    /// </summary>
    void dataContentCircleAnimation()
    {
        Sequence mySequence = DOTween.Sequence();

        float duration = 0.5f;
        mySequence.Insert(0, dataContent.DOFade(User.I.SelectedStepTracker != StepTracker.None ? 1 : 0, duration));
        mySequence.Insert(0, emptyDataContent.DOFade(User.I.SelectedStepTracker != StepTracker.None ? 0 : 1, duration));

        mySequence.SetEase(Ease.OutQuint);
        mySequence.AppendCallback(()=>
        {
            dataContent.gameObject.SetActive(User.I.SelectedStepTracker != StepTracker.None);
            emptyDataContent.gameObject.SetActive(User.I.SelectedStepTracker == StepTracker.None);


            if (!oriContentPosition.Equals(Vector2.zero))
            {
                scrollRect.content.anchoredPosition = oriContentPosition;
            }
        });
        mySequence.Play();
    }
    /// <summary>
    /// Enters from one parent width to the right, or from the left when fromPanel sits later in the
    /// manager's chart panel list. For example, coming from index 2 to this panel at index 1 enters
    /// from the left. After the slide it fades the groups and refreshes steps.
    /// </summary>
    public override Sequence showPanel(BaseHomeChartPanelController fromPanel)
    {
        //set position to left side outside the screen

        if (!oriContentPosition.Equals(Vector2.zero))
        {
            scrollRect.content.anchoredPosition = oriContentPosition;
        }
        RectTransform thisRect = GetComponent<RectTransform>();
        Vector2 position = thisRect.anchoredPosition;
        Rect parentRect = transform.parent.GetComponent<RectTransform>().rect;

        position.x = parentRect.width;

        if (fromPanel != null && _manager.chartPanelControllers.IndexOf(fromPanel) > _manager.chartPanelControllers.IndexOf(this))
        {
            position.x = position.x * -1;
        }

        thisRect.anchoredPosition = position;

        Sequence mySequence = DOTween.Sequence();
        mySequence.Insert(0, GetComponent<RectTransform>().DOAnchorPosX(0, changePanelDuration));
        mySequence.SetEase(Ease.OutQuint);
        
        mySequence.OnComplete(() =>
        {
            dataContentCircleAnimation();
            if(_userHealthData != null)
                updateStatView(_userHealthData.stepsToday);
        });

        return mySequence;
    }

    /// <summary>
    /// Saves the carousel position before sliding out: to the right, or to the left when isForward.
    /// </summary>
    public override Sequence leavePanel(BaseHomeChartPanelController toPanel, bool isForward)
    {
        oriContentPosition = scrollRect.content.anchoredPosition;
        Sequence mySequence = DOTween.Sequence();
        RectTransform thisRect = GetComponent<RectTransform>();
        Vector2 position = thisRect.anchoredPosition;

        float width = transform.parent.GetComponent<RectTransform>().rect.width;
        position.x = width;

        if (isForward)
        {
            position.x = position.x * -1;
        }

        mySequence.Insert(0, GetComponent<RectTransform>().DOAnchorPosX(position.x, changePanelDuration));
        mySequence.SetEase(Ease.OutQuint);
        return mySequence;
    }

    /// <summary>
    /// Writes the step text, then has every food page recompute its own figures from the same
    /// count.
    /// </summary>
    public void updateStatView(int stepCnt)
    {
        exerciseStepsCntText.text = stepCnt.ToString();

        if (foodCollection != null)
        {
            foreach (ExerciseFood food in foodCollection)
            {
                food.updateText(stepCnt);
            }
        }
    }

    #region ControlButtonFunction
    public void didClickLeftButton()
    {
        HorizontalScrollSnap snap = scrollRect.GetComponent<HorizontalScrollSnap>();
        if (snap.CurrentPage > 0)
        {
            snap.ChangePage(snap.CurrentPage - 1);
        }
    }

    /// <summary>
    /// The last page index is childCount - 1; with 5 pages that is 4.
    /// </summary>
    public void didClickRightButton()
    {
        HorizontalScrollSnap snap = scrollRect.GetComponent<HorizontalScrollSnap>();
        if (snap.CurrentPage < scrollRect.content.childCount - 1)
        {
            snap.ChangePage(snap.CurrentPage + 1);
        }
    }
    #endregion

    /// <summary>
    /// Outside a scroll, both arrows are first made active. Page 0 then dims the left arrow and the
    /// last page dims the right. With a single page only the left arrow dims, because the checks
    /// are exclusive.
    /// </summary>
    void updateArrowButton()
    {
        HorizontalScrollSnap snap = scrollRect.GetComponent<HorizontalScrollSnap>();
        int page = snap.CurrentPage;

        if (!isScrolling)
        {
            rightBtnArrow.color = leftBtnArrow.color = activeArrowBtnColor;
        }

        if (page == 0)
        {
            leftBtnArrow.color = inactiveArrowBtnColor;
        }
        else if (page == scrollRect.content.childCount - 1)
        {
            rightBtnArrow.color = inactiveArrowBtnColor;
        }
    }

    #region ScrollSnapFunction
    /// <summary>
    /// Both arrows are dimmed for the whole scroll.
    /// </summary>
    public void onSelectionChangeStart()
    {
        isScrolling = true;

        leftBtnArrow.color = rightBtnArrow.color = inactiveArrowBtnColor;
    }

    public void onSelectionChangeEnd()
    {
        isScrolling = false;
        
        updateArrowButton();
    }

    public void onPageChanged()
    {
        showingIndex = scrollRect.GetComponent<HorizontalScrollSnap>().CurrentPage;
        updateArrowButton();        
    }

    /// <summary>
    /// Uses the scrollSnap field's current page to pick the food, and shares the step text exactly
    /// as displayed.
    /// </summary>
    public void OnShareButtonClicked()
    {
        Debug.Log("share clicked");
        Debug.Log("current food: " + foodCollection[scrollSnap.CurrentPage].unitString);
        Singleton<SocialSharingController>.I.SocialShareSteps(foodCollection[scrollSnap.CurrentPage], exerciseStepsCntText.text);
    }
    #endregion
}
