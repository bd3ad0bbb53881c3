/*
 * Fills one chart row's date and value labels. Today and yesterday become localized words. Other
 * dates are formatted in the localization manager's culture, and the value gets thousands grouping
 * with at most one decimal.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using TaldeDor;
using DG.Tweening;
using AlreDex;
using AlreDex.Utils;

[RequireComponent(typeof(RectTransform))]
public class LogChartGroupBodyController : MonoBehaviour {
	public Text dateText;
	public Text valueText;
	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
	}

	public void updateText (DateTime date, float val) {
		if (Helper.isToday (date)) {
			dateText.text = Singleton<LocalizationManager>.I.getVal ("todayFirstCap");
		} else if (Helper.isYesterday (date)) {
			dateText.text = Singleton<LocalizationManager>.I.getVal ("yesterday");
		} else {
			var lMan = Singleton<LocalizationManager>.I;
			var culture = lMan.currentCulture;
			// English shows the abbreviated weekday; other languages show the full weekday name.
			var format = lMan.currentLanguage.Equals (AppLanguage.English) ? "ddd, dd MMM" : "dddd, dd MMM";

			dateText.text = date.ToString (format, culture);
		}
		// Uses the thread's current culture; for example 1234.56 gives "1,234.6" and 0.04 gives
		// "0".
		valueText.text = val.ToString ("#,##0.#");
	}
}
