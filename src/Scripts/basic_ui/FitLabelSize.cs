/*
 * Caps a content-fitted label's width at maxWidth and then recomputes its height.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(ContentSizeFitter))]
public class FitLabelSize : MonoBehaviour {

    public float maxWidth;
	// Use this for initialization
	void Start () {
        checkWidth();
	}


    [UnityEngine.ContextMenu("checkWidth")]
    public void checkWidth() {
        LayoutRebuilder.ForceRebuildLayoutImmediate(this.GetComponent<RectTransform>());
        var fitter = this.GetComponent<ContentSizeFitter>();
        if (fitter != null) {
            // Stops the fitter driving width, so the clamp below is not overwritten.
            fitter.horizontalFit = ContentSizeFitter.FitMode.Unconstrained;
            
        }
        var rt = this.GetComponent<RectTransform>();
        if (rt != null) {
            if (rt.rect.width > maxWidth && maxWidth>0)
            {
                var temp = rt.sizeDelta;
                temp.x = maxWidth;
                rt.sizeDelta = temp;

                // Recomputes height for the narrower width; e.g. a label 600 wide with maxWidth
                // 400 becomes 400, while a maxWidth of 0 or less leaves the width alone.
                fitter.SetLayoutVertical();
                Debug.Log("set max size");
            }
        }

    }
}
