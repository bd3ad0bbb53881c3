/*
 * Owns an ordered list of panels and runs one animated transition at a time between them. Awake
 * gives each panel this manager and hides it, and Start shows panel 0. showPanel merges the
 * leaving and entering panels' sequences into one, moves the onActionDone subscription to the new
 * panel and records the new index. A finished panel action advances to the next index, while the
 * back button or Escape steps to the previous one or unloads the scene from the first panel.
 * Subclasses hook the will-change, did-appear and did-disappear points.
 */
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class BaseSceneManager : MonoBehaviour
{
    public Button backButton;

    public List<BasePanelController> panelControllers;

    /// <summary>
    /// -1 means no panel is shown yet; only Awake and showPanel assign it.
    /// </summary>
    protected int _activePanelIndex;
    protected int activePanelIndex => _activePanelIndex;

    protected BasePanelController activePanelController
    {
        get
        {
            if (activePanelIndex >= 0 && activePanelIndex < panelControllers.Count)
            {
                return panelControllers[activePanelIndex];
            }
            return null;
        }
    }

    private Sequence panelTransiteSeq = null;

    protected virtual void Awake()
    {
        // -1 lets the first showPanel(0) pass the same-index check and take the branch with no
        // source panel.
        _activePanelIndex = -1;
        Screen.orientation = ScreenOrientation.AutoRotation;
        // Auto-rotation stays on, but only within portrait, because both landscape directions are
        // turned off.
        Screen.autorotateToLandscapeRight = Screen.autorotateToLandscapeLeft = false;

        foreach (BasePanelController panel in panelControllers)
        {
            panel.init(this);
            panel.gameObject.SetActive(false);
        }
    }

    protected virtual void Start()
    {
        showPanel(0);
    }

    public virtual void showPanel(int index)
    {
        try
        {
            // This also rejects advancing past the last panel and re-showing the current one; both
            // are logged and ignored.
            if (index == activePanelIndex || index < 0 || index >= panelControllers.Count)
            {
                Debug.Log("index is not within panel size");
                return;
            }

            if (panelTransiteSeq != null)
            {
                // Complete(true) jumps an unfinished transition to its end and runs its
                // OnComplete, so the old source panel is deactivated and its hooks run before the
                // new transition is built.
                panelTransiteSeq.Complete(true);
            }
            int fromIndex = activePanelIndex;
            int toIndex = index;

            panelTransiteSeq = DOTween.Sequence();

            BasePanelController targetPanel = panelControllers[index];

            if (activePanelIndex >= 0)
            {
                BasePanelController srcPanel = panelControllers[activePanelIndex];
                // Only the active panel stays subscribed, so an action from a panel that was left
                // cannot advance the flow.
                srcPanel.onActionDone -= onPanelActionDone;
                // Both sequences are inserted at time 0 so the leave and show animations run in
                // parallel.
                panelTransiteSeq.Insert(0, srcPanel.leavePanel(targetPanel, index > activePanelIndex));
                panelTransiteSeq.Insert(0, targetPanel.showPanel(srcPanel));
                panelTransiteSeq.OnComplete(() =>
                {
                    onPanelDidDisappear(srcPanel);
                    srcPanel.gameObject.SetActive(false);

                    onPanelDidAppear(targetPanel);
                    panelTransiteSeq = null;
                });
            }
            else
            {
                panelTransiteSeq.Append(targetPanel.showPanel(null)).OnComplete(() =>
                {
                    onPanelDidAppear(targetPanel);
                    panelTransiteSeq = null;
                });
            }

            
           
            // Activated before playing so the entering panel is visible throughout its animation.
            targetPanel.gameObject.SetActive(true);
            targetPanel.onActionDone += onPanelActionDone;
            // Subclasses can add tweens to seq here before it plays; activePanelIndex still holds
            // the old index at this point.
            onPanelWillChange(fromIndex, toIndex, panelTransiteSeq);

            panelTransiteSeq.Play();
            _activePanelIndex = index;
        }
        catch (System.Exception e)
        {
            // An exception thrown before the last step leaves _activePanelIndex at its old value.
            Debug.LogError("error occur: " + e.Message +", "+ e.StackTrace);
        }
    }

    protected virtual void onPanelWillChange(int fromIndex, int toIndex, Sequence seq)
    {

    }

    protected virtual void onPanelDidAppear(BasePanelController panelController)
    {

    }

    protected virtual void onPanelDidDisappear(BasePanelController panelController)
    {
        
    }

    protected virtual void onPanelActionDone()
    {
        Debug.Log("Panel Action Done. Showing next panel");
        showPanel(activePanelIndex + 1);
    }

    public virtual void backClicked()
    {
        backClicked(null);
    }

    /// <summary>
    /// On the first panel, or with none shown, a non-empty scene name unloads that scene; otherwise
    /// it steps back one panel if the active panel allows it. Escape passes null, so on the first
    /// panel it does nothing.
    /// </summary>
    public virtual void backClicked(string unloadScene = null)
    {
        Debug.Log("backClicked: " + _activePanelIndex);
        if (_activePanelIndex <= 0 && !string.IsNullOrEmpty(unloadScene))
        {
            SceneManager.UnloadSceneAsync(unloadScene);
        }
        else if (activePanelController != null && activePanelController.shouldHandleBackButton() && _activePanelIndex > 0)
        {
            showPanel(_activePanelIndex - 1);
        }
    }

    protected virtual void Update()
    {
        if (Input.GetKeyUp(KeyCode.Escape))
        {
            backClicked();
        }
    }

    protected virtual void OnDestroy()
    {
        foreach (BasePanelController item in panelControllers)
        {
            // Calls each panel's OnDestroy directly, in addition to Unity's own call on that
            // panel.
            item.OnDestroy();
        }
    }

    /// <summary>
    /// Matches the exact runtime type, not subclasses, and shows only the first match; if no panel
    /// matches, nothing happens.
    /// </summary>
    protected virtual void toPage(System.Type x)
    {
        foreach (BasePanelController item in panelControllers)
        {
            if (item.GetType() == x)
            {
                this.showPanel(panelControllers.IndexOf(item));
                return;
            }
        }
    }

}
