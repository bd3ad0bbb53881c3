/*
 * Drives the leaderboard menu: init subscribes to the tab bar, parks the terms section off-screen
 * and selects the tab in the static defaultSelectedIndex. Choosing a tab shows its panel and, a
 * few frames later, sizes the container to that panel's height. The terms section slides in and
 * out with DOTween, and its open and close controls are toggled so only one is usable at a time.
 * Sharing reads the player's rank and points texts and profile texture and passes them to
 * SocialSharingController.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using AlreDex;
using AlreDex.Utils;
using AlreDex;
using DG.Tweening;

public class LeaderboardSceneManager : BaseMenuSceneManager
{
	private static LeaderboardSceneManager _instance;
    /// <summary>
    /// Being static, it keeps its value across scene loads; OnDestroy resets it to 0, so the next
    /// visit opens the first tab unless it is set again.
    /// </summary>
    public static int defaultSelectedIndex;
	public LeaderboardsTabbar tabbar;
    public LayoutElement container;
	private LeaderboardsTabbar item;
    public GameObject tacSection;
    public CustomButton tacCloseButton;
    public Button tacButton;

    [Space(10)]
    [Header("sharing data")]
    public LeaderboardsPlayerController leaderboardsPlayerController;
    public ProfileIndexPanelController profileIndexPanelController;
    public GameObject shareButton;

	public override void init()
	{
        base.init();
		this.tabbar.onUserSelectedLeaderboardsTab += Tabbar_onUserSelectedLeaderboardsTab;
        tacCloseButton.gameObject.SetActive(false);
        // Duration 0 moves the section straight to -1720, the same closed position that
        // didClickTACCloseButton animates back to.
        tacSection.GetComponent<RectTransform>().DOAnchorPosY(-1720f, 0f, false);
        tacButton.interactable = true;
        tabbar.didSelectIndex(defaultSelectedIndex, false);

        shareButton.SetActive(User.I.isParticipateLeaderboard);
	}

    protected override void OnDestroy()
    {
        base.OnDestroy();

        defaultSelectedIndex = 0;
    }

	private void Tabbar_onUserSelectedLeaderboardsTab(LeaderboardsTabbar obj)
	{
        showPanel(obj.selectedIndex);
		// Stored for updateHeight, which reads selectedIndex only after its frame waits.
		this.item = obj;
        base.StartCoroutine(updateHeight());
	}

	private IEnumerator updateHeight()
	{
		// Waits until the end of three frames so the newly shown panel has laid out before its
		// rect height is read.
		yield return new WaitForEndOfFrame();
		yield return new WaitForEndOfFrame();
		yield return new WaitForEndOfFrame();
		this.container.preferredHeight = this.panelControllers[this.item.selectedIndex].GetComponent<RectTransform>().rect.height;
        Debug.Log("panelControllers [item.selectedIndex].GetComponent<RectTransform> ().rect.height: " + panelControllers[this.item.selectedIndex].GetComponent<RectTransform>().rect.height);
        Vector2 containerSize = container.GetComponent<RectTransform>().sizeDelta;
        // Setting minHeight to the preferred height keeps the layout element from shrinking below
        // the panel; the forced rebuild is followed by setting sizeDelta directly.
        this.container.minHeight = this.container.preferredHeight;
        LayoutRebuilder.ForceRebuildLayoutImmediate(this.GetComponent<RectTransform>());
        containerSize.y = this.container.preferredHeight;
        this.container.GetComponent<RectTransform>().sizeDelta = containerSize;
	}

    public void didClickTACButton()
    {
        // Stays disabled while the section is open and is enabled again only when the close
        // animation completes.
        tacButton.interactable = false;
        float animateDuration = 0.2f;
        Sequence sq = DOTween.Sequence();
        sq.Insert(0f, tacSection.GetComponent<RectTransform>().DOAnchorPosY(0f, animateDuration, false));
        sq.OnComplete(() =>
        {
            tacCloseButton.gameObject.SetActive(true);
        });
        sq.Play();

    }
    public void didClickTACCloseButton()
    {
        // Hidden right away so it can't be pressed again during the 0.5 s slide down.
        tacCloseButton.gameObject.SetActive(false);
        float animateDuration = 0.5f;
        Sequence sq = DOTween.Sequence();
        sq.Insert(0f, tacSection.GetComponent<RectTransform>().DOAnchorPosY(-1720f, animateDuration, false));
        sq.OnComplete(() =>
        {
            tacButton.interactable = true;
        });
        sq.Play();
    }

    public void ShareButtonClicked()
    {
        string Rank = leaderboardsPlayerController.myRankText.text;
        string Points = leaderboardsPlayerController.myPointsText.text;
        Texture2D profilePic = (Texture2D)profileIndexPanelController.profilePicImageLoader.image.texture;
        SocialSharingController.I.SocialShareAchievement(Rank, Points, profilePic);
    }
}
