/*
 * Lets the user pick the source of step counts: either the default health cell or one synced
 * Routine-kind Validic tracker. showPanel starts a chain of ValidicManager calls, each hiding the
 * loading overlay on return and offering retry or back on failure. The chain looks up or creates
 * the user, gets an access token, then fetches the tracker list. Cells are added only once the
 * tracker list arrives. Each choice goes through a confirm dialog and is stored in
 * User.I.SelectedStepTracker and User.I.SelectedValidicStepTracker. A successful selection leaves
 * only the chosen cell ticked.
 */
using UnityEngine;
using UnityEngine.UI;
using AlreDex.Utils;
using TaldeDor;
using DG.Tweening;
using System.Collections.Generic;
using System;

public class SettingFitnessTrackerPanelController : BasePanelController
{
	public SettingTrackerCell defaultCell;
	/// <summary>
	/// Holds the Validic cells that refreshByValidicData creates, so clearValidicTrackerTick can
	/// untick them; resetPanel drops the ones it destroys.
	/// </summary>
	private List<SettingTrackerCell> validicTrackerCells = new List<SettingTrackerCell>();
	private SettingsSceneManager _manager;
	public GameObject loadingPanel;
	public RectTransform trackerContainer;
	public GameObject trakerPrefab;

	public override void init (BaseSceneManager manager)
	{
		base.init (manager);

		_manager = (SettingsSceneManager)manager;
	}

	/// <summary>
	/// Set false when a health-data request starts and true when its callback runs, so timeOut can
	/// tell whether the native call answered within 30 seconds.
	/// </summary>
	private bool gotCallback;

	private void resetPanel ()
	{
		// defaultCell is a fixed part of the scene and is kept; only its title is relocalized each
		// time the panel opens.
		defaultCell.title.text = Singleton<LocalizationManager>.I.getVal ("googleFit");

		setObjectX (trackerContainer.gameObject, -canvasWidth);
		foreach (var item in trackerContainer.GetComponentsInChildren<SettingTrackerCell>(true)) {
			// Only cells whose lower-cased name contains settingtrackerprefab are destroyed, which
			// leaves defaultCell in place. Removing each one from validicTrackerCells keeps that
			// list in step with the container.
			if (item.name.ToLower ().Contains ("settingtrackerprefab")) {
				item.transform.SetParent (null);
				GameObject.Destroy (item.gameObject);
				validicTrackerCells.Remove (item);
			}
		}
	}

	public override Sequence showPanel (BasePanelController fromPanel)
	{
		resetPanel ();

		// If the user id or the access token is missing, the chain starts from the user-id lookup;
		// otherwise it begins at the token refresh. Either way, the cells appear only after later
		// callbacks, while the slide-in below starts at once.
		if (User.I.ValidicUserId == null || User.I.ValidicUserAccessToken == null) {
			getValidicUserId();
		} else {
			// refresh data
			getValidicAccessToken ();
		}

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
			showLoadingPanel (false);
		});
		seq.SetEase (Ease.OutQuint);
		return seq;
	}

	private void getValidicUserId ()
	{
		showLoadingPanel (true);

		ValidicManager.I.getValidicUserId (
			(bool success, string response) => {
				// validic user id of this device
				showLoadingPanel(false);
				if (success) {
					// A successful lookup can still leave ValidicUserId empty, in which case a
					// user is created. createValidicUser's success goes straight to the tracker
					// list without fetching a token.
					if (User.I.ValidicUserId == null || User.I.ValidicUserId.Length == 0) {
						// create
						createValidicUser();
					} else {
						// success, refresh ui
						getValidicAccessToken();
					}
				} else {
					// show retry or go back
					NativePlugin.I.showAlertDialog (string.Empty, Singleton<LocalizationManager>.I.getVal("failGetValidicId") + response, Singleton<LocalizationManager>.I.getVal("retry"), Singleton<LocalizationManager>.I.getVal("back"), 
						(string buttonPressed, bool dummy) => {
							if(Singleton<LocalizationManager>.I.getVal("back").Equals(buttonPressed)) 
							{
								_manager.backClicked();
							}
							else if(Singleton<LocalizationManager>.I.getVal("retry").Equals(buttonPressed))
							{
								getValidicUserId();
							}
					});
				}
		});
	}

	private void createValidicUser ()
	{
		showLoadingPanel (true);
		ValidicManager.I.createUser (
			(bool success, string response) => {
				showLoadingPanel(false);
				if(success)
				{
					// success get user trackers
					getUserFitnessTrackers();
				}
				else {
					// show retry or go back
					NativePlugin.I.showAlertDialog (string.Empty, Singleton<LocalizationManager>.I.getVal("failCreateValidicAccount") + response, Singleton<LocalizationManager>.I.getVal("retry"), Singleton<LocalizationManager>.I.getVal("back"), 
						(string buttonPressed, bool dummy) => {
							if(Singleton<LocalizationManager>.I.getVal("back").Equals(buttonPressed)) 
							{
								_manager.backClicked();
							}
							else if(Singleton<LocalizationManager>.I.getVal("retry").Equals(buttonPressed))
							{
								// Retry restarts from the user-id lookup instead of calling
								// createUser again.
								getValidicUserId();
							}
					});
				}
		});
	}

	private void getValidicAccessToken ()
	{
		showLoadingPanel (true);

		ValidicManager.I.getValidicAccessToken (
			(bool success, string response) => {
				showLoadingPanel(false);

				if(success)
				{
					// success, get fitness trackers now
					getUserFitnessTrackers();
				}
				else {
					// show retry or go back
					NativePlugin.I.showAlertDialog (string.Empty, Singleton<LocalizationManager>.I.getVal("failGetValidicToken") + response, Singleton<LocalizationManager>.I.getVal("retry"), Singleton<LocalizationManager>.I.getVal("back"), 
						(string buttonPressed, bool dummy) => {
							if(Singleton<LocalizationManager>.I.getVal("back").Equals(buttonPressed)) 
							{
								_manager.backClicked();
							}
							else if(Singleton<LocalizationManager>.I.getVal("retry").Equals(buttonPressed))
							{
								// Retry repeats only the token request, because the user id is
								// already known at this point.
								getValidicAccessToken();
							}
					});
				}
		});
	}

	private void getUserFitnessTrackers ()
	{
		showLoadingPanel (true);

		// get tracker lists
		ValidicManager.I.getTrackerList (
			(bool success, string response) => {
				showLoadingPanel(false);
				if(success) {
					refreshByValidicData ();
				}
				else {
					// show retry or go back
					NativePlugin.I.showAlertDialog (string.Empty, Singleton<LocalizationManager>.I.getVal("failGetValidicTracker") + response, Singleton<LocalizationManager>.I.getVal("retry"), Singleton<LocalizationManager>.I.getVal("back"), 
						(string buttonPressed, bool dummy) => {
							if(Singleton<LocalizationManager>.I.getVal("back").Equals(buttonPressed)) 
							{
								_manager.backClicked();
							}
							else if(Singleton<LocalizationManager>.I.getVal("retry").Equals(buttonPressed))
							{
								// Retry restarts the whole chain from the user-id lookup, not just
								// the tracker-list request.
								getValidicUserId();
							}
					});
				}
		});
	}

	private void showLoadingPanel (bool isShow)
	{
		// Does nothing when no loadingPanel is assigned.
		if (loadingPanel != null) {
			loadingPanel.SetActive (isShow);
		}
	}

	private void refreshByValidicData ()
	{
		// update default cell
		StepTracker currentStepTracker = User.I.SelectedStepTracker;
		// The default cell is ticked only when the stored source is DefaultHealth.
		defaultCell.cellDidSelect (currentStepTracker.Equals(StepTracker.DefaultHealth));

		// validic stuf
		int index = 2;
		bool isSelectCell = false;
		foreach (var vt in User.I.ValidicFitnessTrackers) {
			// Only trackers that are both synced and of Routine kind are offered here.
			if (vt.is_synced && vt.kind.Contains (ValidicTrackerKind.Routine)) {
				GameObject instance = GameObject.Instantiate (trakerPrefab);
				SettingTrackerCell cell = instance.GetComponentInChildren<SettingTrackerCell> ();
				cell.tracker = vt;
				cell.updateCell ();

				// A cell is ticked when the stored source is Validic and its subname equals the
				// subname of the stored Validic tracker.
				if (User.I.SelectedStepTracker.Equals (StepTracker.Validic) && User.I.SelectedValidicStepTracker != null && vt.subname.Equals (User.I.SelectedValidicStepTracker.subname)) {
					cell.cellDidSelect(true);
					isSelectCell = true;
				} else {
					cell.cellDidSelect(false);
				}

				CustomButton cb = instance.GetComponentInChildren<CustomButton> ();
				cb.onClick.AddListener (() => { didClickTracker(cell); });

				instance.transform.parent = trackerContainer;
				instance.transform.localScale = Vector3.one;
			
				instance.transform.SetSiblingIndex (index++);

				validicTrackerCells.Add (cell);
			}
		}

		// If no listed tracker matched, the stored Validic tracker is cleared, but
		// SelectedStepTracker itself is left as it was.
		if (!isSelectCell) {
			User.I.SelectedValidicStepTracker = null;
		}
		LayoutRebuilder.ForceRebuildLayoutImmediate (trackerContainer);
	}

	public void didClickManageDevice ()
	{
		// Does nothing until the tracker list and an access token exist; the showPanel chain
		// provides both.
		if (User.I.ValidicFitnessTrackers == null || User.I.ValidicUserAccessToken == null) {
			return;
		}
	
		fireOnActionDoneEvent ();
	}

	private void clearValidicTrackerTick() 
	{
		foreach (SettingTrackerCell item in validicTrackerCells) {
			item.cellDidSelect(false);
		}
	}

	/// <summary>
	/// A ticked cell gets a deselect prompt that clears both stored selections. An unticked cell
	/// gets a select prompt that leads to getValidicStepsData. Cancel on either prompt changes
	/// nothing.
	/// </summary>
	public void didClickTracker (SettingTrackerCell cell)
	{
		if (cell != null) {
			if (!cell.isCellSelected()) {
				// select
				NativePlugin.I.showAlertDialog (string.Empty, string.Format(Singleton<LocalizationManager>.I.getVal ("selectSourceRequest"), cell.tracker.name), 
					Singleton<LocalizationManager>.I.getVal ("confirm"), 
					Singleton<LocalizationManager>.I.getVal ("cancel"), 
					(string buttonPressed, bool dummy) => {
						if(Singleton<LocalizationManager>.I.getVal ("confirm").Equals(buttonPressed)) 
						{
							// click yes, get data now
							getValidicStepsData(cell);
						}
				});	
			} else {
				// deselect
				NativePlugin.I.showAlertDialog (string.Empty, string.Format(Singleton<LocalizationManager>.I.getVal("deselectSourceRequest"), cell.tracker.name), 
					Singleton<LocalizationManager>.I.getVal ("confirm"), 
					Singleton<LocalizationManager>.I.getVal ("cancel"), 
					(string buttonPressed, bool dummy) => {
						if(Singleton<LocalizationManager>.I.getVal ("confirm").Equals(buttonPressed)) 
						{
							User.I.SelectedValidicStepTracker = null;
							User.I.SelectedStepTracker = StepTracker.None;
							cell.cellDidSelect(false);
						}
				});	
			}
		}
	}

	/// <summary>
	/// Same prompt pattern as didClickTracker, but for the default cell. Confirming a select asks
	/// the native plugin for health permission, and confirming a deselect sets the source to None.
	/// </summary>
	public void didClickDefaultTracker ()
	{
		string content = string.Empty;

		content = Singleton<LocalizationManager>.I.getVal ("googleFit");
		if (!defaultCell.isCellSelected()) {
			// show confirm message
			NativePlugin.I.showAlertDialog (string.Empty, string.Format(Singleton<LocalizationManager>.I.getVal ("selectSourceRequest"), content), 
				Singleton<LocalizationManager>.I.getVal ("confirm"), 
				Singleton<LocalizationManager>.I.getVal ("cancel"), 
				(string buttonPressed, bool dummy) => {
					if(Singleton<LocalizationManager>.I.getVal ("confirm").Equals(buttonPressed)) 
					{
						getHealthPermission();
					}
			});	
		} else {
			// show confirm message
			NativePlugin.I.showAlertDialog (string.Empty, string.Format(Singleton<LocalizationManager>.I.getVal("deselectSourceRequest"), content), 
				Singleton<LocalizationManager>.I.getVal ("confirm"), 
				Singleton<LocalizationManager>.I.getVal ("cancel"), 
				(string buttonPressed, bool dummy) => {
					if(Singleton<LocalizationManager>.I.getVal ("confirm").Equals(buttonPressed)) 
					{
						User.I.SelectedStepTracker = StepTracker.None;
						defaultCell.cellDidSelect(false);
					}
			});
		}
	}

	private void getHealthPermission ()
	{
		showLoadingPanel (true);
		// Cleared before the request so that timeOut, run by name through Invoke after 30 seconds,
		// sees whether this request's callback has arrived.
		gotCallback = false;
		NativePlugin.I.getHealthKitStepsDataDay (getHealthKitStepsDataCallback);
		Invoke ("timeOut", 30.0f);

	}

	private void timeOut ()
	{
		// Suppose no callback has arrived and DefaultHealth is not already the source. Then the
		// callback is fed a "timeOut" error, so the overlay closes and the timeout alert shows. If
		// the callback did arrive, CancelInvoke drops every pending invoke on this component.
		if (!gotCallback) {
			if (!User.I.SelectedStepTracker.Equals (StepTracker.DefaultHealth)) {
				getHealthKitStepsDataCallback ("timeOut", true);
			} else if (User.I.SelectedStepTracker.Equals (StepTracker.Validic) && User.I.SelectedValidicStepTracker != null) {

			}
		} else {
			CancelInvoke();
		}
	}

	/// <summary>
	/// When isHasError is true, content holds an error code. The codes timeOut and
	/// googleFitNotInstalled each get their own alert, and any other code gets the allow-access
	/// alert. On success the step data is not read: the default source is selected and every
	/// Validic tick is cleared.
	/// </summary>
	void getHealthKitStepsDataCallback(string content, bool isHasError) {
		gotCallback = true;
		showLoadingPanel (false);

		if (isHasError) {
			Debug.Log ("getHealthKitStepsDataCallback error: " + content);
			if (content.Equals ("timeOut")) {
				NativePlugin.I.showAlertDialog (string.Empty, Singleton<LocalizationManager>.I.getVal ("timeOut"), 
					string.Empty, 
					Singleton<LocalizationManager>.I.getVal ("confirm"), null);
			} else if (content.Equals ("googleFitNotInstalled")) {
				NativePlugin.I.showAlertDialog (string.Empty, Singleton<LocalizationManager>.I.getVal ("googleFitNotInstalled"), 
					Singleton<LocalizationManager>.I.getVal ("goAndDownload"), 
					Singleton<LocalizationManager>.I.getVal ("cancel"), 
					(string button, bool isError) => {
						if(Singleton<LocalizationManager>.I.getVal ("goAndDownload").Equals(button)) 
						{
							// Offers the download page in the device's handler for the URL only
							// when the download button was pressed.
							Application.OpenURL ("https://play.google.com/store/apps/details?id=com.google.android.apps.fitness");
						}
				});
			} else {
				NativePlugin.I.showAlertDialog (string.Empty, Singleton<LocalizationManager>.I.getVal ("allowAccessAndroid"), 
					string.Empty, 
					Singleton<LocalizationManager>.I.getVal ("confirm"), null);
			}
		} else {
			clearValidicTrackerTick();
			User.I.SelectedValidicStepTracker = null;
			User.I.SelectedStepTracker = StepTracker.DefaultHealth;
			defaultCell.cellDidSelect(true);
		}
	}

	/// <summary>
	/// Shows the overlay and records the tracker as selected right away; SelectedStepTracker
	/// becomes Validic only in getValidicStepsDataCallback.
	/// </summary>
	private void getValidicStepsData (SettingTrackerCell cell)
	{
		showLoadingPanel (true);

		User.I.SelectedValidicStepTracker = cell.tracker;
	}

	/// <summary>
	/// A failure clears the stored Validic tracker and shows an alert: the timeout alert for
	/// "timeOut", otherwise an instruction naming the tracker. A success needs content to parse as
	/// an integer step count. For example, "1234" selects the cell's tracker and unticks the
	/// default cell, while "12ab" comes back into this method as a failure carrying a format-error
	/// message.
	/// </summary>
	void getValidicStepsDataCallback (bool isSuccess, string content, SettingTrackerCell cell)
	{
		showLoadingPanel (false);
		if (!isSuccess) {
			// failed
			User.I.SelectedValidicStepTracker = null;
			if (content.Equals ("timeOut")) {
				NativePlugin.I.showAlertDialog (string.Empty, Singleton<LocalizationManager>.I.getVal ("timeOut"), 
					string.Empty, 
					Singleton<LocalizationManager>.I.getVal ("confirm"), null);
			} else {
				NativePlugin.I.showAlertDialog (string.Empty, string.Format(Singleton<LocalizationManager>.I.getVal ("failGetValidicStepInstruction"), cell.tracker.name, cell.tracker.name), 
					null,
					Singleton<LocalizationManager>.I.getVal ("confirm"), 
					(string button, bool isError) => {
						return;
				});
			}
			Debug.Log ("getValidicStepsDataCallback success: " + content);
		} else {
			// get number
			int steps = 0;
			if (int.TryParse (content, out steps)) {
				clearValidicTrackerTick();
				// success
				User.I.SelectedValidicStepTracker = cell.tracker;
				User.I.SelectedStepTracker = StepTracker.Validic;
				cell.cellDidSelect (true);
				defaultCell.cellDidSelect (false);
			} else {
				getValidicStepsDataCallback (false, "get data format error", cell);
			}
		}
	}
}
