/*
 * Drives a side navigation menu: on show it slides each active CustomButton under
 * navigationItemsContainer in from a fixed off-screen X with staggered starts, and on leave it
 * recolors the buttons around selectedMenuIndex, moves and fades selectedBgImg, then deactivates
 * itself. Menu clicks, the profile button and push notifications whose isForeground is "0" all go
 * through one flow. That flow unloads every loaded scene other than "MenuScene", stores the next
 * scene in loadSceneName and runs leavePanel. The leave's completion callback raises
 * MenuButtonDidClick and additively loads that scene, while activateSpinner swaps this panel for
 * loadingCanvas.
 */
using DG.Tweening;
using AlreDex;
using AlreDex.Utils;
using TaldeDor;
using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class MenuPanelController : BasePanelController {
    private static MenuPanelController _instance;

    public GameObject loadingCanvas;
    public ImageLoader profilePicImageLoader;

    public RawImage selectedBgImg;
    public Transform navigationItemsContainer;

    /// <summary>
    /// Off-screen anchored X that resetPosition puts every active nav button at before showPanel
    /// tweens them in.
    /// </summary>
    static float buttonOriX = -1000;

    public event Action<int> MenuButtonDidClick;

    public Text usernameText;

    public Text reportNumberText;

    [Header("Config")]
    public Color SelectedBtnColor;
    public Color NormalBtnColor;

    /// <summary>
    /// -1 means no menu entry is selected, as after the profile button; leavePanel then colors
    /// every button normal and fades selectedBgImg out.
    /// </summary>
    int selectedMenuIndex = -1;

    /// <summary>
    /// Scene queued to load additively once the leave animation finishes; cleared after the load
    /// starts so a later leave does not load it again.
    /// </summary>
    string loadSceneName;

    protected override void Awake()
    {
        base.Awake();
        _instance = this;

        Debug.Log("MenuPanelController add receive notification event");
        // The handler is attached to a static event, so OnDestroy must remove it or the destroyed
        // panel would keep receiving notifications.
        PushNotificationManager.onNotificationReceived += PushNotificationManager_onNotificationReceived;
    }

    private void redirectPageEditorTest(string action)
    {
    }

    void OnEnable()
    {
        activateSpinner(false);
    }
    /// <summary>
    /// Acts only when the tutor panel is not due, the payload has both isForeground and action, and
    /// isForeground is "0". Each known action sets a static default on the target before
    /// navigating: "view_hscore_report" sets the HScore nav state, then opens index 0, which is
    /// HomeScene. Unknown actions do nothing.
    /// </summary>
    private void PushNotificationManager_onNotificationReceived(JSONObject obj)
    {
        if (User.I.shouldShowTutorPanel == false && obj.HasField("isForeground"))
        {
            if (obj.HasField("action"))
            {
                if (string.Equals("0", obj["isForeground"].str))
                {
                    string action = obj["action"].str;

                    if ("view_my_exercise_video".Equals(action))
                    {
                        PlayerPrefs.SetInt("shouldShowExerciseList", 1);
                        this.menuButtonDidClick(2);
                    }
                    else if ("view_dna_report".Equals(action))
                    {
                        BottomNavBarController.defaultPageToShow = BottomNavBarState.Dna;
                        this.menuButtonDidClick(0);
                    }
                    else if ("view_hscore_report".Equals(action))
                    {
                        BottomNavBarController.defaultPageToShow = BottomNavBarState.HScore;
                        this.menuButtonDidClick(0);
                    }
                    else if ("view_leaderboard_prize".Equals(action))
                    {
                        // Index 3 opens LeaderboardScene with defaultSelectedIndex set to 2.
                        LeaderboardSceneManager.defaultSelectedIndex = 2;
                        this.menuButtonDidClick(3);
                    }
                    else if ("view_foodlog".Equals(action))
                    {
                        BottomNavBarController.defaultTab = 1;
                        this.menuButtonDidClick(0);
                    }
                }
            }
        }
    }

    public static MenuPanelController I
    {
        get
        {
            return _instance;
        }
    }

    protected override void Start()
    {
        base.Start();

        // new Uri throws on a null string, so a missing URL is skipped here along with an
        // unassigned loader.
        if (User.I.profileImageUrl != null && profilePicImageLoader != null)
        {
            profilePicImageLoader.load(new Uri(User.I.profileImageUrl));
        }

        // Subscribed by name so OnDestroy can unsubscribe it.
        UserManager.I.UserProfileDidUpdateNickname += I_UserProfileDidUpdateNickname;

        if (User.I.firstname != null && usernameText != null)
        {
            // Shows first and last name at start; later nickname or profile-info updates replace
            // it with the nickname.
            usernameText.text = User.I.firstname + " " + User.I.lastname;
        }

        UserManager.I.UserProfileDidUpdateProfileImage += () =>
        {
            if (profilePicImageLoader != null)
            {
                profilePicImageLoader.load(new Uri(User.I.profileImageUrl));
            }
        };

        UserManager.I.UserProfileDidUpdateProfileInfo += () =>
        {
            if (usernameText != null)
            {
                usernameText.text = User.I.nickname;
            }
        };
    }

    void I_UserProfileDidUpdateNickname(bool arg1, string arg2)
    {
        usernameText.text = User.I.nickname;
    }

    public override void OnDestroy()
    {
        base.OnDestroy();

        UserManager.I.UserProfileDidUpdateNickname -= I_UserProfileDidUpdateNickname;
        Debug.Log("MenuPanelController remove receive notification event");
        PushNotificationManager.onNotificationReceived -= PushNotificationManager_onNotificationReceived;
    }

    public void resetPosition()
    {
        // GetComponentsInChildren without includeInactive skips inactive buttons, so hidden
        // entries keep their position.
        CustomButton[] buttons = navigationItemsContainer.GetComponentsInChildren<CustomButton>();

        for (int i = 0; i < buttons.Length; i++)
        {
            RectTransform btnRectTransform = buttons[i].GetComponent<RectTransform>();

            btnRectTransform.anchoredPosition = new Vector2(buttonOriX, btnRectTransform.anchoredPosition.y);
        }
    }

    /// <summary>
    /// Changes only the x of the anchored position and keeps y.
    /// </summary>
    protected void setObjectX(CustomButton obj, float x)
    {
        Vector2 pos = obj.GetComponent<RectTransform>().anchoredPosition;

        pos.x = x;

        obj.GetComponent<RectTransform>().anchoredPosition = pos;
    }

    /// <summary>
    /// Each button tweens from buttonOriX to half its width over 0.5 s, with start times spread
    /// evenly across that duration. With 5 buttons, button i starts at 0.1 * i s, so the last
    /// starts at 0.4 s and finishes at 0.9 s.
    /// </summary>
    public override Sequence showPanel(BasePanelController fromPanel) {
        resetPosition();

        Sequence mainSeq = DOTween.Sequence();

        float duration = 0.5f;

        Sequence navSeq = DOTween.Sequence();

        CustomButton[] buttons = navigationItemsContainer.GetComponentsInChildren<CustomButton>();

        for (int i = 0; i < buttons.Length; i++)
        {
            RectTransform btnRectTransform = buttons[i].GetComponent<RectTransform>();

            navSeq.Insert(duration / buttons.Length * i, btnRectTransform.DOAnchorPosX((btnRectTransform.sizeDelta.x / 2), duration));
        }

        navSeq.SetEase(Ease.OutQuad);

        mainSeq.Append(navSeq);

        return mainSeq;
    }

    /// <summary>
    /// Every tween is inserted at time 0 and lasts 0.5 s, so the whole leave takes 0.5 s. With a
    /// selection, the chosen button and label turn SelectedBtnColor, the rest turn NormalBtnColor,
    /// and selectedBgImg slides to that button's y minus 450 and fades to 1. Without one, all
    /// buttons turn normal and the background fades to 0.
    /// </summary>
    public override Sequence leavePanel(BasePanelController toPanel, bool isForward) {
        float duration = 0.5f;
        int animCount = 0;

        Sequence mainSeq = DOTween.Sequence();
        Sequence navSeq = DOTween.Sequence();

        if(selectedMenuIndex != -1){
            // Includes inactive buttons, so selectedMenuIndex counts every child button, not only
            // the active ones.
            Button[] navButtons = navigationItemsContainer.GetComponentsInChildren<Button>(true);
            for(int i = 0; i < navButtons.Length; i++){
                if(i != selectedMenuIndex){
                    RectTransform btnRectTransform = navButtons[i].GetComponent<RectTransform>();

                    navSeq.Insert(0, navButtons[i].GetComponentInChildren<RawImage>().DOColor(NormalBtnColor, duration));

                    navSeq.Insert(0, navButtons[i].GetComponentInChildren<Text>().DOColor(NormalBtnColor, duration));

                    animCount++;
                }else{
                    navSeq.Insert(0, navButtons[i].GetComponentInChildren<RawImage>().DOColor(SelectedBtnColor, duration));

                    navSeq.Insert(0, navButtons[i].GetComponentInChildren<Text>().DOColor(SelectedBtnColor, duration));
                }
            }

            navSeq.Insert(0, selectedBgImg.GetComponent<RectTransform>().DOAnchorPosY(navButtons[selectedMenuIndex].GetComponent<RectTransform>().anchoredPosition.y - 450, duration));
        }else{
            Button[] navButtons = navigationItemsContainer.GetComponentsInChildren<Button>();
            for(int i = 0; i < navButtons.Length; i++){
                RectTransform btnRectTransform = navButtons[i].GetComponent<RectTransform>();

                navSeq.Insert(0, navButtons[i].GetComponentInChildren<RawImage>().DOColor(NormalBtnColor, duration));

                navSeq.Insert(0, navButtons[i].GetComponentInChildren<Text>().DOColor(NormalBtnColor, duration));
                animCount++;
            }
        }


        navSeq.Insert(0, selectedBgImg.DOFade((selectedMenuIndex != -1) ? 1 : 0, duration));

        navSeq.SetEase(Ease.OutQuad);

        mainSeq.Append(navSeq);

        // The order here matters: the panel deactivates, listeners get the selected index, then
        // the queued scene loads additively with the spinner shown. Clearing loadSceneName
        // afterwards makes each queued scene load only once.
        navSeq.OnComplete(() => {
            gameObject.SetActive(false);
            if (MenuButtonDidClick != null && selectedMenuIndex != -1) {
                MenuButtonDidClick(selectedMenuIndex);
            }
            if (loadSceneName != null)
            {
                activateSpinner(true);
                SceneManager.LoadSceneAsync(loadSceneName, LoadSceneMode.Additive);

                loadSceneName = null;
            }
        });

        return mainSeq;
    }

    /// <summary>
    /// Delegates to whichever BaseMenuSceneManager FindObjectOfType returns.
    /// </summary>
    public void hidePanel()
    {
        FindObjectOfType<BaseMenuSceneManager>().hideMenu();
    }

    /// <summary>
    /// Indices 0 to 5 map to the scenes below. For any other index loadSceneName keeps its earlier
    /// value, so the leave runs only if a scene is already queued.
    /// </summary>
    public void menuButtonDidClick(int clickedIndex)
    {
        selectedMenuIndex = clickedIndex;

        // Shows the spinner only when some scene other than MenuScene is loaded and being
        // unloaded.
        for (int i = 0; i < UnityEngine.SceneManagement.SceneManager.sceneCount; ++i)
        {
            if (UnityEngine.SceneManagement.SceneManager.GetSceneAt(i).name.Equals("MenuScene") == false)
            {
                activateSpinner(true);

                SceneManager.UnloadSceneAsync(SceneManager.GetSceneAt(i));
            }
        }

        switch(clickedIndex)
        {
            case 0:
                loadSceneName = "HomeScene";
                break;
            case 1:
                loadSceneName = "EditGoalScene";
                break;
            case 2:
                loadSceneName = "ExerciseVideoScene";
                break;
            case 3:
                loadSceneName = "LeaderboardScene";
                break;
            case 4:
                loadSceneName = "OffersScene";
                break;
            case 5:
                loadSceneName = "ConsultationScene";
                break;
        }

        if (loadSceneName != null)
        {
            leavePanel(null, true);
        }
    }

    /// <summary>
    /// Same unload-and-leave flow as a menu click, but with selectedMenuIndex -1, so no button is
    /// highlighted and MenuButtonDidClick is not raised on completion; ProfileScene then loads
    /// additively.
    /// </summary>
    public void didClickProfileButton()
    {
        selectedMenuIndex = -1;

        for (int i = 0; i < UnityEngine.SceneManagement.SceneManager.sceneCount; ++i)
        {
            if (UnityEngine.SceneManagement.SceneManager.GetSceneAt(i).name.Equals("MenuScene") == false)
            {
                activateSpinner(true);

                SceneManager.UnloadSceneAsync(SceneManager.GetSceneAt(i));
            }
        }

        loadSceneName = "ProfileScene";

        leavePanel(null, true) ;
    }

    /// <summary>
    /// Listeners get index 0 first; LoginScene then loads in single mode, replacing all loaded
    /// scenes at once instead of unloading them one by one.
    /// </summary>
    public void didClickLogoutButton()
    {
        UserManager.I.logout();

        if (MenuButtonDidClick != null)
        {
            MenuButtonDidClick(0);
        }

        activateSpinner(true);

        SceneManager.LoadSceneAsync("LoginScene");
    }

    /// <summary>
    /// Needs a CanvasGroup on this object. True hides and blocks the panel while loadingCanvas
    /// shows, and false reverses both; OnEnable passes false so the panel is usable each time it
    /// reappears.
    /// </summary>
    public void activateSpinner(bool active)
    {
        CanvasGroup cg = this.GetComponent<CanvasGroup>();

        if (active)
        {
            cg.alpha = 0;
            cg.interactable = false;

            loadingCanvas.SetActive(true);
        }
        else
        {
            cg.alpha = 1;
            cg.interactable = true;

            loadingCanvas.SetActive(false);
        }
    }
}
