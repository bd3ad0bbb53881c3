/*
 * Lists the food logs whose rate equals the scene manager's selectedStarSectionIndex, grouped
 * under date headers. The list starts from FoodLogManager's lastLoadedFoodlog and is replaced
 * whenever the manager raises FoodLogDidLoad. Both that handler and showPanel refilter into
 * showingFoodLogs before updateUI rebuilds the header and row objects.
 */
using UnityEngine;
using System;
using UnityEngine.UI;
using System.Collections.Generic;
using DG.Tweening;
using AlreDex.Utils;

public class ViewInsightsDetailPanelController : BasePanelController {
	ViewInsightsSceneManager _manager;
	public Transform foodLogStatContainer;
	public GameObject titleBarPrefab;
	public GameObject foodLogPrefab;

	public Text emptyContentText;

	/// <summary>
	/// Holds every header and row created by updateUI, so the next rebuild can destroy them.
	/// </summary>
	List<GameObject> createdFoodLogStatGameObject = new List<GameObject>();

	List<FoodLog> showingFoodLogs = new List<FoodLog> ();
	List<FoodLog> foodLogs = new List<FoodLog>();

	public override void init (BaseSceneManager manager)
	{
		base.init (manager);

		// The cast requires a ViewInsightsSceneManager; the subscription made here is removed in
		// OnDestroy.
		_manager = (ViewInsightsSceneManager)manager;
		_manager.FoodLogDidLoad += Manager_FoodLogDidLoad;

		foodLogs = Singleton<FoodLogManager>.I.lastLoadedFoodlog;

		updateUI();
	}

	public override void OnDestroy ()
	{
		base.OnDestroy ();

		_manager.FoodLogDidLoad -= Manager_FoodLogDidLoad;
	}

	void Manager_FoodLogDidLoad (List<FoodLog> obj)
	{
		foodLogs = obj;

		showingFoodLogs.Clear ();
		foreach (FoodLog log in foodLogs) {
			if (log.rate == _manager.selectedStarSectionIndex) {
				showingFoodLogs.Add (log);
			}
		}
		updateUI();
	}

	public override Sequence showPanel (BasePanelController fromPanel)
	{
		// Alpha is set to 0 instantly, so the fade starts from transparent and reaches 1 only when
		// no log matches.
		emptyContentText.DOFade (0f, 0f);

		showingFoodLogs.Clear ();
		foreach (FoodLog log in foodLogs) {
			if (log.rate == _manager.selectedStarSectionIndex) {
				showingFoodLogs.Add (log);
			}
		}

		float duration = 0.3f;

		Sequence seq = DOTween.Sequence ();
		seq.Insert (0, emptyContentText.DOFade (showingFoodLogs.Count > 0 ? 0 : 1, duration));
		// Rows are rebuilt only after the fade completes.
		seq.OnComplete (delegate {
			updateUI();
		});
		return seq;
	}

	public override Sequence leavePanel (BasePanelController toPanel, bool isForward)
	{
		float duration = 0.3f;
		Sequence seq = DOTween.Sequence ();
		seq.Insert (0, emptyContentText.DOFade (0, duration));
		return seq;
	}

	private void updateUI() {
		// The empty-state text updates even when the panel is inactive, but rows are built only
		// while it is active.
		emptyContentText.gameObject.SetActive (showingFoodLogs.Count == 0);
		emptyContentText.DOFade (showingFoodLogs.Count > 0 ? 0 : 1, 0);

		if (!gameObject.activeSelf) {
			return;
		}

		string lastDate = null;

		foreach (GameObject createdObject in createdFoodLogStatGameObject) {
			// DestroyImmediate removes the old rows before the new ones are parented to the same
			// container.
			DestroyImmediate (createdObject);
		}

		createdFoodLogStatGameObject.Clear ();

		if (showingFoodLogs != null) {
			foreach (FoodLog foodlog in showingFoodLogs) {
				DateTime date = foodlog.createDate;
				string dateStr = foodlog.createDate.ToString ("dd-MM");
				// Day and year are compared separately, so on January 1 "yesterday" checks
				// December 31 of the previous year.
				if (date.DayOfYear == DateTime.Today.DayOfYear && date.Year == DateTime.Today.Year) {
					dateStr = Singleton<LocalizationManager>.I.getVal ("today");
				} else if (date.DayOfYear == DateTime.Today.AddDays (-1).DayOfYear && date.Year == DateTime.Today.AddDays (-1).Year) {
					dateStr = Singleton<LocalizationManager>.I.getVal ("yesterday");
				}

				// A header is added only when the label differs from the previous row's label, so
				// logs dated 03-05, 03-05 and 02-05 produce two headers.
				if (!dateStr.Equals(lastDate)) {
					lastDate = dateStr;

					GameObject title = GameObject.Instantiate (titleBarPrefab);
					title.transform.parent = foodLogStatContainer;
					title.transform.localScale = Vector3.one;
					title.GetComponentInChildren<Text> ().text = lastDate;
					createdFoodLogStatGameObject.Add (title);
				}

				//show food log
				GameObject foodLogStat = GameObject.Instantiate (foodLogPrefab);
				foodLogStat.transform.parent = foodLogStatContainer;
				foodLogStat.transform.localScale = Vector3.one;
				foodLogStat.GetComponent<FoodLogHistoryUIController> ().foodLog = foodlog;

				createdFoodLogStatGameObject.Add (foodLogStat);
			}
		}
	}
}
