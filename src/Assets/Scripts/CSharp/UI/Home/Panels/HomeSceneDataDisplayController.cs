/*
 * Loads the user's health data and then the food log, and totals the calories logged today into
 * the health data. Start subscribes to both managers' load events and asks for health data, and a
 * successful health callback stores the data and only then requests the food log. The food
 * callback sums calories from today's entries into the stored health data when it exists. On
 * failure either callback shows a localized alert. OnDestroy detaches both handlers.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using TaldeDor;
using DG.Tweening;
using AlreDex;
using AlreDex.Utils;

public class HomeSceneDataDisplayController : MonoBehaviour {
	private UserHealthData _homeSceneData;
	private List<FoodLog> _listFoodLog = new List<FoodLog> ();
	private List<GameObject> createdFoodLogGameObject = new List<GameObject> ();


	// Use this for initialization
	void Start () {
		// Handlers are attached before the request so that a result raised during the call is
		// still received.
		HealthManager.I.userHealthDataDidLoaded += userHealthDataCallback;
		Singleton<FoodLogManager>.I.FoodLogDidLoaded += foodDataCallback;
		HealthManager.I.GetUserHealthData ();
	}
	void OnDestroy () {
		HealthManager.I.userHealthDataDidLoaded -= userHealthDataCallback;
		Singleton<FoodLogManager>.I.FoodLogDidLoaded -= foodDataCallback;
	}
	void userHealthDataCallback (bool success, string msg, UserHealthData homeSceneData) {
		if (success) {
			_homeSceneData = homeSceneData;
			displayHomeSceneData (_homeSceneData);
			// The food log is requested only after the health data is stored, so the food callback
			// normally finds it set.
			Singleton<FoodLogManager>.I.GetFoodLog ();
		} else {
			Debug.Log ("userHealthDataCallback fail: " + msg);
			// The failure message is used as a localization key, not shown as-is.
			NativePlugin.I.showAlertDialog (string.Empty, Singleton<LocalizationManager>.I.getVal (msg), null, Singleton<LocalizationManager>.I.getVal ("confirm"), null);
		}
	}

	void foodDataCallback (bool success, string msg, List<FoodLog> listFoodLog) {
		if (success) {
			int _caloriesConsumedToday = 0;
			_listFoodLog = listFoodLog;
			foreach (FoodLog fl in listFoodLog) {
				// An entry counts only if its day, year and month all match today's date. For
				// example, an entry on the same day of last month fails the month check. Entries
				// without calories are skipped.
				if (fl.createDate.Day == DateTime.Today.Day) {
					if (fl.createDate.Year == DateTime.Today.Year && fl.createDate.Month == DateTime.Today.Month) {
						if (fl.hasCalories) {
							_caloriesConsumedToday += fl.calories;
						}
					}
				}
			}
			// This guard covers food data arriving when no health data was stored.
			if (_homeSceneData != null)
				_homeSceneData.caloriesConsumedToday = _caloriesConsumedToday;
			DisplayFoodData ();
		} else {
			Debug.Log ("foodDataCallback fail: foodDataCallback");
			NativePlugin.I.showAlertDialog (string.Empty, Singleton<LocalizationManager>.I.getVal (msg), null, Singleton<LocalizationManager>.I.getVal ("confirm"), null);
		}
	}

	void displayHomeSceneData (UserHealthData hsd) {
	}
	void DisplayFoodData () {
		
	}
	public void changeHScoreOval (bool isHPoints) {
	}
}
