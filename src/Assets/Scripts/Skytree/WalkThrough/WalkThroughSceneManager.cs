/*
 * Runs a walkthrough pager. Awake builds one dot per WalkthroughItem under the scroll snap.
 * onPageChanged highlights the current dot and tweens the background to that page's color.
 * toGoalSettingScene loads SetGoalScene.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine.UI.Extensions;
using AlreDex.Utils;

public class WalkThroughSceneManager : BaseSceneManager {
	public static Color BackgroundColor = new Color (1f, 1f, 1f, 1f);

	public RectTransform dotsContainer;
	public RawImage background;

	List<UICircle> dots;

	WalkthroughItem[] items;
	public HorizontalScrollSnap snap;

	protected override void Awake ()
	{
		base.Awake ();

		dots = new List<UICircle> ();

		items = snap.GetComponentsInChildren<WalkthroughItem> ();

		for (int i = 0; i < items.Length; i++) {
			// Dots are named page0, page1 and so on, and sized 30 by 30, so dot indexes match item
			// indexes.
			GameObject go = new GameObject ("page" + i);
			go.transform.parent = dotsContainer;
			UICircle circle = go.AddComponent<UICircle> ();
			go.transform.localScale = Vector3.one;
			RectTransform goRect = go.GetComponent<RectTransform> ();
			Vector2 sizeDelta = goRect.sizeDelta;
			sizeDelta.x = sizeDelta.y = 30;
			goRect.sizeDelta = sizeDelta;

			dots.Add (circle);
		}

		onPageChanged ();
	}

	public void onPageChanged() {
		// All dots are dimmed to 40% alpha, then the current page's dot is set fully white.
		foreach (UICircle circle in dots) {
			circle.color = new Color (1, 1, 1, 0.4f);
		}

		dots [snap.CurrentPage].color = Color.white;

		// The background fades to the current item's color over 0.5 seconds.
		background.DOColor (items[snap.CurrentPage].backgroundColor,0.5f);

	}

	public void toGoalSettingScene() {
		SceneManager.LoadSceneAsync ("SetGoalScene");
	}
}
