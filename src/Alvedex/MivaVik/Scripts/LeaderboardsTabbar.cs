/*
 * Runs a tab bar. A click on a tab, or a call to didSelectIndex from code, starts the same
 * coroutine: it turns that tab's label white and dims the others, moves the selection indicator
 * under the tab, stores the index and raises onUserSelectedLeaderboardsTab.
 */
#pragma warning disable 0618
#pragma warning disable 0649
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using System;

public class LeaderboardsTabbar : MonoBehaviour {

	[HideInInspector]
	public int selectedIndex = 0;
	public RectTransform selectionIndicator;
	public List<Button> buttons;
	public List<RectTransform> tabsContainer;

	Color inactiveTextColor = new Color(0.14901961f, 0.08627451f, 0.08627451f, 1.0f);

	public event Action<LeaderboardsTabbar> onUserSelectedLeaderboardsTab;

	void Start() {
		int count = 0;
		foreach (Button button in buttons) {
			// The button's name holds its list position, and the click handler parses it back, so
			// renaming a button at runtime breaks that lookup.
			button.name = count.ToString();
			button.onClick.AddListener(delegate { 
				this.StartCoroutine(setSelectedIndex(int.Parse(button.name), true)); 
			});
			count++;
		}
	}

	public void didSelectIndex(int index, bool animated) {
		this.StartCoroutine(setSelectedIndex(index, animated));
	}

	IEnumerator setSelectedIndex(int index, bool animated) {
		// The selection takes effect only at the end of the current frame, so selectedIndex does
		// not change at the moment of the call.
		yield return new WaitForEndOfFrame();

		int itemIndex = 0;
		foreach (Button button in buttons) {
			if (itemIndex == index) {
				buttons[itemIndex].GetComponentInChildren<Text>().color = Color.white;
			} else {
				buttons[itemIndex].GetComponentInChildren<Text>().color = inactiveTextColor;
			}
			itemIndex++;
		}

		if (animated) {
			// index must lie within buttons or this lookup throws; only the x coordinate follows
			// the button.
			selectionIndicator.DOLocalMoveX(buttons[index].GetComponent<Transform>().localPosition.x, 0.3f);
		} else {
			Vector3 pos = selectionIndicator.localPosition;
			pos.x = buttons[index].GetComponent<Transform>().localPosition.x;
			selectionIndicator.localPosition = pos;
		}

		selectedIndex = index;

		if (onUserSelectedLeaderboardsTab != null) {
			onUserSelectedLeaderboardsTab(this);
		}
	}

}
