/*
 * Snaps a vertical ScrollRect so that one child of its content lines up in y with the references
 * transform. Start waits one frame and then jumps to defaultSelectedItemIndex. Releasing a drag
 * picks the child nearest the reference after a velocity-based look-ahead and tweens to it.
 * Touching the list stops any running tween, and selectingIndex records the chosen child.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using DG.Tweening;

[RequireComponent(typeof(ScrollRect))]
public class SnapItemToSelection : MonoBehaviour, IEndDragHandler, IPointerDownHandler
{

    public int defaultSelectedItemIndex;
    public RectTransform references;
    private ScrollRect scrollRect;
    private RectTransform content;
    private float lastDragTime;
    private Tweener tweener;
    public int selectingIndex;
    private bool isInit;

    IEnumerator Start()
    {
        // Setup waits until the end of the first frame, so child positions are read after that
        // frame has been laid out.
        yield return new WaitForEndOfFrame();
        init();
        Debug.Log(gameObject.name + " child cnt: " + content.childCount + ": " + defaultSelectedItemIndex);
        if (defaultSelectedItemIndex >= 0 && defaultSelectedItemIndex < content.childCount)
        {
            snapeTo(content.GetChild(defaultSelectedItemIndex).GetComponent<RectTransform>(), false);
            selectingIndex = defaultSelectedItemIndex;
        }
    }

    void init()
    {
        if (!isInit)
        {
            scrollRect = GetComponent<ScrollRect>();
            // With inertia off the content does not drift after release, so the snap tween is the
            // only movement.
            scrollRect.inertia = false;
            content = scrollRect.content.GetComponent<RectTransform>();
            isInit = true;
        }
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        if (tweener != null)
        {
            if (tweener.IsPlaying())
            {
                tweener.Kill();
            }
            tweener = null;
        }
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        float inertiaFactor = 0.1f;
        // The last frame's drag delta becomes a per-second speed. For example, 10 px over 0.02 s
        // gives 500, so offset is 50 px, and each child is judged as if it sat 50 px further
        // along.
        float velocity = eventData.delta.y / Time.deltaTime;
        float offset = inertiaFactor * velocity;
        RectTransform nearest = null;
        float minDistance = float.MaxValue;
        int nearestIndex = -1;
        for (int i = 0; i < content.childCount; i++)
        {
            RectTransform child = content.GetChild(i).GetComponent<RectTransform>();
            float distance = Mathf.Abs(child.position.y + offset - references.position.y);
            if (distance < minDistance)
            {
                minDistance = distance;
                nearest = child;
                nearestIndex = i;
            }
        }
        selectingIndex = nearestIndex;
        snapeTo(nearest, true);
    }

    public void selectItemWithIndex(int index, bool animated)
    {
        if (tweener != null)
        {
            if (tweener.IsPlaying())
            {
                tweener.Kill();
            }
            tweener = null;
        }
        init();
        if (index >= 0 && index < content.childCount)
        {
            snapeTo(content.GetChild(index).GetComponent<RectTransform>(), animated);
            selectingIndex = index;
        }
    }

    void snapeTo(RectTransform target, bool animated)
    {
        // Moving content by diff brings the target's y onto the reference, and every child shifts
        // by the same amount.
        float diff = references.position.y - target.position.y;
        if (animated)
        {
            // The tween is kept so that OnPointerDown or selectItemWithIndex can kill it.
            tweener = content.DOMoveY(content.position.y + diff, 0.3f).SetEase(Ease.OutExpo);
        }
        else
        {
            Vector3 pos = content.position;
            pos.y = content.position.y + diff;
            content.position = pos;
        }
    }
}
