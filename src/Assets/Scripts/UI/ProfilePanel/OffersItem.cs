/*
 * List entry for one offer: on Start it sets its photo and fills the title and short sale texts
 * from localization keys.
 */
using DG.Tweening;
using AlreDex.Utils;
using UnityEngine;
using UnityEngine.UI;

public class OffersItem : MonoBehaviour {
    [Space(20)]
    public Image image;
    public Sprite photo;
	public Text titleText;
    public string titleKey;
	public Text saleText;
    public string shortSaleKey;

    public string[] saleKeys;
    public string descriptionKey;
    public string websiteKey;
    public string[] redeemStepsKeys;

    /// <summary>
    /// Runs once before the first frame, so changing the keys later does not refresh the texts.
    /// </summary>
    void Start()
    {
        image.sprite = photo;
        titleText.text = Singleton<LocalizationManager>.I.getVal(titleKey);
        saleText.text = Singleton<LocalizationManager>.I.getVal(shortSaleKey);
    }

}
