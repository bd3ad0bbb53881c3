/*
 * Lets a UI element be dragged vertically and hands drag control between it and a partner mover.
 * Each drag step moves the RectTransform by the pointer's vertical delta and snaps it to minY or
 * maxY once it passes a 10-unit margin. updateEventTrigger then decides whether the partner gets a
 * drag trigger or this element loses its own.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class VerObjectMover : MonoBehaviour
{
    public int maxY;
    public int minY;
    public VerObjectMover triggerObjectMover;
    public bool isAllowToRemoveDrag = true;

    /// <summary>
    /// Expects a PointerEventData. With minY 800 and maxY 200, a drag landing at 815 snaps to 800
    /// and one landing at 185 snaps to 200. Landing at 805 or 195 is left as is.
    /// </summary>
    public void OnDrag(BaseEventData eventData)
    {
        PointerEventData data = eventData as PointerEventData;

        RectTransform rectTransform = GetComponent<RectTransform>();
        Vector3 position = rectTransform.position;
        position.y += data.delta.y;

        if (position.y > minY + 10)
        {
            position.y = minY;
        }
        else if (position.y < maxY - 10)
        {
            position.y = maxY;
        }

        rectTransform.position = position;

        updateEventTrigger();
    }

    /// <summary>
    /// Each call adds a new EventTrigger component. updateEventTrigger calls this only when the
    /// partner has none.
    /// </summary>
    public void addEventTrigger()
    {
        EventTrigger trigger = gameObject.AddComponent<EventTrigger>();

        EventTrigger.Entry entryDrag = new EventTrigger.Entry();
        entryDrag.eventID = EventTriggerType.Drag;
        entryDrag.callback.AddListener((data) => { OnDrag(data); });
        trigger.triggers.Add(entryDrag);

        Debug.Log("addEventTriger ScrollRect: " + GetComponent<ScrollRect>());
        if (GetComponent<ScrollRect>())
        {
            Debug.Log("addEventTriger");

            GetComponent<ScrollRect>().enabled = true;
        }
    }

    public void removeEventTrigger()
    {
        // Destroy takes effect at the end of the frame, so GetComponent<EventTrigger>() still
        // finds the component until then.
        Destroy(GetComponent<EventTrigger>());

        if (GetComponent<ScrollRect>())
        {
            GetComponent<ScrollRect>().enabled = false;
        }
    }

    /// <summary>
    /// Uses exact equality, so it reacts only when OnDrag snapped the position onto minY or maxY,
    /// or a drag landed on one exactly. triggerObjectMover must be assigned before this runs.
    /// </summary>
    public void updateEventTrigger()
    {
        RectTransform rectTransform = GetComponent<RectTransform>();
        Vector3 position = rectTransform.position;
        if (position.y == minY && triggerObjectMover.isAllowToRemoveDrag && triggerObjectMover.GetComponent<EventTrigger>() == null)
        {
            triggerObjectMover.addEventTrigger();
        }
        if (rectTransform.position.y == maxY && isAllowToRemoveDrag)
        {
            removeEventTrigger();
        }
    }
}
