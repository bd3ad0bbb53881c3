/*
 * Holds the palette as static colors built from 0–255 channel values divided by 255, and getColor
 * maps each ColorsUsed value to one of them. The fields are writable statics, so reassigning one
 * changes what every later getColor call returns.
 */
using UnityEngine;

public class Colors {

    public static Color hScore = new Color(86f / 255f, 171f / 255f, 47f / 255f);//86ab2f
    /// <summary>
    /// Alpha 100/255 makes this about 39% opaque, while the three-argument colors here default to
    /// alpha 1.
    /// </summary>
    public static Color hScoreUnfilled = new Color(122f / 255f, 197f / 255f, 188f / 255f, 100f/255);

    public static Color food = new Color(232f / 255f, 116f / 255f, 97f / 255f);//e87461
    public static Color exercise = new Color(66f / 255f, 149f / 255f, 231f / 255f);//4295e7
    public static Color weight = new Color(226f / 255f, 190f / 255f, 41f / 255f);//e2be29
    public static Color learn = new Color(25f / 255f, 202f / 255f, 169f / 255f);//19caa9

    public static Color disabledGray = new Color( 209f / 255f,211f/255f, 212f / 255f,1f);

    public static Color grayText = new Color(77f/255,77f/255,77f/255);

    public static Color vLightGreyBG = new Color(246f / 255f, 246f / 255f, 246f / 255f);
    public static Color getColor(ColorsUsed theColor) {
        // Starts as all-zero, transparent black, which is what an unmapped value returns after the
        // error is logged.
        Color toReturn = new Color();
        switch (theColor) {
            case ColorsUsed.hScore:
                toReturn = Colors.hScore;
                break;
            case ColorsUsed.hScoreUnfilled:
                toReturn = Colors.hScoreUnfilled;
                break;
            case ColorsUsed.food:
                toReturn = Colors.food;
                break;
            case ColorsUsed.exercise:
                toReturn = Colors.exercise;
                break;
            case ColorsUsed.weight:
                toReturn = Colors.weight;
                break;
            case ColorsUsed.learn:
                toReturn = Colors.learn;
                break;
            
            case ColorsUsed.disabledGray:
                toReturn = Colors.disabledGray;
                break;
            case ColorsUsed.grayText:
                toReturn = Colors.grayText;
                break;
            // white comes from Unity's built-in Color.white, not from a field here.
            case ColorsUsed.white:
                toReturn = Color.white;
                break;
            case ColorsUsed.vLightGrey:
                toReturn = Colors.vLightGreyBG;
                break;
            default:
                Debug.LogError(" color not defined!!");
                break;
                
        }
        return toReturn;
    }


}
