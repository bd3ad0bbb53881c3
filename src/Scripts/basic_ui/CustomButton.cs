/*
 * Button that shrinks while pressed and springs back on release, tweening the RectTransform scale
 * from the size it had at Start.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using DG.Tweening;
[RequireComponent(typeof(RectTransform))]
public class CustomButton : Button {
    private Vector3 originallocalScale = Vector3.one;
    
    public float touchScale = 0.9f;
    // Use this for initialization
    protected override void Start() {
        base.Start();
        // Cached here so press and release scale relative to the designed size; with touchScale
        // 0.9 a scale of 1 shrinks to 0.9.
        originallocalScale = transform.localScale;
    }

    public override void OnPointerDown(PointerEventData eventData) {
        
        base.OnPointerDown(eventData);

        {
            if (interactable)
                this.GetComponent<RectTransform>().DOScale(originallocalScale * touchScale, 0.1f);
        }
    }

    public override void OnPointerUp(PointerEventData eventData)
    {
        base.OnPointerUp(eventData);
        this.GetComponent<RectTransform>().DOScale(originallocalScale, 0.1f);
    }
}
