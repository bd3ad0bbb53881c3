/*
 * Runs the walkthrough overlay. showPanel fades the background to 0.9 alpha, then plays the
 * current page's animation and stores 0 under the isShowTutor PlayerPrefs key. currentPage indexes
 * both the ScrollSnap pages and walkThroughPanels, so the list needs an entry for every page Next
 * can reach. Skip and Done clear User.I.shouldShowTutorPanel and fade the overlay out,
 * deactivating it at the end.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;

public class WalkThroughPanelController : BasePanelController
{
    public Image backgroundImg;
    public ScrollSnap scrollSnap;
    public System.Collections.Generic.List<WalkThroughAnimationPanel> walkThroughPanels;
    int currentPage = 0;
    BaseHomeSceneManager _manager;

    public override void init(BaseSceneManager manager)
    {
        base.init(manager);
        _manager = (BaseHomeSceneManager)manager;
    }

    public override Sequence showPanel(BasePanelController fromPanel)
    {
        gameObject.SetActive(true);
        setAlpha(backgroundImg, 0);

        Sequence sequence = DOTween.Sequence();
        float animDuration = 0.3f;
        sequence.Insert(0, backgroundImg.DOFade(0.9f, animDuration));
        sequence.OnComplete(() =>
        {
            showWalkthroughAnimation();
            PlayerPrefs.SetInt("isShowTutor", 0);
        });
        return sequence;
    }

    public override Sequence leavePanel(BasePanelController toPanel, bool isForward)
    {
        Sequence sequence = DOTween.Sequence();
        float animDuration = 0.3f;
        sequence.Insert(0, backgroundImg.DOFade(0f, animDuration));
        sequence.OnComplete(() =>
        {
            gameObject.SetActive(false);
        });
        return sequence;
    }

    /// <summary>
    /// The page listener is added only on the first click, the one time currentPage is 0. The snap
    /// is enabled before each page change, and the listener disables it again whenever a reported
    /// page differs from currentPage.
    /// </summary>
    public void didClickNextButton()
    {
        if (currentPage == 0)
        {
            scrollSnap.onPageChange += (int page) =>
            {
                if (page != currentPage)
                {
                    scrollSnap.enabled = false;
                }
            };
        }
        scrollSnap.enabled = true;
        scrollSnap.ChangePage(++currentPage);
        showWalkthroughAnimation();
    }

    public void didClickSkipButton()
    {
        TaldeDor.NativePlugin.I.track("skip_walkthrough", null);
        hidePanel();
    }

    public void didClickDoneButton()
    {
        hidePanel();
        TaldeDor.NativePlugin.I.track("walkthrough_finished", null);
    }

    void hidePanel()
    {
        User.I.shouldShowTutorPanel = false;
        leavePanel(null, true);
    }

    void showWalkthroughAnimation()
    {
        walkThroughPanels[currentPage].startAnimation();
    }
}
