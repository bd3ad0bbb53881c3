/*
 * Turns a step count into calories at 0.05 kcal per step, and into a count of this food at
 * kcalAssume kcal per unit. For example, 10,000 steps give 500 kcal, or 2 units at 250 kcal each.
 */
using UnityEngine;
using UnityEngine.UI;
using AlreDex.Utils;

public class ExerciseFood : MonoBehaviour {
    public Text unitCountText;
    public Text kcalCountText;
    public Image img;
    
    public string unitString;
    public float kcalAssume;

    public void updateText(double stepCount)
    {
        double kcal = stepCount * 0.05;
        double unit = kcal / kcalAssume;

        kcalCountText.text = kcal.ToString("#0.#") + " " + Singleton<LocalizationManager>.I.getVal("kcal").ToUpper();

        // The singular key is used only when kcalAssume is exactly 1; otherwise unitString + "S"
        // is looked up.
        if (kcalAssume == 1)
            unitCountText.text = string.Format(Singleton<LocalizationManager>.I.getVal(unitString), unit.ToString("#,##0.#"));
        else
            unitCountText.text = string.Format(Singleton<LocalizationManager>.I.getVal(unitString + "S"), unit.ToString("#,##0.#"));
    }
}
