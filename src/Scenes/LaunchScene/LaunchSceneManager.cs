/*
 * Runs the launch screen: Start hooks initializer and user-manager events, then fades the logo in
 * over 3 seconds, after which SystemInitializer.Init begins. When initialization finishes,
 * analytics and touch input are set up and the flow branches: with no service account it goes to
 * login; otherwise it loads the user profile, then the lab report status, then picks the home or
 * results tracking scene. A failure at either loading stage shows a dialog offering logout, which
 * returns to login, or a retry of that stage. Each scene change shows the loading panel and loads
 * the next scene asynchronously.
 */
using System;
using AlreDex;
using UnityEngine;
using UnityEngine.SceneManagement;
using AlreDex.Utils;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using TaldeDor;
using DG.Tweening;
using Logger = AlreDex.Logger;

public class LaunchSceneManager : MonoBehaviour
{
	public GameObject debugCanvasPrefab;
	public GameObject LoadingPanel;
    public Graphic logo;
    public Text sloganText;
	public Text versionText;
    public Image background;
    public CanvasGroup canvasGroup;
    public GameObject loadingIndiator;
	public Text loadingStatusText;
	private bool isUploadedDeviceToken = false;
	private bool isCompletedReport = false;
	private bool reportLoaded = false;
    /// <summary>
    /// RGB 86, 171, 47 scaled to 0..1; used as the starting background color in toWalkThroughScene.
    /// </summary>
    public static Color BackgroundColor = new Color(86f / 255f, 171f / 255f, 47f / 255f);
    /// <summary>
    /// Passed both to SystemInitializer.Init and to SceneAssetManager once the logo fade ends.
    /// </summary>
    private static bool shouldDownloadAssetBundle = true;

	[ContextMenu("Delete Player Prefs")]
    public void DeletePlayerPrefs()
    {
        PlayerPrefs.DeleteAll();
    }

    [ContextMenu("Delete Validic User")]
    public void DeleteValidicUser()
    {
		// Each key is removed only if present, leaving other saved preferences untouched.
		if (PlayerPrefs.HasKey("ValidicUserId")) {
			PlayerPrefs.DeleteKey ("ValidicUserId");
		}
		if (PlayerPrefs.HasKey("ValidicUserAccessToken")) {
			PlayerPrefs.DeleteKey ("ValidicUserAccessToken");
		}
    }

	void Start()
	{
		LoadingPanel.SetActive (false);
		NativePlugin.I.initFirebase (null);
		Logger.Log("LaunchSceneManager Start", LogLevel.Debug);
		loadingStatusText.text = string.Empty;
		loadingStatusText.gameObject.SetActive(true);

		if (versionText != null)
		{
            versionText.text = "v" + Application.version;
		}

        if (sloganText != null)
        {
            sloganText.text = string.Empty;
        }

        SystemInitializer.OnSystemInitializerStatusUpdated += (status) =>
		{
            Debug.Log("setting status text: "+status);
            // The text is written only when the status differs from what is already shown.
            if (!loadingStatusText.text.Equals(status))
            {
                loadingStatusText.text = status;
            }
		};

		SystemInitializer.OnSystemInitialized += () =>
		{
            NativePlugin.I.initMixpanel(SystemConfigManager.I.currentConfiguration.MixPanelToken);
            NativePlugin.I.track ("Starting Launch Scene");

			TouchController.I.init();

			// The debug canvas is created only in debug builds or in the editor.
			if (Debug.isDebugBuild || Application.isEditor)
			{
				Instantiate(debugCanvasPrefab);
			}

			loadingStatusText.gameObject.SetActive(true);
            sloganText.text = LocalizationManager.I.getVal("yourJourneyToHealth");

			// A stored service account means a returning user, whose profile is loaded next;
			// UserProfileDidLoad continues the flow.
			if (User.I.serviceAccount != null)
			{
                loadingStatusText.text = LocalizationManager.I.getVal("loadUserProfile");
				UserManager.I.loadUserProfile();
			}
			else
			{
                loadingStatusText.text = string.Empty;
				toLoginScene();
			}
		};

		// Both handlers are removed again in OnDestroy.
		UserManager.I.UserLabReportDidUpdated += UserLabReportDidUpdated;
		UserManager.I.UserProfileDidLoad += UserProfileDidLoad;

		showOpeningAnimation();
	}

	void OnDestroy()
	{
		UserManager.I.UserLabReportDidUpdated -= UserLabReportDidUpdated;
		UserManager.I.UserProfileDidLoad -= UserProfileDidLoad;
	}

	void showOpeningAnimation()
	{
		if (logo != null)
		{
            logo.color = new Color(1f, 1f, 1f, 0f);
		}


		Sequence sq = DOTween.Sequence();

		// Fades from the alpha 0 set above to 1 over 3 s; AppendCallback runs after it, so system
		// initialization starts only once the logo is fully visible.
		sq.Insert(0f, logo.DOFade(1f, 3f));

		sq.AppendCallback(() =>
		{
			SystemInitializer.Init(shouldDownloadAssetBundle);
			SceneAssetManager.shouldDownloadAssetBundle = shouldDownloadAssetBundle;
		});

		sq.Play();
	}

    private void UserProfileDidLoad(bool success, string msg)
	{
        loadingStatusText.gameObject.SetActive(false);
		if (success)
		{
            loadingStatusText.text = LocalizationManager.I.getVal("loadingReport");
			// Cleared before the report request so the next step waits for UserLabReportDidUpdated
			// to set it.
			reportLoaded = false;
            loadingStatusText.gameObject.SetActive(true);
			UserManager.I.loadLabReportStatus();
		}
		else
		{
			NativePlugin.I.showAlertDialog (string.Empty, msg, LocalizationManager.I.getVal("logout"), LocalizationManager.I.getVal("retry"), (buttonPressed, dummy) => 
			{
				// The pressed button's label is compared with the localized logout text; any other
				// button retries the profile load.
				if (LocalizationManager.I.getVal("logout").Equals(buttonPressed)) 
				{
					UserManager.I.logout ();
					toLoginScene ();
				} 
				else 
				{
                    loadingStatusText.text = LocalizationManager.I.getVal("loadingReport");
                    loadingStatusText.gameObject.SetActive(true);
					UserManager.I.loadUserProfile ();
				}
			});
		}
    }

	private void registerPushtoken()
	{
		PushNotificationManager.I.initPushNotification ();
	}

    private void UserLabReportDidUpdated(bool success, string msg)
	{
		// Set first so checkUserStatusToNextScene takes its scene-choosing branch.
		reportLoaded = true;
        loadingStatusText.gameObject.SetActive(false);
		if (success)
		{
			// isCompletedReport becomes true if any sample is in ReportComplete.
			foreach(var s in User.I.dnaSampleStatus)
			{
				if (s.state == DNASampleStatus.State.ReportComplete)
				{
					isCompletedReport = true;
				}
			}
            checkUserStatusToNextScene();
		}
		else
		{
			NativePlugin.I.showAlertDialog (string.Empty, msg, LocalizationManager.I.getVal("logout"), LocalizationManager.I.getVal("retry"), (buttonPressed, dummy) => 
			{
				if (LocalizationManager.I.getVal("logout").Equals(buttonPressed)) 
				{
					UserManager.I.logout ();
					toLoginScene ();
				} 
				else 
				{
                    loadingStatusText.text = LocalizationManager.I.getVal("loadingReport");
                    loadingStatusText.gameObject.SetActive(true);
					UserManager.I.loadLabReportStatus ();
				}
			});
		}
    }

    private void checkUserStatusToNextScene()
    {
		if (reportLoaded) 
		{
			// Home needs a completed report, goal data and a selected coach; with a completed
			// report but no coach, for example, the user goes to results tracking.
			if (isCompletedReport && User.I.goalData != null && User.I.selectedCoach != null) 
			{
                toHomeScene();
			} 
			else 
			{
                toResultTrackingScene();
			}
		} 
		else if (reportLoaded)
		{
            loadingStatusText.text = LocalizationManager.I.getVal("uploadingDeviceToken");
		} 
		else if (isUploadedDeviceToken)
		{
            loadingStatusText.text = LocalizationManager.I.getVal("loadingReport");
		}
    }

	void toResultTrackingScene()
    {
        Sequence sq = DOTween.Sequence();
        float duration = 1f;

        // Fades the whole canvas out over 1 s; the callback appended after it shows the loading
        // panel and starts the load.
        sq.Insert(0f, canvasGroup.DOFade(0f, duration));

        sq.AppendCallback(() =>
        {
			LoadingPanel.SetActive(true);
            SceneManager.LoadSceneAsync("ResultsTrackingScene");
        });
    }

    void toLoginScene()
    {
        // Set before the load begins, so the flag is already true when the login scene starts.
        LoginSceneManager.isLoadFromLaunchScene = true;
		LoadingPanel.SetActive (true);
        SceneManager.LoadSceneAsync("LoginScene", LoadSceneMode.Single);
    }

    void toHomeScene()
    {
		// Push notification setup is started before leaving for the home scene.
		registerPushtoken ();
        Sequence sq = DOTween.Sequence();
        float duration = 1f;

        sq.Insert(0f, canvasGroup.DOFade(0f, duration));

        sq.AppendCallback(() =>
        {
			LoadingPanel.SetActive(true);
            SceneManager.LoadSceneAsync("HomeScene", LoadSceneMode.Single);
        });

        sq.Play();
    }

    void toWalkThroughScene()
    {
		registerPushtoken ();
        Sequence sq = DOTween.Sequence();
        float duration = 1f;
        // Swaps the background sprite for the flat launch color, then tweens toward
        // WalkThroughSceneManager's color while the logo fades; OnComplete fires after both 1 s
        // tweens.
        background.sprite = null;
        background.color = BackgroundColor;

		sq.Insert(0f, background.DOColor(WalkThroughSceneManager.BackgroundColor, duration * 1f));
        sq.Insert(0f, logo.DOFade(0f, duration));

        sq.OnComplete(() =>
        {
			LoadingPanel.SetActive (true);
            SceneManager.LoadSceneAsync("WalkthroughScene", LoadSceneMode.Single);
        });

        sq.Play();
    }

    public void showLanguageOptions()
    {
    }

    public void changeLanguge(int i)
    {
        if (i == 1)
        {
        }
        else if (i == 2)
        {
        }
    }
}
