/*
 * Marks the chosen lesson complete and slides in a congratulations page, with input blocked on the
 * canvas group until the slide ends. The lesson ID comes from the PlayerPrefs key the preview card
 * writes before loading the lesson scene. A failed save only shows an alert.
 */
using DG.Tweening;
using AlreDex;
using AlreDex.Utils;
using UnityEngine;
using UnityEngine.UI;

public class Fit16LessonController : MonoBehaviour {
	public CanvasGroup canvasGroup;

	public GameObject CongratsPage1;

	void Start () {
		canvasGroup.interactable = true;
		CongratsPage1.SetActive (false);

	}

	public void OnLessonCompleted () {
		canvasGroup.interactable = false;
		int theLesson = PlayerPrefs.GetInt ("theLessonUserHasChoosenNow", 1);
		Singleton<SavesController>.I.SaveLessonCompleted (theLesson, (bool success, string msg) => {
			if (!success) {
				TaldeDor.NativePlugin.I.showAlertDialog (string.Empty, Singleton<LocalizationManager>.I.getVal ("NO_CONNECTION_LESSON_NOT_SAVED"),
					Singleton<LocalizationManager>.I.getVal ("ok"), null, null);
			}
		});
		// Progress 1 is what the preview card treats as no progress, and the scene manager opens a
		// lesson at its saved page, so the lesson reopens at page 1.
		Singleton<SavesController>.I.SaveLessonProgress (theLesson, 1);
		// Jumps the page 1920 units right at once, so the 0.3-second move to 0 slides it in from
		// the right.
		CongratsPage1.transform.DOLocalMoveX (1920, 0);
		CongratsPage1.SetActive (true);
		CongratsPage1.transform.DOLocalMoveX (0, 0.3f).OnComplete (() => {
			canvasGroup.interactable = true;
		});
	}

	public void OnBackToLessonsClicked () {
		canvasGroup.interactable = false;
		FindObjectOfType<Fit16LessonSceneManager> ().unLoadLessonsScene ();
	}
}
