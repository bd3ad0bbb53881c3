/*
 * Applies one palette color, chosen by enum, to whichever Image, Text and Gradient2 components sit
 * on this object, in the editor too. OnEnable caches those components and then calls changeColor
 * with theColor.
 */
using UnityEngine;

[ExecuteInEditMode]
public class ColorTinter : MonoBehaviour {
    public ColorsUsed theColor;
    UnityEngine.UI.Image theImage;
    UnityEngine.UI.Text theText;
    UnityEngine.UI.Extensions.Gradient2 grad2;
    Color colorNow;
    void OnEnable() {
        try
        {
            theImage = this.GetComponent<UnityEngine.UI.Image>();
            
        }
        catch { } ;
        try
        {
            theText = this.GetComponent<UnityEngine.UI.Text>();
        }
        catch { };

        try {
            grad2 = this.GetComponent<UnityEngine.UI.Extensions.Gradient2>();
        

        }
        catch { };

        // changeColor never writes back to theColor, so each enable reapplies the inspector value
        // rather than the last color passed in.
        changeColor(theColor);
    }

    public void changeColor(ColorsUsed color) {
        colorNow = Colors.getColor(color);
        if (theImage != null) {

            theImage.color = colorNow;
        }
        if (theText != null) {
            theText.color = colorNow;
        }
        if (grad2 != null) {

            grad2.EffectGradient = new Gradient(){colorKeys = new [] {
            new GradientColorKey(colorNow, 0), new GradientColorKey(Color.white, 1)
        },
        };

        }
    
    }
}
