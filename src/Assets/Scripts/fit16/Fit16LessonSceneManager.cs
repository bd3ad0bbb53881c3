/*
 * Runs the additively loaded lesson scene. On enable it reads the chosen lesson and page count
 * from PlayerPrefs and instantiates the lesson prefab from an asset bundle. It collects the
 * blocking interactions' page numbers into a sorted list of pages that cannot be passed until
 * cleared. Each ScrollSnap page change is either accepted and sent to the top bar or pushed back
 * one page. Setup waits a few frames before jumping to the saved page. Unloading refreshes this
 * lesson's list card and the next one.
 */
using System.Collections.Generic;
using AlreDex.Utils;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;
using System.Collections;

public class Fit16LessonSceneManager : MonoBehaviour {
	public Transform wholePage;
	public Fit16LessonTopBarController f16ltb;
	public GameObject tutorial;

	[HideInInspector]
	public GameObject createdLessonGameObject;
	[HideInInspector]
	public ScrollSnap pagesContainer;
	[HideInInspector]
	public List<int> blockPages;

	private int currentLesson = 1;
	private int currentPage = 1;
	[HideInInspector]
	public int totalPage = 2;

	float scrollRectInitPosX;

	[Space (20)]
	[Tooltip("if unity editor")]
	[HideInInspector]
	public string lessonPrefabName;

	[HideInInspector]
	private string lessonAssetBundleKey = "lessonassets";

	[HideInInspector]
	BaseInteraction[] allInteractions;

	bool isInitializating = true;
	public CanvasScaler canvasScaler;

	void OnInteractionCompleted (int pageID) {
		// Takes the completed page off the blocking list; if the page appears twice, only the last
		// match is removed.
		int index = -1;
		for (int i = 0; i < blockPages.Count; i++) {
			if (blockPages [i] == pageID) {
				index = i;
			}
		}
		if (index != -1) {
			// Can go to next page
			blockPages.RemoveAt (index);
		}
	}

	void OnEnable () {
		Debug.Log ("Screen.width: " + Screen.width + " Screen.height: " + Screen.height);
		// Screens narrower than 0.55 width to height (e.g. 1080x2340, about 0.46) shift scaling
		// slightly from height toward width.
		if (Screen.width / (float) Screen.height < 0.55f) {
			canvasScaler.matchWidthOrHeight = 0.9f;
		} else {
			canvasScaler.matchWidthOrHeight = 1f;
		}

		currentLesson = PlayerPrefs.GetInt ("theLessonUserHasChoosenNow", 1);
		totalPage = PlayerPrefs.GetInt ("theLessonUserHasChoosenNowPages", 28);
		currentPage = Singleton<SavesController>.I.LoadLessonProgress (currentLesson);
		Debug.Log ("Fit16LessonSceneManager currentPage:" + currentPage);

		lessonPrefabName = "Lesson" + currentLesson;
		loadLessonContent ();
		pagesContainer = createdLessonGameObject.GetComponentInChildren<ScrollSnap> ();

		allInteractions = FindObjectsOfType<BaseInteraction> ();
		blockPages = new List<int> ();

		foreach (var interaction in allInteractions) {
			if (interaction.shouldBlock) {
				blockPages.Add (interaction.currentPageNumber);
				interaction.onInteractionPassed += OnInteractionCompleted;
			}
		}
		// Sort from small to big
		if (blockPages.Count > 0) {
			blockPages.Sort ();
			// Drops blocking pages before the saved page, so a resumed lesson is not held at pages
			// already passed; e.g. blocks [3, 7, 12] at page 8 become [12].
			while (blockPages.Count > 0 && blockPages [0] < currentPage) {
				blockPages.RemoveAt (0);
			}
		}

		pagesContainer.onPageChange += OnPageChanged;

		StartCoroutine (init ());
	}

	void OnDisable () {
		foreach (var interaction in allInteractions) {
			if (interaction.shouldBlock) {
				interaction.onInteractionPassed -= OnInteractionCompleted;
			}
		}
		pagesContainer.onPageChange -= OnPageChanged;
	}

	/// <summary>
	/// Waits four frame ends before setting up the top bar; until isInitializating clears, page
	/// changes only run the tutorial check.
	/// </summary>
	IEnumerator init () {
		yield return new WaitForEndOfFrame ();
		yield return new WaitForEndOfFrame ();
		yield return new WaitForEndOfFrame ();
		yield return new WaitForEndOfFrame ();
		f16ltb.init (totalPage, currentPage);
		// ScrollSnap pages start at 0, while saved pages start at 1.
		pagesContainer.ChangePage (currentPage - 1);
		isInitializating = false;
	}

	public void OnPageChanged (int pageIndex) {
		// if not in initializing process
		if (!isInitializating) {
			// A forward move is refused once the current page reaches the first blocking page;
			// e.g. with blocks [5] at page 5, a swipe to index 5 is sent back to index 4.
			if (blockPages.Count > 0 && pageIndex + 1 > currentPage && currentPage >= blockPages [0]) {
				pagesContainer.ChangePage (pageIndex - 1);
			} else {
				currentPage = pageIndex + 1;
				f16ltb.goToPage (pageIndex + 1);

			}
		} else {
			showTutorialPageIfNeeded ();
		}
	}

	void loadLessonContent () {
		Debug.Log ("loadLessonContent");
		var lessonBundle = Singleton<AssetBundleManager>.I.getAssetBundle (lessonAssetBundleKey);

		if (lessonBundle != null) {
			var lessonPrefab = lessonBundle.LoadAsset<GameObject> (lessonPrefabName);
			createdLessonGameObject = Instantiate (lessonPrefab);
		}

		createdLessonGameObject.transform.SetParent (wholePage, false);
	}

	public void unLoadLessonsScene () {
		FindObjectOfType<Fit16LessonsListSceneManager> ().refreshCard (currentLesson);
		// The next lesson's card is refreshed only when the saved lessons array has more entries
		// than the current lesson ID.
		if (Singleton<SavesController>.I.lessonsData.lessons.Length > currentLesson) {
			FindObjectOfType<Fit16LessonsListSceneManager> ().refreshCard (currentLesson + 1);
		}

		SceneManager.UnloadSceneAsync ("fit16LessonsScene");
	}

	private void showTutorialPageIfNeeded () {
		Debug.Log ("showTutorialPageIfNeeded");
		// The tutorial shows only while the flag is 0; setting it to 1 hides it in later lessons.
		if (PlayerPrefs.GetInt ("shouldShowLesonsTutorial", 0) == 0) {
			tutorial.SetActive (true);
			tutorial.transform.SetAsLastSibling ();
			PlayerPrefs.SetInt ("shouldShowLesonsTutorial", 1);
		} else {
			tutorial.SetActive (false);
		}
	}
}
