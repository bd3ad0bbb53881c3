/*
 * Shows a food-log history panel with two parts, a star-rating summary and a list of logs grouped
 * by week, both read from FoodLogManager.I.lastLoadedFoodlog. init places the panel at x = 0 and
 * finds the period selector. It then shows the All-period summary and builds the list, in that
 * order. changeDataPeriod marks the chosen period in the selector and recounts the ratings. The
 * counts update the text fields and animate one bar per star level. createDataListing sorts logs
 * into "this week", "last week" or dated week ranges. It then adds a header per group and one row
 * per distinct day.
 */
#pragma warning disable 0618
#pragma warning disable 0649
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using UnityEngine.EventSystems;
using System.Collections.Generic;
using AlreDex;
using AlreDex.Utils;
using MivaVik;
using System;

public class LogHistoryFoodPanelController : BasePanelController {

	private ChartPeriodSelectController periodController;

	public RectTransform fiveStarProgress;
	public RectTransform fourStarProgress;
	public RectTransform threeStarProgress;
	public RectTransform twoStarProgress;
	public RectTransform oneStarProgress;

	public Text fiveStarCount;
	public Text fourStarCount;
	public Text threeStarCount;
	public Text twoStarCount;
	public Text oneStarCount;

	public Canvas canvas;
	public GameObject groupHeaderPrefab;
	public GameObject groupBodyPrefab;
	public RectTransform dataListingContainer;
	/// <summary>
	/// It is destroyed and cleared at the start of createDataListing.
	/// </summary>
	private List<GameObject> createdDataListingObjects = new List<GameObject>();

	public override void init(BaseSceneManager manager) {
		base.init (manager);

		float xPosition = 0;
		Vector2 xPositionVec = GetComponent<RectTransform>().anchoredPosition;
		xPositionVec.x = xPosition;
		GetComponent<RectTransform>().anchoredPosition = xPositionVec;

		// This must be found before changeDataPeriod runs, because that method calls setSelected
		// on it.
		periodController = this.transform.GetComponentInChildren<ChartPeriodSelectController>();
		changeDataPeriod(DatePeriod.All);

		createDataListing();
	}
	
	public override Sequence showPanel(BasePanelController fromPanel) {
		Sequence resultSequence = DOTween.Sequence();
			
		resultSequence.Insert(0.0f, GetComponent<RectTransform>().DOAnchorPosX(0, 0.5f));
			
		return resultSequence;
	}
	
	public override Sequence leavePanel(BasePanelController toPanel, bool isForward) {
		float targetPosition = 0.0f;

		RectTransform origPanel = GetComponent<RectTransform> ();

		// The panel slides one canvas width to the right when moving to another panel of this
		// type, and to the left otherwise.
		if (toPanel is LogHistoryFoodPanelController) {
			var canvasRect = canvas.GetComponent<RectTransform>().rect;
			targetPosition = canvasRect.width;
		} else {
			targetPosition = -canvas.GetComponent<RectTransform>().rect.width;
		}

		Sequence resultSequence = DOTween.Sequence();
		resultSequence.Insert(0.0f, GetComponent<RectTransform>().DOAnchorPosX(targetPosition, 0.5f));
		return resultSequence;
	}

	#region

	/// <summary>
	/// Maps selector indexes 0 to 3 to All, Month, Week and Day; any other index does nothing.
	/// </summary>
	public void changeDataPeriod(int index) {
		switch(index) {
		case 0:
			changeDataPeriod(DatePeriod.All);
			break;
		case 1:
			changeDataPeriod(DatePeriod.Month);
			break;
		case 2:
			changeDataPeriod(DatePeriod.Week);
			break;
		case 3:
			changeDataPeriod(DatePeriod.Day);
			break;
		}
	}

	#endregion


	#region
	public void changeDataPeriod(DatePeriod period) {
		periodController.setSelected(period);
		updateSummary(period);
	}

	private void updateSummary(DatePeriod period) {
		
		List<FoodLog> foodlog = FoodLogManager.I.lastLoadedFoodlog;
		// A missing log is counted as empty, so every count shows 0 and every bar animates to its
		// minimum width.
		if (foodlog == null) {
			Debug.Log ("Foodlogs is not ready. will not show any data");
			foodlog = new List<FoodLog> ();
		}

		int[] quantity = {0, 0, 0, 0, 0};
		int total = 0;
		
		// MinValue is used for All, so no log is excluded by date.
		DateTime threshold = DateTime.MinValue;
		if (period == DatePeriod.Month) {
			threshold = DateTime.Now.AddMonths(-1);
		} else if (period == DatePeriod.Week) {
			threshold = DateTime.Now.AddDays(-7);
		} else if (period == DatePeriod.Day) {
			threshold = DateTime.Now.AddDays(-1);;
		}
		
		foreach (FoodLog log in foodlog) {
			// Ratings outside 1 to 5 are skipped; a rating of 4 goes into quantity[3].
			if (log.rate > 0 && log.rate <= 5 && log.createDate >= threshold) {
				quantity[(int)log.rate-1]+=1;
				total+=1;
			}
		}

		Sequence sequence = DOTween.Sequence();
		
		fiveStarCount.text = quantity[4].ToString();
		this.fourStarCount.text = quantity[3].ToString();
		threeStarCount.text = quantity[2].ToString();
		twoStarCount.text = quantity[1].ToString();
		oneStarCount.text = quantity[0].ToString();
		
		// All five bars keep the height of the five-star bar and only change width.
		float height = fiveStarProgress.sizeDelta.y;		
		float minWidth = 50;
		
		if (total > 0) {
			// Width is 50 plus that rating's share of 500. For example, 3 of 12 logs gives 50 +
			// 125 = 175, and a rating held by every log reaches 550.
			sequence.Insert(0.0f,fiveStarProgress.DOSizeDelta(new Vector2(minWidth + (float)quantity[4]/total*(500), height), 1));
			sequence.Insert(0.0f,fourStarProgress.DOSizeDelta( new Vector2(minWidth + (float)quantity[3]/total*(500), height), 1));
			sequence.Insert(0.0f,threeStarProgress.DOSizeDelta( new Vector2(minWidth + (float)quantity[2]/total*(500), height), 1));
			sequence.Insert(0.0f,twoStarProgress.DOSizeDelta( new Vector2(minWidth + (float)quantity[1]/total*(500), height), 1));
			sequence.Insert(0.0f,oneStarProgress.DOSizeDelta( new Vector2(minWidth + (float)quantity[0]/total*(500), height), 1));
		} else {

			// With nothing counted, a ratio would divide by zero, so every bar goes to the 50-unit
			// minimum instead.
			sequence.Insert(0.0f, fiveStarProgress.DOSizeDelta(new Vector2(minWidth, height), 1));
			sequence.Insert(0.0f,fourStarProgress.DOSizeDelta( new Vector2(minWidth, height), 1));
			sequence.Insert(0.0f,threeStarProgress.DOSizeDelta( new Vector2(minWidth, height), 1));
			sequence.Insert(0.0f,twoStarProgress.DOSizeDelta( new Vector2(minWidth, height), 1));
			sequence.Insert(0.0f,oneStarProgress.DOSizeDelta( new Vector2(minWidth, height), 1));
			
		}
		
		// All tweens start together at time 0, run for one second, and share this easing.
		sequence.SetEase(Ease.InOutCubic);
		sequence.Play();

	}

	#endregion

	#region

	void createDataListing() {
		
		// Clears any earlier listing before it is rebuilt.
		foreach (GameObject gameObj in createdDataListingObjects) {
			GameObject.DestroyImmediate(gameObj);
		}
		createdDataListingObjects.Clear();

		List<FoodLog> foodlog = FoodLogManager.I.lastLoadedFoodlog;
		
		Dictionary<string, List<FoodLog>> logsByWeek = new Dictionary<string, List<FoodLog>>();
		// The two recent groups are added before the null check, so they get a header with a count
		// of 0 even when they hold no logs.
		logsByWeek.Add("thisWeek", new List<FoodLog>());
		logsByWeek.Add("lastWeek", new List<FoodLog>());
		
		// If the log was never loaded, no headers or rows are created at all.
		if (foodlog == null) {
			return;
		}
		
		foreach(FoodLog log in foodlog) {
			
			string mealDate = string.Empty;
			
			// Days are truncated, so a log 7.9 days old counts as 7 and goes into "thisWeek"; 8 to
			// 14 days go into "lastWeek".
			int day = (int)(DateTime.Now - log.createDate).TotalDays;
			if (day <= 7) {
				mealDate = "thisWeek";
			} else if (day <= 14) {
				mealDate = "lastWeek";
			} else {
				// s moves the log's date to today's weekday within the log's Sunday-based week,
				// and e is six days later. If today is Wednesday and the log is on a Friday, s is
				// the Wednesday two days earlier and e is the following Tuesday.
				DateTime s = log.createDate.AddDays(-(int)log.createDate.DayOfWeek + (int) DateTime.Now.DayOfWeek);
				DateTime e = s.AddDays(6);

				// When s and e share a month, the month is shown only once, and the year only if
				// it is not the current year. A range across months shows both months, and a range
				// across years shows both years.
				if (s.Month == e.Month && s.Year == e.Year) {
					if (s.Year == DateTime.Now.Year) {
						mealDate = string.Format(LocalizationManager.I.currentCulture, "{0:dd} - {1:dd MMM}", s, e);
					} else {
						mealDate = string.Format(LocalizationManager.I.currentCulture, "{0:dd} - {1:dd MMM yyyy}", s, e);
					}
				} else if (s.Year == e.Year) {
					mealDate = string.Format(LocalizationManager.I.currentCulture, "{0:dd MMM} - {1:dd MMM}", s, e);
				} else {
					mealDate = string.Format(LocalizationManager.I.currentCulture, "{0:dd MMM yyyy} - {1:dd MMM yyyy}", s, e);
				}
			}
			
			if (logsByWeek.ContainsKey(mealDate)) {
				
			} else {
				logsByWeek.Add(mealDate, new List<FoodLog>());
			}
			
			logsByWeek[mealDate].Add(log);
		}
		
		System.Globalization.CultureInfo culture = LocalizationManager.I.currentCulture;
		foreach(string day in logsByWeek.Keys) {
			
			var groupGameObj = GameObject.Instantiate(groupHeaderPrefab);
			groupGameObj.transform.SetParent(dataListingContainer, false);
			
			List<FoodLog> foodLogforDay = logsByWeek[day];

			// The group key is passed to getVal both for the two fixed keys and for the formatted
			// week-range strings.
			groupGameObj.transform.Find("description").GetComponent<Text>().text = LocalizationManager.I.getVal(day);
			groupGameObj.transform.Find("value").GetComponent<Text>().text = foodLogforDay.Count.ToString();

			
			// Counts logs per whole number of days ago; the remove-then-add steps simply increase
			// the stored count by one.
			Dictionary<int, int> dateDic = new Dictionary<int, int>();
			
			foreach (FoodLog fl in foodLogforDay) {
				int daysAgo = (int)(DateTime.Now - fl.createDate).TotalDays;
				if(!dateDic.ContainsKey(daysAgo)) {
					dateDic.Add(daysAgo, 0);
				}
				int val = dateDic[daysAgo];
				dateDic.Remove(daysAgo);
				dateDic.Add(daysAgo, val+1);
			}
			

			
			foreach(int key in dateDic.Keys) {
				
				// The row date is rebuilt from the day offset, so it keeps the current time of
				// day.
				DateTime val = DateTime.Now.AddDays(-key);
				
				var gameObj = GameObject.Instantiate(groupBodyPrefab);
				gameObj.transform.SetParent(dataListingContainer, false);
				
				string dateStr = LocalizationManager.I.getVal("today").ToUpper();
				int daysAgo = (int)(DateTime.Now - val).TotalDays;
				// Today gets the "today" label, dates up to 14 days back get the culture's weekday
				// name, and older dates use day/month.
				if (val.DayOfYear == DateTime.Today.DayOfYear && val.Year == DateTime.Today.Year) {
					dateStr = LocalizationManager.I.getVal("today").ToUpper();
				} else {
					if(daysAgo <= 14) {
						dateStr = culture.DateTimeFormat.GetDayName(val.DayOfWeek);
					} else {
						dateStr = val.ToString("d/M");
					}
				}
				
				gameObj.transform.Find("date").GetComponent<Text>().text = dateStr;
				// The count of logs for that day is inserted into the localized "loggedMealFormat"
				// string.
				gameObj.transform.Find("description").GetComponent<Text>().text = string.Format(LocalizationManager.I.getVal("loggedMealFormat"), dateDic[key]);
			}
		}	
	}

	#endregion

}
