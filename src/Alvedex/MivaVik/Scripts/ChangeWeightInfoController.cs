/*
 * Fills in the weight-change summary once, in Start, from the user's goal data and the health
 * weight history. It only does this when the goal is to lose weight, otherwise it hides the panel
 * and resets the graph position. It shows three values: the goal weight, the total change from the
 * starting weight to the last history entry, and the change across entries from the past seven
 * days. Each change is shown as an absolute amount, with a triangle rotated to show whether the
 * weight went down or up. Every value is converted to the user's selected unit first.
 */
#pragma warning disable 0618
#pragma warning disable 0649
using System;
using UnityEngine;
using UnityEngine.UI;
using System.Linq;
using AlreDex;
using System.Collections.Generic;
using DG.Tweening;
using SimpleJSON;
using BestHTTP;
using AlreDex.Utils;
using MivaVik;

[System.Serializable]
public class ChangeWeightInfoController : MonoBehaviour {
	public Text weightChangeSoFarText;
	public Text weightChangeWeekText;
	public Text finalGoalText;
	public Transform changeSoFarTriangle;
	public Transform changeWeekTriangle;
	public Transform weightLineGraph;

	public GameObject changeWeightInfo;

	void Start() {

		// The leading space separates the number, which sits inside the size tag, from the unit
		// label.
		string unit = " " + Helper.getSelectedWeightUnitLocalizedText();

		if (User.I.goalData.isLoseWeight) {
			// The graph is shifted up 100 units to make room for the info block; the else branch
			// puts it back at zero.
			weightLineGraph.transform.localPosition = new Vector3(0, 100, 0);
			changeWeightInfo.SetActive(true);

			float goalWeight = Helper.convertToSelectedWeightUnit(User.I.goalData.goalWeight,User.I.goalData.goalWeightUnit);
			// Whole values drop their decimals, so 70 shows as "70" and 70.5 as "70.5".
			finalGoalText.text = "<size=60>" + ((Mathf.Round(goalWeight) != goalWeight) ? goalWeight.ToString("N1") : goalWeight.ToString("N0")) + "</size>" + unit;

			UserHealthData healthData = HealthManager.I.userHealthData;
			// With no history, both change values show "--" and both direction triangles are
			// hidden.
			if (healthData.weightHistoryValues.Length == 0) {

				weightChangeSoFarText.text = "<size=60>--</size>" + unit;
				weightChangeWeekText.text = "<size=60>--</size>" + unit;

				changeSoFarTriangle.gameObject.SetActive(false);
				changeWeekTriangle.gameObject.SetActive(false);
			} else {
				float startWeight = Helper.convertToSelectedWeightUnit(User.I.goalData.weight,User.I.goalData.weightUnit);
				// History values are read as kilograms, and the last array element is taken as the
				// latest weight.
				float latestWeight = Helper.convertToSelectedWeightUnit(healthData.weightHistoryValues[healthData.weightHistoryValues.Length-1],WeightUnitType.kg);

				// Direction comes from the triangle, not the sign: start 80 and latest 78.5 gives
				// "1.5" with an unrotated triangle, a gain rotates it 180 degrees, and equal
				// weights hide it.
				float weightDiff = Mathf.Abs(startWeight - latestWeight);
				weightChangeSoFarText.text = "<size=60>" + weightDiff.ToString("0.#") + "</size>" + unit;
				if (startWeight > latestWeight) {
					changeSoFarTriangle.localRotation = Quaternion.Euler(Vector3.zero);
				} else if (startWeight < latestWeight) {
					changeSoFarTriangle.localRotation = Quaternion.Euler(new Vector3(0, 0, 180));
				} else {
					changeSoFarTriangle.gameObject.SetActive(false);
				}

				DateTime weekAgo = DateTime.Today.Date.AddDays(-7);

				List<float> selectedWeightValues = new List<float>();
				for(int i = 0; i<healthData.weightHistoryValues.Length;i++) {
					// This relies on weightHistoryDates having the same index order as
					// weightHistoryValues; only entries strictly after the cutoff are kept.
					if (UnixTimeStampToDateTime(healthData.weightHistoryDates[i]).CompareTo(weekAgo) > 0) {
						selectedWeightValues.Add(Helper.convertToSelectedWeightUnit(healthData.weightHistoryValues[i],WeightUnitType.kg));
					}
				}

				// A weekly change needs at least two entries inside the window, so one entry or
				// none shows "--".
				if (selectedWeightValues.Count < 2) {
					changeWeekTriangle.gameObject.SetActive(false);
					weightChangeWeekText.text = "<size=60>--</size>" + unit;
				} else {

					// The first and last entries are taken by array position within the window.
					float weekLatestWeight = selectedWeightValues[selectedWeightValues.Count-1];
					float weekFirstWeight = selectedWeightValues[0];
					float weekWeightDiff = Mathf.Abs(weekLatestWeight - weekFirstWeight);
					weightChangeWeekText.text = "<size=60>" + weekWeightDiff.ToString("0.#") + "</size>" + unit;
					if (weekFirstWeight > weekLatestWeight) {
						changeWeekTriangle.localRotation = Quaternion.Euler(Vector3.zero);
					} else if (weekFirstWeight < weekLatestWeight) {
						changeWeekTriangle.localRotation = Quaternion.Euler(new Vector3(0, 0, 180));
					} else {
						changeWeekTriangle.gameObject.SetActive(false);
					}
				}
				
				
			}
		} else {
			weightLineGraph.transform.localPosition = Vector3.zero;
			changeWeightInfo.SetActive(false);
		}
		
		
	}
	
	/// <summary>
	/// Adds the value as seconds to 1970-01-01 UTC and returns the result as a UTC DateTime.
	/// </summary>
	DateTime UnixTimeStampToDateTime( double unixTimeStamp) {
		// Unix timestamp is seconds past epoch
		System.DateTime dtDateTime = new DateTime(1970,1,1,0,0,0,0,System.DateTimeKind.Utc);
		dtDateTime = dtDateTime.AddSeconds(unixTimeStamp).ToUniversalTime();
		return dtDateTime;
	}

}
