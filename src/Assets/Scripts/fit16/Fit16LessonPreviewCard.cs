/*
 * Drives one card in the lesson list: it fills localized text, then shows a locked, in-progress or
 * completed state from the saved unlock time, progress and completion flag. Clicking an unlocked
 * card posts a userStartLesson request. On success, the lesson ID and page count go into
 * PlayerPrefs and the lesson scene loads additively, where the scene manager reads them.
 * refreshCard is called again from the lesson scene when it closes, to redraw the card.
 */
using System;
using BestHTTP;
using BestHTTP.Forms;
using AlreDex;
using AlreDex.Utils;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class Fit16LessonPreviewCard : MonoBehaviour {
	public int lessonID = 1;
	public int totalLessonPages = 2;
	public int lessonsUnlockByWeek = 8;
	public Sprite lessonIconImg;
	public Text lessonX;
	public Text lessonTitle;
	public Text lessonContent;
	public Text lessonStatus;
	public GameObject progressBar;
	public RectTransform lessonProgress;
	public GameObject readyIcon;
	public GameObject badge;
	public GameObject lessonIcon;
	public Image cardBg;
	public Image badgeIcon;
	public Image greyIcon;

	void Start () {
		badgeIcon.sprite = lessonIconImg;
		greyIcon.sprite = lessonIconImg;
		readyIcon.SetActive (false);
		badge.SetActive (false);
		lessonIcon.SetActive (false);
		lessonX.text = string.Format (Singleton<LocalizationManager>.I.getVal ("LESSON_X"), lessonID);
		lessonTitle.text = Singleton<LocalizationManager>.I.getVal ("LESSON" + lessonID + "_PREVIEW_TITLE");
		lessonContent.text = Singleton<LocalizationManager>.I.getVal ("LESSON" + lessonID + "_PREVIEW_CONTENT");
		refreshCard ();
	}

	public void OnButtonClicked () {
		var theUnlockTime = Singleton<SavesController>.I.LoadLessonUnlockTime (lessonID);
		// Acts only when the unlock time is already past; a locked card ignores the click.
		if (theUnlockTime.CompareTo (DateTime.Now) < 0) {
			var callback = new APICallback (userStartLessonSuccessCallback);
			var param = new SubmitLessonDataParam ();
			param.lessonId = lessonID;
			Singleton<API>.I.postRequest (callback, "userStartLesson", param, APIHost.Renvivel, null, HTTPFormUsage.UrlEncoded);
		}
	}

	public void refreshCard () {
		var lessonData = Singleton<SavesController>.I.LoadLessonProgress (lessonID);
		updateStatusText ();
		var theUnlockTime = Singleton<SavesController>.I.LoadLessonUnlockTime (lessonID);
		// A future unlock time means locked: only the grey lesson icon shows, and the progress bar
		// and background are hidden.
		if (theUnlockTime.CompareTo (DateTime.Now) > 0) {
			readyIcon.SetActive (false);
			badge.SetActive (false);
			progressBar.SetActive (false);
			cardBg.enabled = false;
			lessonIcon.SetActive (true);
		} else {
			progressBar.SetActive (true);
			cardBg.enabled = true;
			if (Singleton<SavesController>.I.LoadLessonCompleted (lessonID)) {
				badge.SetActive (true);
				readyIcon.SetActive (false);
				lessonProgress.anchorMax = new Vector2 (1, 1);
			} else {
				readyIcon.SetActive (true);
				// Saved progress is the current page and 1 means the first page, so it is drawn as
				// empty; e.g. page 3 of 8 sets anchorMax x to 0.375.
				var progress = lessonData != 1 ? lessonData : 0;
				lessonProgress.anchorMax = new Vector2 ((float) progress / (float) totalLessonPages, 1);
			}
		}
	}

	void updateStatusText () {
		lessonStatus.gameObject.SetActive (true);
		var theUnlockTime = Singleton<SavesController>.I.LoadLessonUnlockTime (lessonID);
		if (theUnlockTime.CompareTo (DateTime.Now) > 0) {
			// Lessons with IDs up to lessonsUnlockByWeek always show their unlock date; later ones
			// show it only when every earlier lesson is completed.
			if (lessonID <= lessonsUnlockByWeek) {
				var unlockDate = Singleton<SavesController>.I.LoadLessonUnlockTime (lessonID);
				// Five M's format the full month name in the current culture.
				lessonStatus.text = string.Format (Singleton<LocalizationManager>.I.getVal ("DATE_AVAILABLE"), unlockDate.ToString ("MMMMM d yyyy", Singleton<LocalizationManager>.I.currentCulture));
			} else {
				bool sequenceOk = true;
				// Checks every lesson from lessonID-1 down to 1; a single incomplete one hides the
				// status text.
				for (int i = lessonID - 1; i > 0; i--) {
					sequenceOk = sequenceOk && Singleton<SavesController>.I.LoadLessonCompleted (i);
				}
				if (sequenceOk) {
					var unlockDate = Singleton<SavesController>.I.LoadLessonUnlockTime (lessonID);
					lessonStatus.text = string.Format (Singleton<LocalizationManager>.I.getVal ("DATE_AVAILABLE"), unlockDate.ToString ("MMMMM d yyyy", Singleton<LocalizationManager>.I.currentCulture));
				} else {
					lessonStatus.gameObject.SetActive (false);
				}

			}

		} else {
			var theStartTime = Singleton<SavesController>.I.LoadLessonStartTime (lessonID);
			// A start time before this date counts as never started, so the lesson is labeled new.
			var defaultTime = new DateTime (2017, 1, 1);
			if (Singleton<SavesController>.I.LoadLessonCompleted (lessonID)) {
				lessonStatus.text = Singleton<LocalizationManager>.I.getVal ("COMPLETED");
				lessonStatus.color = new Color (0f, 0.80784315f, 0.654902f);
			} else if (theStartTime.CompareTo (defaultTime) < 0) {
				lessonStatus.text = Singleton<LocalizationManager>.I.getVal ("NEW_LESSON");
				lessonStatus.color = new Color (1f, 0.5764706f, 0f);

			} else {
				lessonStatus.text = Singleton<LocalizationManager>.I.getVal ("IN_PROGRESS");
				lessonStatus.color = new Color (1f, 0.5764706f, 0f);
			}
		}
	}

	public void onLessonCompleted () {
		readyIcon.SetActive (false);
		badge.SetActive (true);
		lessonIcon.SetActive (false);
	}

	/// <summary>
	/// The message is logged whether or not the request succeeded; only success stores the
	/// selection and opens the lesson scene.
	/// </summary>
	void userStartLessonSuccessCallback (bool success, string msg) {
		AlreDex.Logger.Log (msg, AlreDex.LogLevel.Info);
		if (success) {
			PlayerPrefs.SetInt ("theLessonUserHasChoosenNow", lessonID);
			PlayerPrefs.SetInt ("theLessonUserHasChoosenNowPages", totalLessonPages);

			// The additive load keeps the list scene loaded, so the lesson scene's manager can
			// find the list manager when it unloads.
			SceneManager.LoadSceneAsync ("fit16LessonsScene", LoadSceneMode.Additive);
		}

	}
}
