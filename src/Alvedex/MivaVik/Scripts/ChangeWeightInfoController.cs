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

		string unit = " " + Helper.getSelectedWeightUnitLocalizedText();

		if (User.I.goalData.isLoseWeight) {
			weightLineGraph.transform.localPosition = new Vector3(0, 100, 0);
			changeWeightInfo.SetActive(true);

			float weight1 = Helper.convertToSelectedWeightUnit(User.I.goalData.goalWeight,User.I.goalData.goalWeightUnit);
			finalGoalText.text = "<size=60>" + ((Mathf.Round(weight1) != weight1) ? weight1.ToString("N1") : weight1.ToString("N0")) + "</size>" + unit;

			UserHealthData healthData = HealthManager.I.userHealthData;
			if (healthData.weightHistoryValues.Length == 0) {

				weightChangeSoFarText.text = "<size=60>--</size>" + unit;
				weightChangeWeekText.text = "<size=60>--</size>" + unit;

				changeSoFarTriangle.gameObject.SetActive(false);
				changeWeekTriangle.gameObject.SetActive(false);
			} else {
				float weight2 = Helper.convertToSelectedWeightUnit(User.I.goalData.weight,User.I.goalData.weightUnit);
				float weight3 = Helper.convertToSelectedWeightUnit(healthData.weightHistoryValues[healthData.weightHistoryValues.Length-1],WeightUnitType.kg);

				float weightDiff = Mathf.Abs(weight2 - weight3);
				weightChangeSoFarText.text = "<size=60>" + weightDiff.ToString("0.#") + "</size>" + unit;
				if (weight2 > weight3) {
					changeSoFarTriangle.localRotation = Quaternion.Euler(Vector3.zero);
				} else if (weight2 < weight3) {
					changeSoFarTriangle.localRotation = Quaternion.Euler(new Vector3(0, 0, 180));
				} else {
					changeSoFarTriangle.gameObject.SetActive(false);
				}

				DateTime now = DateTime.Today.Date.AddDays(-7);

				List<float> selectedWeightValues = new List<float>();
				for(int i = 0; i<healthData.weightHistoryValues.Length;i++) {
					if (UnixTimeStampToDateTime(healthData.weightHistoryDates[i]).CompareTo(now) > 0) {
						selectedWeightValues.Add(Helper.convertToSelectedWeightUnit(healthData.weightHistoryValues[i],WeightUnitType.kg));
					}
				}

				if (selectedWeightValues.Count < 2) {
					changeWeekTriangle.gameObject.SetActive(false);
					weightChangeWeekText.text = "<size=60>--</size>" + unit;
				} else {

					float weight4 = selectedWeightValues[selectedWeightValues.Count-1];
					float weight5 = selectedWeightValues[0];
					float weightDiff2 = Mathf.Abs(weight4 - weight5);
					weightChangeWeekText.text = "<size=60>" + weightDiff2.ToString("0.#") + "</size>" + unit;
					if (weight5 > weight4) {
						changeWeekTriangle.localRotation = Quaternion.Euler(Vector3.zero);
					} else if (weight5 < weight4) {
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
	
	DateTime UnixTimeStampToDateTime( double unixTimeStamp) {
		// Unix timestamp is seconds past epoch
		System.DateTime dtDateTime = new DateTime(1970,1,1,0,0,0,0,System.DateTimeKind.Utc);
		dtDateTime = dtDateTime.AddSeconds(unixTimeStamp).ToUniversalTime();
		return dtDateTime;
	}

}
