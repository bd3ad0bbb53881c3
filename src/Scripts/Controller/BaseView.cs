/*
 * Abstract base for UI views. Subclasses override the empty Unity lifecycle hooks and must
 * implement init to receive their panel controller. The helpers change one axis of a
 * RectTransform's anchored position.
 */
using UnityEngine;

public abstract class BaseView : MonoBehaviour
{
    protected virtual void Awake()
    {
    }

    protected virtual void Start()
    {
    }

    protected virtual void Update()
    {
    }

    public abstract void init(BasePanelController interactor);

    protected void setObjectX(GameObject obj, float x)
    {
        // anchoredPosition is a struct, so this reads a copy, changes one axis and writes the
        // whole value back. Changing temp alone would not move the object.
        Vector2 temp = obj.GetComponent<RectTransform>().anchoredPosition;
        temp.x = x;
        obj.GetComponent<RectTransform>().anchoredPosition = temp;
    }

    protected void setObjectY(GameObject obj, float y)
    {
        Vector2 temp = obj.GetComponent<RectTransform>().anchoredPosition;
        temp.y = y;
        obj.GetComponent<RectTransform>().anchoredPosition = temp;
    }

    protected void setObjectX(RectTransform obj, float x)
    {
        Vector2 temp = obj.anchoredPosition;
        temp.x = x;
        obj.anchoredPosition = temp;
    }

    protected void setObjectY(RectTransform obj, float y)
    {
        Vector2 temp = obj.anchoredPosition;
        temp.y = y;
        obj.anchoredPosition = temp;
    }
}
