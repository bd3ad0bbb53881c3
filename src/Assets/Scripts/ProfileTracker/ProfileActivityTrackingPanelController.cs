/*
 * Drives a settings panel where the user picks a step-count source: either the device's default
 * health source or one of the remote trackers listed by ValidicManager. Showing the panel chains
 * asynchronous calls: fetch the user id (creating a user when none exists), then an access token,
 * then the tracker list. Each call shows the loading overlay and offers a retry dialog on failure.
 * A successful list rebuilds the tracker cells, and synced trackers then have their step data
 * fetched; a non-empty reply makes that tracker the selected source on User.I. Choosing an
 * unsynced tracker opens a web view through the scene manager, and closing it re-reads the tracker
 * list.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using AlreDex.Utils;
using DG.Tweening;
using AlreDex;
using TaldeDor;

public class ProfileActivityTrackingPanelController : BasePanelController {

	/// <summary>
	/// Typed copy of the manager passed to init, used for back navigation, loading the web view and
	/// its close event.
	/// </summary>
	StepsTrackerSceneManager _manager;

	public ScrollRect scrollRect;
	public RectTransform trackerContainer;
	public ProfileTrackerCell defaultCell;
	public GameObject trakerPrefab;
	public GameObject loadingPanel;
	public Text defaultNameText;
	public RawImage defaultGoogleFitImage;
	public RawImage defaultAppleHealthImage;
	public Text connectedToTitle;

	/// <summary>
	/// Set when the web view closes; the next non-empty step-data reply consumes it so the
	/// action-done event fires once.
	/// </summary>
	private bool isShowConnectedTrackerPanel;
	/// <summary>
	/// Cleared before the health-data request and set by its callback, so the 30-second timeOut
	/// check can tell whether a reply arrived.
	/// </summary>
	private bool gotCallback;
	/// <summary>
	/// Cells built from the tracker list; emptied on each rebuild so repeated refreshes don't stack
	/// duplicate cells.
	/// </summary>
	private List<ProfileTrackerCell> validicTrackerCells = new List<ProfileTrackerCell>();

	public override void init(BaseSceneManager manager) {
		base.init(manager);
		_manager = (StepsTrackerSceneManager)manager;

		// Runs whatever the web view contained: hides the overlay, arms the action-done flag and
		// reloads the tracker list to see whether the connection took effect.
		_manager.WebViewDidClose += (isEmptyContent) => {
			showLoadingPanel(false);
			isShowConnectedTrackerPanel = true;
			getUserFitnessTrackers();
		};
	}

	void resetPanel() {
		defaultNameText.text = LocalizationManager.I.getVal("googleFit");
		defaultGoogleFitImage.gameObject.SetActive(true);
		defaultAppleHealthImage.gameObject.SetActive(false);

		// Parks the container one canvas width to the left.
		setObjectX(trackerContainer.gameObject, -canvasWidth);

		// Only cells whose object name contains this text are removed, so defaultCell and other
		// fixed children stay. Detaching first takes them out of the layout at once, since Unity
		// defers Destroy to the end of the frame.
		foreach(ProfileTrackerCell cell in trackerContainer.GetComponentsInChildren<ProfileTrackerCell>()) {
			if (cell.name.ToLower().Contains("settingtrackerprefab")) {
				cell.transform.SetParent(null);
				Destroy(cell.gameObject);
				validicTrackerCells.Remove(cell);
			}
		}
		// Formatting with an empty string leaves the title without a source name until a refresh
		// fills it in.
		connectedToTitle.text = string.Format(LocalizationManager.I.getVal("connectedTo"), string.Empty);
	}

	public override Sequence showPanel(BasePanelController fromPanel) {
		resetObjectToLeft(scrollRect.content.gameObject);
		resetPanel();

		// A missing id or token starts the chain at the id lookup; otherwise only the token is
		// fetched. Both paths end in getUserFitnessTrackers on success.
		if (User.I.ValidicUserId == null || User.I.ValidicUserAccessToken == null) {
			getValidicUserId();
		}
		else {
			getValidicAccessToken();
		}

        float time = 0.5f;

        // Slides the content from its left reset position to x=0 over 0.5 s with OutCirc easing.
        Sequence seq = DOTween.Sequence();
        seq.Insert(0f, scrollRect.content.DOAnchorPosX(0, time ));
        seq.SetEase(Ease.OutCirc);
        return seq;
	}

    public override Sequence leavePanel(BasePanelController toPanel, bool isForward) {
        float time = 0.5f;
        int delay = 0;

		Sequence seq = DOTween.Sequence();
        // Slides the content off to -canvasWidth; the overlay is hidden only after the slide
        // completes.
        seq.Insert(0f, scrollRect.content.DOAnchorPosX(-canvasWidth, time));
		seq.OnComplete(() => {
			showLoadingPanel(false);
		});
        seq.SetEase(Ease.OutCirc);
        return seq;
    }

	void showLoadingPanel(bool isShow) {
		loadingPanel.SetActive(isShow);
	}


	#region 

	/// <summary>
	/// First step of the chain. After success it checks User.I.ValidicUserId: null or empty means
	/// no remote user exists yet, so one is created; otherwise the token is fetched.
	/// </summary>
	void getValidicUserId() {
		showLoadingPanel(true);
		ValidicManager.I.getValidicUserId((success, response) => {
			showLoadingPanel(false);

			if (success == true) {
				if (User.I.ValidicUserId == null || User.I.ValidicUserId.Length == 0) {
					createValidicUser();
					return;
				}

				getValidicAccessToken();
				return;
			}

			NativePlugin.I.showAlertDialog(string.Empty,
								LocalizationManager.I.getVal("failGetValidicId") + response,
								LocalizationManager.I.getVal("retry"),
								LocalizationManager.I.getVal("back"),
				(buttonPressed, dummy) => {

					// The dialog reports the pressed button's label, so it is matched against the
					// same localized strings used to build the dialog.
					if (LocalizationManager.I.getVal("back").Equals(buttonPressed)) {
						_manager.backClicked();
					}
					else if (LocalizationManager.I.getVal("retry").Equals(buttonPressed)) {
						getValidicUserId();
					}
				});
		});
	}

	/// <summary>
	/// After creating a user it goes straight to the tracker list without a token fetch. Its retry
	/// restarts at the id lookup rather than repeating the creation.
	/// </summary>
	void createValidicUser() {
		showLoadingPanel(true);
		ValidicManager.I.createUser((success, response) => {
			showLoadingPanel(false);
			if (success == true) {
				getUserFitnessTrackers();
			}
			else {
				NativePlugin.I.showAlertDialog(string.Empty,
						LocalizationManager.I.getVal("failCreateValidicAccount") + response,
						LocalizationManager.I.getVal("retry"),
						LocalizationManager.I.getVal("back"),
					(buttonPressed, dummy) => {

						if (LocalizationManager.I.getVal("back").Equals(buttonPressed)) {
							_manager.backClicked();
						}
						else if (LocalizationManager.I.getVal("retry").Equals(buttonPressed)) {
							getValidicUserId();
						}
					});
			}
		});
	}

	void getValidicAccessToken() {
		showLoadingPanel(true);
		ValidicManager.I.getValidicAccessToken((success, response) => {
			showLoadingPanel(false);
			if (success == true) {
				getUserFitnessTrackers();
			}
			else {
				NativePlugin.I.showAlertDialog(string.Empty,
								LocalizationManager.I.getVal("failGetValidicToken") + response,
								LocalizationManager.I.getVal("retry"),
								LocalizationManager.I.getVal("back"),
					(buttonPressed, dummy) => {

						if (LocalizationManager.I.getVal("back").Equals(buttonPressed)) {
							_manager.backClicked();
						}
						else if (LocalizationManager.I.getVal("retry").Equals(buttonPressed)) {
							getValidicAccessToken();
						}
					});
			}
		});
	}

	/// <summary>
	/// Last step of the chain; success rebuilds the cells from User.I.ValidicFitnessTrackers. Retry
	/// restarts the whole chain from the id lookup, while cancel only closes the dialog.
	/// </summary>
	void getUserFitnessTrackers() {

		showLoadingPanel(true);

		ValidicManager.I.getTrackerList((success, response) => {
			showLoadingPanel(false);
			if (success == true) {
				refreshUIByValidicData();
			}
			else {

				NativePlugin.I.showAlertDialog(string.Empty,
								LocalizationManager.I.getVal("failGetValidicTracker") + response,
								LocalizationManager.I.getVal("retry"),
								LocalizationManager.I.getVal("cancel"),
					(buttonPressed, dummy) => {

						if (LocalizationManager.I.getVal("cancel").Equals(buttonPressed)) {

						}
						else if (LocalizationManager.I.getVal("retry").Equals(buttonPressed)) {
							getValidicUserId();
						}
					});
			}
		});
	}

	/// <summary>
	/// Resets the title and default cell from the current selection, then builds one cell per
	/// tracker whose kind includes Routine. Each synced tracker starts a step fetch and overwrites
	/// the title. Until the step replies arrive, the title shows the last synced tracker in list
	/// order.
	/// </summary>
	void refreshUIByValidicData() {

		connectedToTitle.text = string.Format(LocalizationManager.I.getVal("connectedTo"), string.Empty);
		defaultCell.updateCell(User.I.SelectedStepTracker.Equals(StepTracker.DefaultHealth), true);

		if (User.I.SelectedStepTracker.Equals(StepTracker.DefaultHealth)) {
			connectedToTitle.text = string.Format(LocalizationManager.I.getVal("connectedTo"), defaultCell.title.text);
		}

		// New cells start at sibling index 2, after the container's first two children: the first
		// tracker goes to 2, the next to 3.
		int childIndex = 2;

		foreach (ProfileTrackerCell cell in validicTrackerCells) {
			Destroy(cell.gameObject);
		}

		validicTrackerCells.Clear();

		foreach (ValidicTracker vt in User.I.ValidicFitnessTrackers) {
			if (vt.kind.Contains(ValidicTrackerKind.Routine)) {
				GameObject tracker = Instantiate(trakerPrefab);
				ProfileTrackerCell cell = tracker.GetComponentInChildren<ProfileTrackerCell>();
				cell.tracker = vt;
				cell.updateCell(true);

				if (vt.is_synced == true) {
					getValidicStepsData(cell);
					connectedToTitle.text = string.Format(LocalizationManager.I.getVal("connectedTo"), cell.title.text);
				}

				CustomButton btn = tracker.GetComponentInChildren<CustomButton>();
				// The lambda captures vt, so each button acts on its own tracker. A synced tracker
				// asks to be disconnected. An unsynced one first disconnects any synced tracker,
				// then opens its sync_url in the web view. The overlay shown here is hidden by
				// whichever callback ends the flow.
				btn.onClick.AddListener(() => {
					showLoadingPanel(true);
					if (vt.is_synced == true) {
						NativePlugin.I.showAlertDialog(string.Empty, string.Format(LocalizationManager.I.getVal("disconnectValidicRequest"), vt.name, vt.name),
							LocalizationManager.I.getVal("confirm"),
							LocalizationManager.I.getVal("cancel"),
						(buttonPressed, dummy) => {
							if (LocalizationManager.I.getVal("confirm").Equals(buttonPressed)) {
								// On success disconnectTracker reloads the list, then this clears
								// the selection on User.I and shows a success notice.
								disconnectTracker(vt, true, () => {
									User.I.SelectedValidicStepTracker = null;
									User.I.SelectedStepTracker = StepTracker.None;

									NativePlugin.I.showAlertDialog(string.Empty, string.Format(LocalizationManager.I.getVal("disconnectValidicSuccess"), vt.name), null,
										LocalizationManager.I.getVal("confirm"),(buttonPresseds, dummys) => {
									});
								});
							}
							else if (LocalizationManager.I.getVal("cancel").Equals(buttonPressed)) {
								showLoadingPanel(false);
							}
						});
					}
					else {

						Debug.Log("tracker name: " + vt.name);

						clearConnectedValidicTracker(() => {

							Debug.Log("loadWebView");

							_manager.loadWebView(vt.sync_url, vt.name, false);

						});
					}
				});
				// Resetting the scale after parenting keeps the cell at unit scale relative to the
				// container.
				tracker.transform.SetParent(trackerContainer);
				tracker.transform.localScale = Vector3.one;
				tracker.transform.SetSiblingIndex(childIndex++);
				validicTrackerCells.Add(cell);
			}
		}

		// Forces the layout now so the new cells are positioned in this frame.
		LayoutRebuilder.ForceRebuildLayoutImmediate(trackerContainer);
	}

	/// <summary>
	/// Calls the tracker's unsync_url. On success it optionally reloads the list, then runs
	/// callBack. On failure the only action is retry, which repeats the call with the same
	/// arguments.
	/// </summary>
	void disconnectTracker(ValidicTracker vt, bool isWillRefresh = true, Action callBack = null) {
		ValidicManager.I.disconnectTracker((success, response) => {
			showLoadingPanel(false);
			if (success == true) {
				if (isWillRefresh) {
					getUserFitnessTrackers();
				}
				if (callBack != null) {
					callBack();
				}
			}
			else {
				NativePlugin.I.showAlertDialog(string.Empty, response, null, LocalizationManager.I.getVal("retry"),
	   				(buttonPressed, dummy) => {
					if (LocalizationManager.I.getVal("retry").Equals(buttonPressed)) {
						disconnectTracker(vt, isWillRefresh, callBack);
					}
				});
			}
		}, vt.unsync_url);
	}

	/// <summary>
	/// Disconnects every cell whose tracker is synced, handing callback to each, so it runs after
	/// each successful disconnect. When none is synced, callback runs at once.
	/// </summary>
	void clearConnectedValidicTracker(Action callback = null) {

		bool isFoundSynced = false;
		foreach (ProfileTrackerCell cell in validicTrackerCells) {
			if (cell.tracker.is_synced == true) {
				isFoundSynced = true;
				disconnectTracker(cell.tracker, true, callback);
			}
		}

		if (isFoundSynced == false) {
			if (callback != null) {
				callback();
			}
		}
	}

	#endregion

	#region HealthKit

	/// <summary>
	/// Toggles the default health source. If it isn't selected, confirming requests health data,
	/// which also asks for permission. If it is selected, confirming only clears the selection and
	/// title and leaves the remote trackers alone.
	/// </summary>
	public void didClickDefaultTracker() {
		string trackerName = string.Empty;

		trackerName = LocalizationManager.I.getVal("googleFit");

	if (User.I.SelectedStepTracker != StepTracker.DefaultHealth) {
		NativePlugin.I.showAlertDialog(string.Empty, string.Format(LocalizationManager.I.getVal("selectSourceRequest"), trackerName),
								LocalizationManager.I.getVal("confirm"),
								LocalizationManager.I.getVal("cancel"),
			(buttonPressed, dummy) => {

				if (LocalizationManager.I.getVal("confirm").Equals(buttonPressed)) {
					getHealthPermission();
				}
			});
	} else {
		NativePlugin.I.showAlertDialog(string.Empty, string.Format(LocalizationManager.I.getVal("deselectSourceRequest"), trackerName),
								LocalizationManager.I.getVal("confirm"),
								LocalizationManager.I.getVal("cancel"),
			(buttonPressed, dummy) => {
				if (LocalizationManager.I.getVal("confirm").Equals(buttonPressed)) {
					User.I.SelectedStepTracker = StepTracker.None;
					defaultCell.updateCell(false, false);
					connectedToTitle.text = string.Format(LocalizationManager.I.getVal("connectedTo"), string.Empty);
				}
			});
	}
	}

	/// <summary>
	/// Requests a day of steps from the native plugin and schedules timeOut for 30 seconds later.
	/// </summary>
	void getHealthPermission() {

		showLoadingPanel(true);
		gotCallback = false;

		NativePlugin.I.getHealthKitStepsDataDay(getHealthKitStepsDataCallback);

		Invoke("timeOut", 30);
	}

	/// <summary>
	/// If no reply has come and the default source isn't selected yet, it feeds a "timeOut" error
	/// into the callback, which shows the timeout dialog. If a reply did come, it cancels pending
	/// Invokes on this component.
	/// </summary>
	void timeOut() {
		if (!gotCallback) {
			if (!User.I.SelectedStepTracker.Equals(StepTracker.DefaultHealth)) {
				getHealthKitStepsDataCallback("timeOut", true);
			} else if (User.I.SelectedStepTracker.Equals(StepTracker.Validic) && User.I.SelectedValidicStepTracker != null) {

			}
		} else {
			CancelInvoke();
		}
	}

	/// <summary>
	/// On error it resets the default cell and picks a dialog by the content string: timeout, not
	/// installed, or any other value treated as missing access. On success it fires action-done,
	/// logs each field, disconnects any synced remote tracker, selects the default source and sends
	/// a tracking event.
	/// </summary>
	void getHealthKitStepsDataCallback(string content, bool isHasError) {
		gotCallback = true;
		showLoadingPanel(false);

		if (isHasError == true) {
			connectedToTitle.text = string.Format(LocalizationManager.I.getVal("connectedTo"), string.Empty);
			defaultCell.updateCell(false, false);

			Debug.Log("getHealthKitStepsDataCallback error: " + content );

			if ("timeOut".Equals(content)) {
				NativePlugin.I.showAlertDialog(string.Empty, LocalizationManager.I.getVal("timeOut"), string.Empty,
						LocalizationManager.I.getVal("confirm"),
						null);
			} else if ("googleFitNotInstalled".Equals(content)) {
				NativePlugin.I.showAlertDialog(string.Empty, LocalizationManager.I.getVal("googleFitNotInstalled"),
								LocalizationManager.I.getVal("goAndDownload"),
								LocalizationManager.I.getVal("cancel"),
					(button, isError) => {
						if (LocalizationManager.I.getVal("goAndDownload").Equals(button)) {
							Application.OpenURL("https://play.google.com/store/apps/details?id=com.google.android.apps.fitness");
						}
					});
			} else {
				NativePlugin.I.showAlertDialog(string.Empty, LocalizationManager.I.getVal("allowAccessAndroid"), string.Empty,
								LocalizationManager.I.getVal("confirm"),
									null);
			}
		}
		else {
			fireOnActionDoneEvent();

			var obj = new JSONObject(content);
			foreach (string key in obj.keys) {
				Debug.Log("key: " + key + ", value: " + obj.GetField(key).i);
			}

			clearConnectedValidicTracker();

			User.I.SelectedValidicStepTracker = null;
			User.I.SelectedStepTracker = StepTracker.DefaultHealth;

			defaultCell.updateCell(true, false);
			connectedToTitle.text = string.Format(LocalizationManager.I.getVal("connectedTo"), defaultCell.title.text);

			JSONObject properties = new JSONObject();
			properties.AddField("tracker_type", "default_health_trackeer");
			properties.AddField("tracker_name", "google_fit");
			NativePlugin.I.track("tracker_connected", properties);
		}
	}

	#endregion

	#region Get Steps Data

	/// <summary>
	/// Asks for steps from 29 days before today to 2 days after, as ISO 8601 round-trip strings.
	/// For a day D, the window runs from midnight of D−29 to midnight of D+2, local time.
	/// </summary>
	void getValidicStepsData(ProfileTrackerCell cell) {

		showLoadingPanel(true);

		string since = null;
		since = DateTime.Today.AddDays(-29).ToString("O");

		string until = null;
		until = DateTime.Today.AddDays(2).ToString("O");

		ValidicManager.I.getValidicStepsBySelectedSource(cell.tracker.subname, since, until, (success, response) => {
 			getValidicStepsDataCallback(success, response, cell);
		});
	}

	/// <summary>
	/// Any failure clears the remote selection and resets the cell. Non-null content that parses to
	/// a JSON object with at least one entry makes this tracker the selected source and deselects
	/// the default cell. An empty object or null content goes back through the failure branch with
	/// a format-error message, which shows the instruction dialog.
	/// </summary>
	void getValidicStepsDataCallback(bool isSuccess, string content, ProfileTrackerCell cell) {
		showLoadingPanel(false);

		if (isSuccess == false) {
			User.I.SelectedValidicStepTracker = null;

			connectedToTitle.text = string.Format(LocalizationManager.I.getVal("connectedTo"), string.Empty);
			cell.updateCell(false);
			if ("timeOut".Equals(content)) {
				NativePlugin.I.showAlertDialog(string.Empty, LocalizationManager.I.getVal("timeOut"), string.Empty,
						LocalizationManager.I.getVal("confirm"),
						null);
			} else {
				NativePlugin.I.showAlertDialog(string.Empty, string.Format(LocalizationManager.I.getVal("failGetValidicStepInstruction"), cell.tracker.name, cell.tracker.name), null,
						LocalizationManager.I.getVal("confirm"),
            				(button, isError) => {
				});
			}
		}
		else if (content != null) {
			var obj = new JSONObject(content);
			Debug.Log("profileActivityTrackingPanelController obj: " + obj);

			if (obj.Count != 0) {

				Debug.Log("getValidicStepsDataCallback SelectedValidicStepTracker: " + User.I.SelectedValidicStepTracker);

				// The flag set when the web view closed makes the first successful reply after a
				// connection fire the action-done event once.
				if (isShowConnectedTrackerPanel) {
					isShowConnectedTrackerPanel = false;
					fireOnActionDoneEvent();
				}

				User.I.SelectedValidicStepTracker = cell.tracker;
				User.I.SelectedStepTracker = StepTracker.Validic;
				cell.updateCell(false);
				defaultCell.updateCell(false, false);
				connectedToTitle.text = string.Format(LocalizationManager.I.getVal("connectedTo"), cell.tracker.name);

				JSONObject properties = new JSONObject();
				properties.AddField("tracker_type", "validic");
				// The event uses the lowercased tracker name with spaces turned into underscores,
				// so "Step Band" becomes "step_band".
				properties.AddField("tracker_name", cell.tracker.name.Replace(" ", "_").ToLower());
				NativePlugin.I.track("tracker_connected", properties);
			}
			else {
				getValidicStepsDataCallback(false, "get data format error", cell);
			}
		}
		else {
			getValidicStepsDataCallback(false, "get data format error", cell);
		}
	}



	#endregion
}
