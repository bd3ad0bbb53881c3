/*
 * Sets a chart group's title and value label by inserting the value into a localized unit template
 * found by key. It also formats the seven-day date range that ends on a given day.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using TaldeDor;
using DG.Tweening;
using AlreDex.Utils;

[RequireComponent(typeof(RectTransform))]
public class LogChartGroupTitleController : MonoBehaviour {

	public Text titleText;
	public Text valueText;

	// Use this for initialization
	void Start () {
	}

	// Update is called once per frame
	void Update () {

	}

	public void updateText (string titleStr, string val, string unitStr) {
		titleText.text = titleStr;
		// unitStr is a localization key whose text acts as a format string with {0} standing for
		// the value.
		valueText.text = string.Format (Singleton<LocalizationManager>.I.getVal (unitStr), val);
	}
	public void updateText (string titleStr, float val, string unitStr) {
		titleText.text = titleStr;
		// The float is formatted first with "#,##0.#", as in the body rows.
		valueText.text = string.Format (Singleton<LocalizationManager>.I.getVal (unitStr), val.ToString ("#,##0.#"));
	}


	/// <summary>
	/// The range covers seven days inclusive, for example end 10 March gives start 4 March and "04
	/// - 10 Mar" when it falls in the current year.
	/// </summary>
	public string getFormattedDateString (DateTime d) {
		var start = d.AddDays (-6);
		var end = d;

		var culture = Singleton<LocalizationManager>.I.currentCulture;
		if (start.Month == end.Month && start.Year == end.Year) {
			if (start.Year == DateTime.Now.Year) {
				return string.Format (culture, "{0:dd} - {1:dd MMM}", start, end);
			} else {
				return string.Format (culture, "{0:dd} - {1:dd MMM yyyy}", start, end);
			}
		} else {
			// Ranges crossing a month within one year never show the year, even for a past year;
			// ranges crossing years show both years.
			if (start.Year == end.Year) {
				return string.Format (culture, "{0:dd MMM} - {1:dd MMM}", start, end);

			}
			else {
				return string.Format (culture, "{0:dd MMM yyyy} - {1:dd MMM yyyy}", start, end);
			}
		}
	}
}
