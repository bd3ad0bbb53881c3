/*
 * Lists the user's Routine-kind Validic trackers as buttons that connect or disconnect each one,
 * with the loading overlay covering each pending step. showPanel rebuilds the list from
 * User.I.ValidicFitnessTrackers and slides the container in from the left. Tapping an unsynced
 * tracker opens its sync_url in the manager's web view. Tapping a synced one asks for confirmation
 * before its unsync_url goes to ValidicManager.
 */
using UnityEngine;
using UnityEngine.UI;
using AlreDex.Utils;
using TaldeDor;
using DG.Tweening;
using System;

public class SettingFitnessManageTrackerPanel : BasePanelController
{
	private SettingsSceneManager _manager;
	public RectTransform trackerContainer;
	public GameObject trakerPrefab;
	public GameObject loadingPanel;

	public override void init (BaseSceneManager manager)
	{
		base.init (manager);

		_manager = (SettingsSceneManager)manager;

		// callback
		_manager.WebViewDidClose += (bool isEmptyContent) => {
			showLoadingPanel(false);
			if (isEmptyContent) {
				// reload
				_manager.backClicked();
			}
		};
	}

	private void resetPanel ()
	{
		showLoadingPanel (false);

		// Parks the container one canvas width to the left, so showPanel's tween slides it from
		// -canvasWidth to 0.
		setObjectX (trackerContainer.gameObject, -canvasWidth);
		// Passing true also finds cells on inactive objects. Each cell is detached before Destroy
		// so it leaves the container at once, because Unity defers Destroy to the end of the
		// frame.
		foreach (var item in trackerContainer.GetComponentsInChildren<SettingTrackerCell>(true)) {
			item.transform.SetParent (null);
			GameObject.Destroy (item.gameObject);
		}
	}

	public override Sequence showPanel (BasePanelController fromPanel)
	{
		resetPanel ();

		refreshUIByValidicData ();

		float duration = 0.5f;
		Sequence seq = DOTween.Sequence ();
		seq.Insert (0.0f, trackerContainer.DOAnchorPosX (0.0f, duration));
		seq.SetEase (Ease.OutQuint);
		return seq;
	}

	public override Sequence leavePanel (BasePanelController toPanel, bool isForward)
	{
		float duration = 0.5f;
		int seqCount = 0;
		Sequence seq = DOTween.Sequence ();

		seq.Insert (0.0f, trackerContainer.DOAnchorPosX (-canvasWidth, duration));

		seq.OnComplete (() => {
		});
		seq.SetEase (Ease.OutQuint);
		return seq;
	}

	private void showLoadingPanel(bool isShow)
	{
		loadingPanel.SetActive (isShow);
	}


	private void refreshUIByValidicData ()
	{
		// setting validic trackers
		foreach (var vt in User.I.ValidicFitnessTrackers) {
			// Any Routine-kind tracker gets a cell, whether synced or not; the selection panel
			// lists only synced ones.
			if (vt.kind.Contains (ValidicTrackerKind.Routine)) {
				GameObject instance = GameObject.Instantiate (trakerPrefab);
				SettingTrackerCell cell = instance.GetComponentInChildren<SettingTrackerCell> ();
				cell.tracker = vt;
				cell.updateCell (true);

				CustomButton cb = instance.GetComponentInChildren<CustomButton> ();
				cb.onClick.AddListener (() => { 
					// The overlay stays up until the disconnect returns, cancel is pressed, or the
					// web view closes.
					showLoadingPanel(true);
					if (vt.is_synced) {
						// dissconnect tracker
						NativePlugin.I.showAlertDialog (string.Empty, 
							string.Format(Singleton<LocalizationManager>.I.getVal ("disconnectValidicRequest"), vt.name, vt.name), 
							Singleton<LocalizationManager>.I.getVal ("confirm"), 
							Singleton<LocalizationManager>.I.getVal ("cancel"), 
							(string buttonPressed, bool dummy) => {
								if(Singleton<LocalizationManager>.I.getVal ("confirm").Equals(buttonPressed))
								{
									disconnectTracker(vt);
								}
								else if(Singleton<LocalizationManager>.I.getVal ("cancel").Equals(buttonPressed))
								{
									showLoadingPanel(false);
								}
						});
					}
					else {
						Debug.Log("tracker name: " + vt.name);
						// connect
						_manager.loadWebView(vt.sync_url, vt.name, false);
					}
				});

				// localScale is reset after parenting so that the parent's scale does not change
				// the cell's size.
				instance.transform.SetParent (trackerContainer);
				instance.transform.localScale = Vector3.one; 
			}
		}

		// Rebuilds the layout now, so the new cells are positioned before the slide-in tween
		// starts.
		LayoutRebuilder.ForceRebuildLayoutImmediate (trackerContainer);
	}

	private void disconnectTracker (ValidicTracker vt)
	{
		// The callback comes first and vt.unsync_url second. The overlay is hidden before either
		// dialog shows. A failure shows the response text as the message, and a success returns to
		// the previous panel once confirm is pressed.
		ValidicManager.I.disconnectTracker (
			(bool success, string response) => {
				showLoadingPanel(false);
				if (success) {
					// show success
					NativePlugin.I.showAlertDialog (string.Empty, 
						string.Format(Singleton<LocalizationManager>.I.getVal (
							"disconnectValidicSuccess"), vt.name), 
						null,
						Singleton<LocalizationManager>.I.getVal ("confirm"), 
						(string buttonPressed, bool dummy) => {
							if(Singleton<LocalizationManager>.I.getVal ("confirm").Equals(buttonPressed))
							{
								_manager.backClicked();
							}
					});
				} else {
					// show fail
					NativePlugin.I.showAlertDialog (string.Empty, 
						response, 
						null,
						Singleton<LocalizationManager>.I.getVal ("back"), 
						(string buttonPressed, bool dummy) => {
							if(Singleton<LocalizationManager>.I.getVal ("confirm").Equals(buttonPressed)) 
							{
							}
					});
				}

		}, vt.unsync_url);
	}
}
