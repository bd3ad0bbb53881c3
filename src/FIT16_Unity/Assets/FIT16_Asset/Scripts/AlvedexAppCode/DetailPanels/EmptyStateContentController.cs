/*
 * Fills an empty-state view by looking up the given title and description keys in the localization
 * manager; callers pass keys, not display text.
 */
using UnityEngine;
using UnityEngine.UI;
using AlreDex.Utils;

[RequireComponent(typeof(RectTransform))]
public class EmptyStateContentController : MonoBehaviour
{
    public Text titleText;
    public Text descriptionText;
    // Use this for initialization
    void Start ()
    {
	}
	
	// Update is called once per frame
	void Update ()
    {
	
	}

    public void updateUI(string titleStr, string descriptionStr)
    {
        titleText.text = Singleton<LocalizationManager>.I.getVal(titleStr);
        descriptionText.text = Singleton<LocalizationManager>.I.getVal(descriptionStr);
    }
}
