/*
 * Runs the profile landing panel: it fades the profile group in and out on panel changes, shrinks
 * that group as the list scrolls, and sends menu clicks to other panels, an additive tracker
 * scene, a selfie scene or external URLs. init must run first, because it caches the scene
 * manager, subscribes to user-update events so the picture and nickname refresh after edits, and
 * sets the leaderboard toggle from the stored flag. Start fills the picture and name once, and
 * OnDestroy removes the tracker-done handler that init added.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using UnityEngine.Events;
using AlreDex;
using AlreDex.Utils;

public class ProfileIndexPanelController : BasePanelController
{
    /// <summary>
    /// Assigned in init and null until then, so the password option in didClickSettingButton
    /// depends on init having run.
    /// </summary>
    private ProfileSceneManager _manager;

    public ScrollRect scrollView;
    public RectTransform menuBGRect;
    public RectTransform profileGroupRect;
    public ImageLoader profilePicImageLoader;
    public Text usernameText;

    [Header("Config")]
    public RectTransform headerGroup;
    public ToggleButton leaderboardButton;

    /// <summary>
    /// Records the last chosen setting: 0 password, 1 tracker, 2 terms, 3 privacy, so click indices
    /// 5 and 6 are stored as 2 and 3.
    /// </summary>
    private int selectedIndex = -1;

    public override void init(BaseSceneManager manager)
    {
        base.init(manager);
        // The cast throws InvalidCastException if a different scene manager type initialises this
        // panel.
        this._manager = (ProfileSceneManager)manager;
        Debug.Log("_set _manager");
        
        // new Uri throws if profileImageUrl is null or not an absolute URI, and only the loader is
        // null-checked here.
        UserManager.I.UserProfileDidUpdateProfileImage += delegate ()
        {
            if (this.profilePicImageLoader != null)
            {
                this.profilePicImageLoader.load(new Uri(User.I.profileImageUrl), true);
            }
        };

        UserManager.I.UserProfileDidUpdateProfileInfo += delegate ()
        {
            if (this.usernameText != null)
            {
                this.usernameText.text = User.I.nickname;
            }
        };

        // Unloads the StepsTrackerScene that setting index 1 loads additively, once the user
        // finishes setting a tracker.
        StepsTrackerSceneManager.onUserSetTrackerDone += unloadStepsTrackerScene;

        Debug.Log("User.I.isParticipateLeaderboard: " + User.I.isParticipateLeaderboard);
        // Matches the toggle's look to the stored flag before any click, because
        // updateLeaderboardStatus later inverts that flag instead of setting it.
        this.leaderboardButton.updateButton(User.I.isParticipateLeaderboard);
    }

    public override void OnDestroy()
    {
        base.OnDestroy();
        StepsTrackerSceneManager.onUserSetTrackerDone -= unloadStepsTrackerScene;
    }

    // Use this for initialization
    void Start()
    {
        // Here the URL is checked rather than the loader, so an unassigned loader with a stored
        // URL throws.
        if (User.I.profileImageUrl != null)
        {
            this.profilePicImageLoader.load(new Uri(User.I.profileImageUrl), true);
        }
        if (this.usernameText != null)
        {
            this.usernameText.text = User.I.nickname;
        }
    }

    /// <summary>
    /// Only the profile group's CanvasGroup is faded, to 1 over 0.5 s, and the caller receives the
    /// sequence and decides when it plays.
    /// </summary>
    public override Sequence showPanel(BasePanelController fromPanel)
    {
        float duration = 0.5f;
        Sequence seq = DOTween.Sequence();

        seq.Insert(0, this.profileGroupRect.GetComponent<CanvasGroup>().DOFade(1f, duration));

        seq.SetEase(Ease.OutCubic);
        return seq;
    }

    /// <summary>
    /// Same fade in reverse, to 0, for every target panel and direction.
    /// </summary>
    public override Sequence leavePanel(BasePanelController toPanel, bool isForward)
    {
        float duration = 0.5f;

        Sequence seq = DOTween.Sequence();
        seq.Insert(0, this.profileGroupRect.GetComponent<CanvasGroup>().DOFade(0f, duration));
        seq.SetEase(Ease.OutCubic);
        return seq;
    }

    /// <summary>
    /// Reads the content position directly instead of vec. For example, with a header 400 high the
    /// threshold is 300, and at y 150 the scale is 1 - 150/300 = 0.5 while the visible header strip
    /// is 400 - 150 = 250.
    /// </summary>
    public void scrollRectValueChanged(Vector2 vec)
    {
        var contentPos = this.scrollView.content.anchoredPosition;

        if (contentPos.y < this.headerGroup.rect.height - 100)
        {
            float scaleValue = 1.0f - this.scrollView.content.anchoredPosition.y / (this.headerGroup.rect.height - 100);

            // Pulling down past the top gives a negative y and a scale above 1, so the value is
            // clamped to the range 0 to 1.
            if (scaleValue < 0)
            {
                scaleValue = 0;
            }
            else if(scaleValue > 1)
            {
                scaleValue = 1;
            }

            var topScrollViewHeight = this.headerGroup.rect.height - this.scrollView.content.anchoredPosition.y;
            var menuBGHeight = this.menuBGRect.rect.height;

            // A zero-duration DOScale applies the scale at once on every scroll event.
            this.profileGroupRect.DOScale(scaleValue, 0f);

            // The menu background appears once the visible header strip is no taller than the
            // background itself.
            if (topScrollViewHeight <= menuBGHeight)
            {
                this.menuBGRect.gameObject.SetActive(true);
            }
            else
            {
                this.menuBGRect.gameObject.SetActive(false);
            }
        }
        else
        {
            // Past the threshold the scale is not touched again, so it keeps its last computed
            // value.
            this.menuBGRect.gameObject.SetActive(true);
        }
    }

    private void unloadStepsTrackerScene()
    {
        UnityEngine.SceneManagement.SceneManager.UnloadSceneAsync("StepsTrackerScene");
    }

    /// <summary>
    /// Index 0 falls through to the final fireOnActionDoneEvent, indices 1, 5 and 6 return without
    /// firing, and any other index fires at once.
    /// </summary>
    public void didClickSettingButton(int clickedIndex)
    {
        if (clickedIndex == 0)
        {
            _manager.panelWillChangeToChangePasswordPanel();
            selectedIndex = 0;
        }
        else if (clickedIndex == 1)
        {
            selectedIndex = 1;
            // This static flag is set before the load call, so it is already in place when the
            // additive scene starts.
            StepsTrackerSceneManager.showSkipButton = false;
            UnityEngine.SceneManagement.SceneManager.LoadSceneAsync("StepsTrackerScene", UnityEngine.SceneManagement.LoadSceneMode.Additive);
            return;
        }
        else if (clickedIndex == 5)
        {
            selectedIndex = 2;
            
            // The URL comes from the localization table, so each language can point to its own
            // page.
            Application.OpenURL(Singleton<LocalizationManager>.I.getVal("termsOfServiceURL"));
            return;
        }
        else if (clickedIndex == 6)
        {
            selectedIndex = 3;
            Application.OpenURL(Singleton<LocalizationManager>.I.getVal("termsOfPrivacyURL"));
            return;
        } else
        {
            this.fireOnActionDoneEvent();
            return;
        }
        this.fireOnActionDoneEvent();
    }

    /// <summary>
    /// Replaces the sub-panels with the profile information list, then reports the action done.
    /// </summary>
    public void didClickProfileButton()
    {
        ((ProfileSceneManager)ControllingSceneManager).panelWillChangeToProfileInfoPanel();
        fireOnActionDoneEvent();
    }

    public void didClickSelfieButton()
    {
        UnityEngine.SceneManagement.SceneManager.LoadSceneAsync("SelfieScene", UnityEngine.SceneManagement.LoadSceneMode.Additive);
    }
    
    /// <summary>
    /// The toggle hands back its new state, and the server is told that state. On success the
    /// stored flag is inverted, and on failure the toggle's selection is inverted to undo the
    /// click. didFinishAction runs in both cases.
    /// </summary>
    public void updateLeaderboardStatus(ToggleButton btn)
    {
        btn.didClickToggleButton(delegate (ToggleButton toggle)
        {
            UserManager.I.updateLeaderboardStatus(toggle.isSelected, new APICallback((bool success, string response) =>
            {
                if (success)
                {
                    User.I.isParticipateLeaderboard = !User.I.isParticipateLeaderboard;
                }
                else
                {
                    toggle.isSelected = !toggle.isSelected;
                }

                toggle.didFinishAction();
            }));
        });
    }
}
