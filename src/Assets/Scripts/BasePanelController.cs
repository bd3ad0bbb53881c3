/*
 * A base class for panels driven by BaseSceneManager. The manager calls init once, then asks each
 * panel for DOTween sequences through showPanel and leavePanel and plays them together as one
 * transition. A panel raises onActionDone through fireOnActionDoneEvent to tell the manager it has
 * finished. The remaining helpers set anchored positions and alpha values, and they place objects
 * just off-screen using the parent canvas width.
 */
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using AlreDex.Utils;

public abstract class BasePanelController : MonoBehaviour
{
    /// <summary>
    /// Set by init; subclasses read it through ControllingSceneManager.
    /// </summary>
    private BaseSceneManager _sceneManager;

    private RectTransform canvas;

    protected BaseSceneManager ControllingSceneManager => _sceneManager;

    /// <summary>
    /// The parent canvas's RectTransform is looked up once and cached, and canvasHeight shares the
    /// same cache.
    /// </summary>
    public float canvasWidth
    {
        get
        {
            if (canvas == null)
            {
                canvas = GetComponentInParent<Canvas>().GetComponent<RectTransform>();
            }
            return canvas != null ? canvas.rect.width : 0;
        }
    }

    public float canvasHeight
    {
        get
        {
            if (canvas == null)
            {
                canvas = GetComponentInParent<Canvas>().GetComponent<RectTransform>();
            }
            return canvas != null ? canvas.rect.height : 0;
        }
    }

    public virtual void init(BaseSceneManager manager)
    {
        _sceneManager = manager;
    }

    /// <summary>
    /// Fetches the RectTransform twice per call; the RectTransform overloads below avoid that
    /// lookup.
    /// </summary>
    protected void setObjectX(GameObject obj, float x)
    {
        Vector2 pos = obj.GetComponent<RectTransform>().anchoredPosition;
        pos.x = x;
        obj.GetComponent<RectTransform>().anchoredPosition = pos;
    }

    protected void setObjectY(GameObject obj, float y)
    {
        Vector2 pos = obj.GetComponent<RectTransform>().anchoredPosition;
        pos.y = y;
        obj.GetComponent<RectTransform>().anchoredPosition = pos;
    }

    protected void setObjectX(RectTransform obj, float x)
    {
        Vector2 pos = obj.anchoredPosition;
        pos.x = x;
        obj.anchoredPosition = pos;
    }

    protected void setObjectY(RectTransform obj, float y)
    {
        Vector2 pos = obj.anchoredPosition;
        pos.y = y;
        obj.anchoredPosition = pos;
    }

    /// <summary>
    /// fromPanel is null on the very first panel shown; the returned sequence starts at time 0
    /// alongside the leaving panel's sequence.
    /// </summary>
    public abstract Sequence showPanel(BasePanelController fromPanel);

    /// <summary>
    /// isForward is true when the target panel sits at a higher index than this one.
    /// </summary>
    public abstract Sequence leavePanel(BasePanelController toPanel, bool isForward);

    public event System.Action onActionDone;

    public void setAlpha(CanvasGroup t, float alpha)
    {
        t.alpha = alpha;
    }

    public void setAlpha(UnityEngine.UI.Text t, float alpha)
    {
        var c = t.color;
        c.a = alpha;
        t.color = c;
    }

    public void setAlpha(UnityEngine.UI.Image i, float alpha)
    {
        var c = i.color;
        c.a = alpha;
        i.color = c;
    }

    public void setAlpha(UnityEngine.UI.RawImage i, float alpha)
    {
        var c = i.color;
        c.a = alpha;
        i.color = c;
    }

    /// <summary>
    /// The manager subscribes only while this panel is active, and its default handler moves to the
    /// next panel.
    /// </summary>
    protected void fireOnActionDoneEvent()
    {
        if (onActionDone != null)
        {
            onActionDone();
        }
    }

    protected virtual void Awake()
    {

    }

    protected virtual void Start()
    {

    }

    protected virtual void Update()
    {

    }

    /// <summary>
    /// Returning false makes the manager ignore back navigation while this panel is active.
    /// </summary>
    public virtual bool shouldHandleBackButton()
    {
        return true;
    }

    /// <summary>
    /// x = -canvasWidth puts each object one canvas width to the left; e.g. with a 1080-wide canvas
    /// every object goes to -1080.
    /// </summary>
    protected void resetObjectsToLeft(List<GameObject> objs)
    {
        foreach (GameObject progressObj in objs)
        {
            setObjectX(progressObj, -canvasWidth);
        }
    }

    protected void resetObjectsToRight(List<GameObject> objs)
    {
        foreach (GameObject progressObj in objs)
        {
            setObjectX(progressObj, canvasWidth);
        }
    }

    protected void resetObjectToLeft(GameObject obj)
    {
        setObjectX(obj, -canvasWidth);
    }

    protected void resetObjectToRight(GameObject obj)
    {
        setObjectX(obj, canvasWidth);
    }

    /// <summary>
    /// Each object's tween is appended, so the objects slide one after another: three objects at
    /// 0.35 s take 1.05 s in total.
    /// </summary>
    protected Sequence horizontalOrderedSlidingAnimation(List<GameObject> objs, float toX, float duration)
    {
        Sequence seq = DOTween.Sequence();

        foreach (GameObject progressObj in objs)
        {
            Sequence itemSeq = DOTween.Sequence();
            itemSeq.Insert(0, progressObj.GetComponent<RectTransform>().DOAnchorPosX(toX, duration));
            seq.Append(itemSeq);
        }

        return seq;
    }

    /// <summary>
    /// Public because BaseSceneManager.OnDestroy calls it on every panel, and Unity also calls it
    /// when the panel itself is destroyed, so an override can run more than once.
    /// </summary>
    public virtual void OnDestroy()
    {

    }
}
