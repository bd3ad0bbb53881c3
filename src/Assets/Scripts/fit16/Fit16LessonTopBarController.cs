/*
 * Drives a lesson's top bar: a slider and two labels show the current page out of the total, and
 * an end circle turns to the complete colour on the last page. init must run before goToPage,
 * because goToPage compares each page against the stored total.
 */
using DG.Tweening;
using AlreDex.Utils;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;

public class Fit16LessonTopBarController : MonoBehaviour {
	public Slider progressBar;
	public Button closeButton;
	public Text totalPageDisplay;
	public Text currentPageDisplay;
	public UICircle endCircle;
	public Color endCircleInitialColor;
	public Color endCircleCompleteColor;

	int totalPage;
	private int currentPage = 1;

	/// <summary>
	/// The slider range is 1 to totalPage, so page numbers map straight onto slider values. The
	/// value is set at once here, and goToPage then tweens to the same page, so nothing visibly
	/// moves on open.
	/// </summary>
	public void init (int totalPage, int pageNumber = 1) {
		this.totalPage = totalPage;
		currentPage = pageNumber;
		progressBar.minValue = 1;
		progressBar.maxValue = totalPage;
		progressBar.value = currentPage;
		totalPageDisplay.text = totalPage.ToString ();
		currentPageDisplay.text = currentPage.ToString ();

		setEndCircle (currentPage);

		goToPage (pageNumber);
	}

	public void goToPage (int pageNumber) {
		currentPage = pageNumber;
		// Animates the slider to the new page over 0.3 seconds, while the label changes at once.
		progressBar.DOValue (pageNumber, 0.3f);
		currentPageDisplay.text = pageNumber.ToString ();
		if (pageNumber == totalPage) {
			endCircle.color = endCircleCompleteColor;
		}
		// Sets the final circle colour: complete only when the page equals the total, and initial
		// otherwise.
		setEndCircle (pageNumber);
	}

	private void setEndCircle (int currentPage) {
		if (currentPage != totalPage) {
			endCircle.color = endCircleInitialColor;
		} else {
			endCircle.color = endCircleCompleteColor;
		}
	}

	public void onCloseButtonClicked () {
		TaldeDor.NativePlugin.I.showAlertDialog (
			Singleton<LocalizationManager>.I.getVal ("FIT16_SURE_EXIT_TITLE"),
			Singleton<LocalizationManager>.I.getVal ("FIT16_SURE_EXIT_CONTENT"),
			Singleton<LocalizationManager>.I.getVal ("CANCEL"),
			Singleton<LocalizationManager>.I.getVal ("EXIT"),
			(string buttonPressed, bool isError) => {
				// The reply is matched against the localized "EXIT" text, so any other button or
				// an error dismisses without leaving. On exit, the current page is saved under the
				// lesson ID stored in PlayerPrefs, which defaults to 1, before the lesson scene
				// unloads.
				if (Singleton<LocalizationManager>.I.getVal ("EXIT").Equals (buttonPressed)) {
					Singleton<SavesController>.I.SaveLessonProgress (PlayerPrefs.GetInt ("theLessonUserHasChoosenNow", 1), currentPage);
					FindObjectOfType<Fit16LessonSceneManager> ().unLoadLessonsScene ();
				}
			});
	}
}
