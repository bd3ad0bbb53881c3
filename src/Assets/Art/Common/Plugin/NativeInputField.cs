/*
 * Slides movingPanel vertically while an input is being edited. OnPointerDown tweens its anchored
 * y to this object's y read at Start, over 0.5 s, and endEdit tweens it back to its starting y.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using AlreDex.Utils;
using DG.Tweening;

public class NativeInputField : MonoBehaviour {
    private Vector3 originalMovingPanelPos;
    public RectTransform movingPanel;
    float moveOffset;

    // Start is called before the first frame update
    void Start() {
            moveOffset = this.GetComponent<RectTransform>().position.y;
            Debug.Log("object: " + this.ToString() + " moveOffset: " + moveOffset);


            // Saved before any move so that endEdit has a position to return to.
            originalMovingPanelPos = movingPanel.localPosition;

    }


    public void OnPointerDown() {

        Sequence mySequence = DOTween.Sequence();
        float moveDuration = 0.5f;
        mySequence.Insert(0f, movingPanel.GetComponent<RectTransform>().DOAnchorPosY(moveOffset, moveDuration));
        mySequence.Play();
    }

    public void endEdit() {
        Sequence mySequence = DOTween.Sequence();
        float moveDuration = 0.5f;
        mySequence.Insert(0f, movingPanel.GetComponent<RectTransform>().DOAnchorPosY(originalMovingPanelPos.y, moveDuration));
        mySequence.Play();
    }
}
