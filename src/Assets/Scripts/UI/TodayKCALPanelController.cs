/*
 * Runs a calorie summary screen. Start puts its elements into a hidden starting state. showPanel
 * and leavePanel build navbar slide animations and return them without playing them. Tapping the
 * snap button plays the leave slide and opens the camera scene once the slide ends. The navbar's
 * offset of 2000 is shared by Start and leavePanel, and showPanel slides it from there to 0.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using System;
using UnityEngine.SceneManagement;
using System.Collections;
using System.Collections.Generic;


public class TodayKCALPanelController : BasePanelController {

	/// <summary>
	/// Static, so every instance shares it; Start copies it onto the background, so any change must
	/// happen before Start runs.
	/// </summary>
	public static Color BackgroundColor = new Color(1f, 1f, 1f, 1f);

	public RawImage background;

	public RectTransform topNavbar;
	public RectTransform kcalPanel;
	public RectTransform imagesAlbumPanel;
	public Image kcalProgressBar;    
	public Text todayKcalCount;
	public Text consumedKcalCount;
	public LoadingAnimation loadingIndicator;

	public CameraPreviewPanelController cameraPreviewPanelController;

	public List<ImagesAlbumItem> albumItems;

    /// <summary>
    /// The navbar is placed 2000 units up, where leavePanel also sends it, so showPanel can slide
    /// it into view. The panels and loading indicator start inactive.
    /// </summary>
    void Start() {
		// Enable background color
		background.color = BackgroundColor;
		// Set to zero as an initial value
		kcalProgressBar.fillAmount = 0;

		// Alpha 0 hides the consumed count while keeping its green tint for a later change of
		// alpha alone.
		consumedKcalCount.color = new Color(13f / 255f, 205f / 255f, 0f / 255f, 0.0f);

		topNavbar.anchoredPosition = new Vector2(topNavbar.anchoredPosition.x, 2000f);
		kcalPanel.gameObject.SetActive(false);
		imagesAlbumPanel.gameObject.SetActive(false);
		loadingIndicator.gameObject.SetActive(false);
	}

	private IEnumerator numberCountToAnimation(params object[] parms) {

		// parms[0] : (float)duration時間
        float duration = (float)parms[0];
		// parms[1] : (int)target配空空の値
		int target = (int)parms[1];
		// parms[2] : (Text)textLabel変更noテキスト
		Text textLabel = (Text)parms[2];

		int start = 0;
		for (float timer = 0; timer < duration; timer += Time.deltaTime) {
			float progress = timer / duration;
			textLabel.text = Mathf.Lerp((float)start, (float)target, progress).ToString("#,#");
			yield return null;
		}
		textLabel.text = target.ToString("#,0");

		if(textLabel == todayKcalCount){
			consumedKcalCount.color = new Color(13f / 255f, 205f / 255f, 0f / 255f, 0.0f);
			float fadeDuration = 0.5f;
            DG.Tweening.Sequence fadeInSequence = DOTween.Sequence ();
            fadeInSequence.Insert(0f, consumedKcalCount.DOFade (1f, fadeDuration));

            fadeInSequence.Play();
        }
    }

    private void loadFoodLogDetails(){
    }

	private void showImagesAlbumItem(float duration){
		DG.Tweening.Sequence wholeSequence = DOTween.Sequence ();
		foreach (ImagesAlbumItem item in albumItems) {
            Sequence individualSequence = DOTween.Sequence ();
			individualSequence.Insert (0f, item.GetComponent<RectTransform>().DOScale (1f, duration / albumItems.Count));
            wholeSequence.Append (individualSequence);
		}
		wholeSequence.Play ();
	}

	/// <summary>
	/// The navbar moves from its current y to 0 over 0.5 seconds with OutCubic easing. The caller
	/// plays the sequence.
	/// </summary>
	public override Sequence showPanel(BasePanelController fromPanel){
        float duration = 1f;
        Sequence sequence = DOTween.Sequence();
        sequence.Insert (0, topNavbar.DOAnchorPosY (0f, 0.5f));
		sequence.SetEase(Ease.OutCubic);
        return sequence;
    }

    /// <summary>
    /// Mirrors showPanel over 1 second with InCubic easing and returns the navbar to y 2000.
    /// </summary>
    public override Sequence leavePanel(BasePanelController toPanel, bool isForward){
        float duration = 1f;
        Sequence sequence = DOTween.Sequence();
        sequence.Insert(0, topNavbar.DOAnchorPosY(2000f, duration));
		sequence.SetEase(Ease.InCubic);
        return sequence;
    }

    public void didClickSnapButton(){
		Debug.Log ("didClickSnapButton");
		Sequence leaveSequence = leavePanel(null, true);
		// Loading the scene in OnComplete lets the slide-out finish first. Loading at once would
		// cut the animation off.
		leaveSequence.OnComplete (delegate {
			SceneManager.LoadScene("FoodLogCameraScene");
		});
		leaveSequence.Play ();
	}
}
