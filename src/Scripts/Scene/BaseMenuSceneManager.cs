/*
 * Scene base that shrinks and slides its root container aside to reveal a side menu living in a
 * separately loaded scene. Awake loads the menu scene additively when no MenuPanelController
 * exists, and the load handler runs hideMenu so the menu starts hidden. showMenu and hideMenu
 * animate the same container in opposite directions and toggle the menu, borders and hide button.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class BaseMenuSceneManager : BaseSceneManager
{
    public RectTransform rootContainer;
    public Button hideMenuButton;
    public GameObject sceneBorders;
    public CustomButton menuBtn;
    protected override void Awake()
    {
        base.Awake();
        this.init();
    }

    public virtual void init()
    {
        if (MenuPanelController.I == null)
        {
            SceneManager.LoadSceneAsync("MenuScene", LoadSceneMode.Additive);
            // Subscribing right after starting the async load still works because the load
            // completes on a later frame.
            SceneManager.sceneLoaded += SceneManager_sceneLoaded;
        }
    }

    void SceneManager_sceneLoaded(Scene arg0, LoadSceneMode arg1)
    {
        if (arg0.name.Equals("MenuScene"))
        {
            // Unsubscribe first so later scene loads don't hide the menu again.
            SceneManager.sceneLoaded -= SceneManager_sceneLoaded;
            this.hideMenu();
        }
    }

    protected override void Start()
    {
        base.Start();
        this.hideMenuButton.gameObject.SetActive(false);
        sceneBorders.gameObject.SetActive(false);
    }

    public void showMenu()
    {
        MenuPanelController.I.gameObject.SetActive(true);
        sceneBorders.SetActive(true);
        this.hideMenuButton.gameObject.SetActive(true);

        var showMenuDuration = 0.6f;

        var seq = DOTween.Sequence();
        RectTransform canvasRT = this.rootContainer.GetComponentInParent<Canvas>().GetComponent<RectTransform>();
        seq.Insert(0, this.rootContainer.DOScale(new Vector3(0.65f, 0.65f, 1), showMenuDuration));
        // Example: a canvas 1080 wide moves the container's anchor X to 720 while it scales to
        // 0.65.
        seq.Insert(0, this.rootContainer.DOAnchorPosX(canvasRT.sizeDelta.x / 1.5f, showMenuDuration));

        seq.SetEase(Ease.InOutExpo);
        seq.Play();
    }

    public void hideMenu()
    {
        var seq = DOTween.Sequence();
        var hideMenuDuration = 0.6f;
        seq.Insert(0, this.rootContainer.DOScale(Vector3.one, hideMenuDuration));
        seq.Insert(0, this.rootContainer.DOAnchorPosX(0, hideMenuDuration));

        seq.SetEase(Ease.InOutExpo);
        // Appended after the parallel tweens, so the menu and borders are deactivated only once
        // the container is back in place.
        seq.AppendCallback(() =>
            {
                MenuPanelController.I.gameObject.SetActive(false);
                sceneBorders.SetActive(false);
                this.hideMenuButton.gameObject.SetActive(false);
            }
        );
        seq.Play();
    }

    public void didClickMenuButton()
    {
        this.showMenu();
    }

    /// <summary>
    /// Steps back one panel only when the active panel agrees and is not the first; at index 0 back
    /// does nothing.
    /// </summary>
    public override void backClicked()
    {
        if (this.activePanelController != null
            && this.activePanelController.shouldHandleBackButton()
            && this._activePanelIndex > 0)
        {
            this.showPanel(this._activePanelIndex - 1);
        }
    }
}
