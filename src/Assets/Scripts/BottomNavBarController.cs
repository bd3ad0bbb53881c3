/*
 * Runs the home screen's bottom navigation bar. A button click, leaving the food-log camera scene
 * or a finished H-score retake sets selectedState; updateUIBySelected then recolors each button,
 * and toSelectedPage shows the matching page, scene or messenger. Two PlayerPrefs integers drive
 * the H-score dot. While the "waiting" key is 1, enabling the bar or receiving a push notification
 * fetches the report, and the dot key is set or cleared depending on whether that report is empty.
 * Scene, native-plugin and retake events are subscribed in Start and removed in OnDestroy, while
 * the Intercom event follows OnEnable and OnDisable.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using TaldeDor;
using AlreDex;
using AlreDex.Utils;
using BestHTTP.Authentication;

public class BottomNavBarController : MonoBehaviour 
{

	/// <summary>
	/// PlayerPrefs key; a stored value of 1 makes Start show the H-score dot.
	/// </summary>
	private static string hScoreNotificationKey = "ishScoreNotificationOn";

	public GameObject diaryPanel;
	public HomePanelController homePanelController;
	public ReportLoader reportLoader;
	public BaseHomeSceneManager manager;

	public Color activeBtnColor = new Color (35 / 255F, 174 / 255F, 159 / 255F);
	public Color inactiveBtnColor = new Color (178 / 255F, 178 / 255F, 178 / 255F);


	/// <summary>
	/// Read once in Start and then reset to Diary, so another scene can choose the first page for
	/// one load only.
	/// </summary>
	public static BottomNavBarState defaultPageToShow = BottomNavBarState.Diary;
	/// <summary>
	/// Tab handed to the home panel the next time Diary is shown; reset to 0 right after that use.
	/// </summary>
	public static int defaultTab = 0;
	

	private BottomNavBarState selectedState;

	public List<BottomNavBarButton> btnList;

	public Toast toast;

	public Graphic coachNotificationDot;
	public Graphic hScoreNotificationDot;

	/// <summary>
	/// Set when a retake finishes so that the unload of the retake scene skips reloading the
	/// report; cleared on that unload.
	/// </summary>
	private bool hScoreDidRetake = false;

	// Use this for initialization
	void Start () 
	{
		SceneManager.sceneLoaded += SceneManager_sceneLoaded;
		SceneManager.sceneUnloaded += new UnityEngine.Events.UnityAction<Scene>(SceneManager_sceneUnloaded);

		NativePlugin.onEventFired += TaldeDor_NativePlugin_onEventFired;

		RetakeHScoreSceneManager.hScoreDidRetake += RetakeHScoreSceneManager_hScoreDidRetake;

		toast.gameObject.SetActive (false);
		int dotOn = PlayerPrefs.GetInt (hScoreNotificationKey, 0);
		hScoreNotificationDot.gameObject.SetActive (dotOn == 1);

		selectedState = defaultPageToShow;

		updateUIBySelected ();
		toSelectedPage ();
		defaultPageToShow = BottomNavBarState.Diary;

	}

	/// <summary>
	/// Clears the saved dot, returns to Diary and shows a localized toast; the flag set here
	/// changes what the next unload of the retake scene does.
	/// </summary>
	private void RetakeHScoreSceneManager_hScoreDidRetake()
	{
		PlayerPrefs.DeleteKey (hScoreNotificationKey);
		hScoreNotificationDot.gameObject.SetActive (false);

		hScoreDidRetake = true;
		selectedState = BottomNavBarState.Diary;
		toSelectedPage ();
		updateUIBySelected ();

		toast.showText (Singleton<LocalizationManager>.I.getVal("hScoreDidRetakeToastMsg"));
	}

	private void TaldeDor_NativePlugin_onEventFired (string eventName, JSONObject parameter)
	{
		int waiting = PlayerPrefs.GetInt ("waitingForHScoreReady",0);
		Debug.Log ("nativePlugin fired event: " + eventName 
			+ " with parameter: " + parameter
			+ ", waiting for hscore ready: " + waiting);
		// Only a push notification arriving while the waiting flag is 1 triggers a fetch; every
		// other event is just logged.
		if ("pushNotificationReceived".Equals (eventName) && waiting == 1) 
		{
			tryGetHScoreReport ();
		}
	}

	private void SceneManager_sceneLoaded (Scene arg0, LoadSceneMode arg1)
	{
	}

	// MARK: - notification

	private void tryGetHScoreReport()
	{
		Debug.Log ("tryGetHScoreReport");
		// If the JWT or the request fails, nothing changes, so the waiting flag stays set and a
		// later enable or push notification tries again.
		UserManager.I.getJWT((success, jwt) => {
			if(success)
			{
				// The indices are not in order: {3} fills reportName with "h-score", {1} the fixed
				// language and {2} the JWT.
				string query = string.Format("?product={0}&reportType=mobile&reportFormat=html&reportName={3}&lang={1}&jwt={2}",
					SystemConfigManager.I.currentConfiguration.productCode, 
					"en-US", 
					jwt, 
					"h-score");

				API.I.getRequest((g_success, g_response) => {
					if(g_success)
					{
						JSONObject jo = new JSONObject(g_response);
						if(jo.HasField("report"))
						{
							string finalStr = string.Empty;
							jo.GetField(ref finalStr, "report");

							// The report arrives Base64-encoded in the "report" field and is
							// decoded as UTF-8 text.
							byte[] data = System.Convert.FromBase64String(finalStr);
							string report = System.Text.Encoding.UTF8.GetString(data);

							Debug.Log("tryGetHScoreReport content: " + report);

							// An empty report clears both the dot and the waiting flag, which
							// stops further checks; a non-empty one keeps the waiting flag and
							// stores the dot flag so Start can restore it.
							if(string.IsNullOrEmpty(report))
							{
								PlayerPrefs.DeleteKey(hScoreNotificationKey);
								PlayerPrefs.DeleteKey("waitingForHScoreReady");
								PlayerPrefs.Save();
								hScoreNotificationDot.gameObject.SetActive(false);
							}
							else
							{
								PlayerPrefs.SetInt(hScoreNotificationKey, 1);
								PlayerPrefs.Save();
								hScoreNotificationDot.gameObject.SetActive(true);
							}
						}
					}
				}, "Report" + query, APIHost.Register);
			}
		});
	}


	void SceneManager_sceneUnloaded (Scene arg0)
	{
		Debug.Log ("SceneManager_sceneUnloaded");
		if (arg0.name.Equals ("FoodLogCameraScene")) 
		{
			selectedState = BottomNavBarState.Diary;
			toSelectedPage ();
			updateUIBySelected ();
		} 
		else if(arg0.name.Equals("RetakeHScoreScene") 
			&& !hScoreDidRetake && reportLoader != null) 
		{
			// Leaving the retake scene without finishing a retake reloads the H-score report;
			// after a finished retake only the flag is reset.
			reportLoader.loadHScoreReport ();
		}
		else if(arg0.name.Equals("RetakeHScoreScene"))
		{
			hScoreDidRetake = false;
		}
	}

	void OnDisable()
	{
		Singleton<IntercomManager>.I.onUnreadChatCounUpdated -= updateCoachNotificationDot;
	}

	void OnDestroy()
	{
		SceneManager.sceneLoaded -= SceneManager_sceneLoaded;
		SceneManager.sceneUnloaded -= new UnityEngine.Events.UnityAction<Scene>(SceneManager_sceneUnloaded);
		NativePlugin.onEventFired -= TaldeDor_NativePlugin_onEventFired;
		RetakeHScoreSceneManager.hScoreDidRetake -= RetakeHScoreSceneManager_hScoreDidRetake;
	}

	void OnEnable()
	{
		// Paired with the removal in OnDisable, so only an enabled bar reacts to unread-count
		// updates.
		Singleton<IntercomManager>.I.onUnreadChatCounUpdated += updateCoachNotificationDot;
		updateCoachNotificationDot ();		
		// On the first enable this runs before Start, so it paints with selectedState's default
		// value and Start paints again.
		updateUIBySelected ();

		int waiting = PlayerPrefs.GetInt ("waitingForHScoreReady",0);
		if (waiting == 1) 
		{
			tryGetHScoreReport ();
		}
	}

	private void updateCoachNotificationDot(int count = 0)
	{
		// The dot depends only on isLocalNotificationActive, not on the count passed by the event.
		if (Singleton<IntercomManager>.I.isLocalNotificationActive ()) 
		{
			coachNotificationDot.gameObject.SetActive (true);
		} 
		else
		{
			coachNotificationDot.gameObject.SetActive (false);
		}
	}

	public BottomNavBarState getState()
	{
		return selectedState;
	}

	private void updateUIBySelected()
	{
		foreach (BottomNavBarButton btn in btnList) 
		{
			btn.updateUI (btn.state.Equals (selectedState) ? activeBtnColor : inactiveBtnColor);
		}
	}

	public void didClickButton(BottomNavBarButton btn)
	{
		selectedState = btn.state;

		updateUIBySelected ();


		toSelectedPage ();
	}



	private void toSelectedPage()
	{
		// Diary hides the report, shows the diary panel, opens defaultTab and refreshes the
		// manager's data; an exception in these steps is logged and the remaining steps are
		// skipped.
		if (selectedState == BottomNavBarState.Diary) 
		{
			reportLoader.hide ();

			try
			{
				diaryPanel.gameObject.SetActive (true);
				homePanelController.didSelectFuncButton(BottomNavBarController.defaultTab);
				BottomNavBarController.defaultTab = 0;
				manager.refreshData();
			}
			catch(System.Exception e)
			{
				AlreDex.Logger.Log("toSelectedPage message: " + e.Message
					+ "StackTrace: " + e.StackTrace, AlreDex.LogLevel.Error);
			}

		} 
		else if (selectedState == BottomNavBarState.Dna) 
		{
			diaryPanel.gameObject.SetActive (false);
			reportLoader.loadDNAReport ();
		} 
		else if (selectedState == BottomNavBarState.HScore) 
		{
			// The dot and the waiting flag are cleared even when the user is under 18 and only
			// sees the error dialog.
			hScoreNotificationDot.gameObject.SetActive (false);
			PlayerPrefs.DeleteKey (hScoreNotificationKey);
			PlayerPrefs.DeleteKey ("waitingForHScoreReady");
			if(User.I.age < 18)
			{
				NativePlugin.I.showAlertDialog(string.Empty, Singleton<LocalizationManager>.I.getVal("underEighteenError"), null, Singleton<LocalizationManager>.I.getVal("confirm"), null);
			}
			else
			{
				diaryPanel.gameObject.SetActive (false);
				reportLoader.loadHScoreReport ();
			}
		} 
		else if (selectedState == BottomNavBarState.Coach) 
		{
			// Coach opens the messenger and leaves the diary panel as it is.
			coachNotificationDot.gameObject.SetActive (false);
			Singleton<IntercomManager>.I.showIntercomMessenger ();

		} 
		else if (selectedState == BottomNavBarState.SnapFoodLog) 
		{
			reportLoader.hide ();
			// Loaded additively; the unload of this scene brings the bar back to Diary.
			SceneManager.LoadSceneAsync ("FoodLogCameraScene", LoadSceneMode.Additive);
		}
	}




}
