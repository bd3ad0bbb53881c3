/*
 * Diary chart panel that shows today's health score against the goal. init stores the manager,
 * Start subscribes DisplayDiaryData to its health-data event, and OnDestroy unsubscribes. The
 * panel slides in from the left and slides back out to the left with DOTween.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using AlreDex.Utils;

public class DiaryChartPanelController : BaseHomeChartPanelController 
{
	BaseHomeSceneManager _manager;

	// MARK: - Stat data
	[Header("Stat Panel")]
	public Image diaryProgressOval;

	public Text diaryPointCurrentCntText;
	public Text diaryPointTotalCntText;

	


	// MARK: - History data
	[Space(10)]
	[Header("History Panel")]
	public WMG_Axis_Graph graph;
	private WMG_Series series;

	// MARK: - Init
	public override void init(BaseHomeSceneManager manager)
	{
		base.init (manager);
		_manager = manager;
	}

	// Use this for initialization
	void Start () 
	{
		// _manager is set only in init, so init must run before Start or this line throws.
		_manager.userHealthDataDidLoad += DisplayDiaryData;
	}

	void OnDestroy()
	{
		_manager.userHealthDataDidLoad -= DisplayDiaryData;
	}

	// MARK: - Override
	public override Sequence showPanel(BaseHomeChartPanelController fromPanel)
	{
		RectTransform rt = GetComponent<RectTransform> ();
		Vector2 targetAnchorPos = rt.anchoredPosition;
		// The panel is placed one canvas width to the left, off screen, before tweening to x = 0.
		// With a 1080-wide canvas it starts at x = -1080.
		Vector2 rectSize = GetComponentInParent<Canvas> ().GetComponent<RectTransform> ().sizeDelta;
		targetAnchorPos.x = -rectSize.x;
		rt.anchoredPosition = targetAnchorPos;
		
		Sequence showSeq = DOTween.Sequence ();
		
		showSeq.Append (GetComponent<RectTransform> ().DOAnchorPosX (0f, changePanelDuration));
		showSeq.SetEase (Ease.OutExpo);
		
		return showSeq;
	}
	
	// override this method to get different leave animation
	public override Sequence leavePanel(BaseHomeChartPanelController toPanel, bool isForward)
	{
		Sequence seq = DOTween.Sequence ();
		RectTransform rt = GetComponent<RectTransform> ();
		Vector2 anchorPos = rt.anchoredPosition;
		// The exit offset comes from the parent rect's width, not from the canvas size used in
		// showPanel.
		anchorPos.x = -transform.parent.GetComponent<RectTransform>().rect.width;
		seq.Insert (0, GetComponent<RectTransform> ().DOAnchorPosX (anchorPos.x, changePanelDuration));
		
		seq.SetEase (Ease.OutExpo);
		
		return seq;
	}

	private void DisplayDiaryData(UserHealthData healthData)
	{
		Debug.Log ("DisplayDiaryData");

		diaryPointCurrentCntText.text = healthData.hScoreToday.ToString ();
		// The goal points fill the localized format string.
		diaryPointTotalCntText.text = string.Format(Singleton<LocalizationManager>.I.getVal ("homeDiaryTotalPointFormat"), User.I.goalData.goalHealthPoints);


		// A score of zero or less gives an empty oval. A score of 30 against a goal of 100 gives a
		// fill of 0.3.
		if(healthData.hScoreToday > 0)
		{
			diaryProgressOval.fillAmount = (float)healthData.hScoreToday / (float)User.I.goalData.goalHealthPoints;
		}
		else
		{
			diaryProgressOval.fillAmount = 0;
		}
	}

	public void didClickSeePrizeButton()
	{
		// Opens menu entry 3 and sets the leaderboard's static default selection to index 2.
		MenuPanelController.I.menuButtonDidClick (3);
		LeaderboardSceneManager.defaultSelectedIndex = 2;
	}
}
