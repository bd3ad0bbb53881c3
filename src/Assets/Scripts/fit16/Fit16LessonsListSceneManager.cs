/*
 * Runs the lesson list screen. On Start it either downloads the lesson asset bundle behind a
 * loading page or, if the bundle is already there, hides that page, and then gathers the preview
 * cards under the scroll view. The one-time intro page is considered only once assets are ready.
 * If the download fails, an alert appears, and dismissing it unloads the scene.
 */
using System.Collections.Generic;
using DG.Tweening;
using AlreDex;
using AlreDex.Utils;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using AlreDex.Unity;
using BestHTTP;
using AlreDex;

public class Fit16LessonsListSceneManager : MonoBehaviour {
	public string enLink;
	public string tcLink;
	public string scLink;

	public GameObject startingPage;
	public GameObject loadingPage;
	public Text loadingText;
	
	private ScrollRect scrollRect;
	private List<Fit16LessonPreviewCard> allCards;

	void Start () {
		var lessonBundle = Singleton<AssetBundleManager>.I.getAssetBundle (AssetType.lessonAssets);
		if (lessonBundle == null) {
			Singleton<AssetBundleManager>.I.downloadAsset (AssetType.lessonAssets, new APICallback (downloadAssetCallback), downloadAssetProgressUpdated);
			loadingPage.SetActive (true);
		} else {
			loadingPage.SetActive (false);
			tryShowFirstTimePage ();
		}

		scrollRect = GetComponent<ScrollRect> ();
		allCards = new List<Fit16LessonPreviewCard> ();

		var cardsContainer = scrollRect.content.gameObject.transform;
		// Cards are stored in the scroll content's child order. That order is the one refreshCard
		// relies on.
		for (var i = 0; i < cardsContainer.childCount; i++) {
			allCards.Add (cardsContainer.GetChild (i).GetComponent<Fit16LessonPreviewCard> ());
		}
	}

	void tryShowFirstTimePage () {
		// A missing key defaults to 1 and counts as a first visit. The flag is cleared before the
		// page is shown, so the intro appears only once.
		if (PlayerPrefs.GetInt ("isFirstTimePressingLessonsTab", 1) == 1) {
			PlayerPrefs.SetInt ("isFirstTimePressingLessonsTab", 0);
			startingPage.SetActive (true);
		} else {
			startingPage.SetActive (false);
		}
	}

	public void refreshCard (int lessonID) {
		// Lesson IDs start at 1, so lesson 1 maps to the first child card at index 0.
		allCards [lessonID - 1].refreshCard ();
	}

	public void OnStartingPageButtonClicked () {
		// Input is disabled first so taps cannot land during the slide. The page is then moved
		// 10000 units up over 0.3 seconds instead of being deactivated.
		startingPage.GetComponent<CanvasGroup> ().interactable = false;
		startingPage.transform.DOLocalMoveY (1000 * 10, 0.3f);
	}

	public void OnBackButtonClicked () {
		SceneManager.UnloadSceneAsync ("fit16ChooseLessonScene");
	}

	void downloadAssetCallback (bool success, string response) {
		AlreDex.Logger.Log ("lessonsListScene downloadlessonAssetCallback success: " + success + " response: " + response, LogLevel.Info);
		if (success) {
			tryShowFirstTimePage ();
			loadingPage.SetActive (false);
		} else {
			TaldeDor.NativePlugin.I.showAlertDialog (string.Empty, Singleton<LocalizationManager>.I.getVal ("NETWORK_ERROR"), null, Singleton<LocalizationManager>.I.getVal ("OK"),
				(string buttonPressed, bool isError) => {
					// Any reply, including an error, leaves the screen by unloading this scene.
					OnBackButtonClicked ();
				});
		}
	}

	void downloadAssetProgressUpdated (float progress) {
		Debug.Log ("progress: " + Singleton<LocalizationManager>.I.getVal ("updatingAsset") + " " + (progress * 100).ToString ("F0") + "%");
		// Progress runs from 0 to 1 and is scaled to a percent, and "F0" rounds it, so 0.456 shows
		// as "46%".
		loadingText.text = Singleton<LocalizationManager>.I.getVal ("updatingAsset") + " " + (progress * 100).ToString ("F0") + "%";
	}

	public void playVideo () {
		// Maps each app language to its configured video link for the player.
		var langData = new Dictionary<AppLanguage, string> ();
		langData.Add (AppLanguage.TraditionalChinese, tcLink);
		langData.Add (AppLanguage.SimplifiedChinese, scLink);
		langData.Add (AppLanguage.English, enLink);

		Singleton<VideoView>.I.playVideo (langData, null, AppLanguage.English);
	}
}
