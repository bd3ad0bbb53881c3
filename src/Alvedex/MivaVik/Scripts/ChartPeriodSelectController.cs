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
public class ChartPeriodSelectController : MonoBehaviour {

	public Color color;
	public List<GameObject> buttons;

	/// <summary>
	/// The selector starts with All highlighted.
	/// </summary>
	void Awake() {
		setSelected(DatePeriod.All);
	}

	/// <summary>
	/// Button order is All=0, Month=1, Week=2, Day=3. The selected button gets the colour fill with
	/// white text, and the others get the reverse. Each button needs an Image and a child named
	/// "Text".
	/// </summary>
	public void setSelected(DatePeriod period) {

		int index = 0;
		switch(period) {
		case DatePeriod.All:
			index = 0;
			break;
		case DatePeriod.Month:
			index = 1;
			break;
		case DatePeriod.Week:
			index = 2;
			break;
		case DatePeriod.Day:
			index = 3;
			break;
		}
		
		for (int i=0; i<buttons.Count; i++) {
			
			Transform t = buttons[i].transform.Find("Text");
			t.GetComponent<Text>().color = (index == i) ? Color.white : color;
			buttons[i].GetComponent<Image>().color = (index != i) ? Color.white : color;
		}
	}

}
