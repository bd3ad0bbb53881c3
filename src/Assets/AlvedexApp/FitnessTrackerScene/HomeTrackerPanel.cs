/*
 * Animates the home panel's connect-to-Health box: Start parks it to the right, and showPanel and
 * leavePanel both call panelAnimation to slide it horizontally over 0.2 seconds, to X 0 on show or
 * X 2000 on leave; healthDidConnected switches the box to a connected look.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using AlreDex;
using AlreDex.Utils;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using Random = UnityEngine.Random;

public class HomeTrackerPanel : BasePanelController
{
	public GameObject connectToHealthBox;
	public Text connectToHealthText;
	public Text connectToHealthStatusText;

	public List<TrackActivityDevice> trackActivityDevices;
	public List<TrackWeightScale> trackWeightScales;


	protected override void Start()
	{
		List<GameObject> offXGos = new List<GameObject>();
		offXGos.Add(connectToHealthBox);

		resetObjectsToRight(offXGos);
	}

	public override Sequence showPanel(BasePanelController fromPanel)
	{
		return panelAnimation(0f);
	}

	public override Sequence leavePanel(BasePanelController toPanel, bool isForward)
	{
		return panelAnimation(2000f);
	}

	/// <summary>
	/// positionX is the target anchored X; horizontalOrderedSlidingAnimation starts the slide, and
	/// nothing is inserted into the returned sequence here.
	/// </summary>
	private Sequence panelAnimation(float positionX)
	{
		float dur = 0.2f;
		Sequence seq = DOTween.Sequence();

		List<GameObject> offXGos = new List<GameObject>();
		offXGos.Add(connectToHealthBox);

		horizontalOrderedSlidingAnimation(offXGos, positionX, dur);

		return seq;
	}

	public void didClickHealthButton()
	{
	}

	public void didClickAddDeviceButton()
	{
	}

	private void healthDidConnected()
	{
		// Components 65, 131 and 215 out of 255 give a blue status color.
		connectToHealthStatusText.color = new Color(65f/ 255f, 131f / 255f, 215f / 255f);
		connectToHealthStatusText.text = Singleton<LocalizationManager>.I.getVal("connected");
		connectToHealthBox.GetComponent<Button>().interactable = false;
	}
}
