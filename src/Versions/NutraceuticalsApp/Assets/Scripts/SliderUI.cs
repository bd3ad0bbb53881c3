/*
 * Shows the localized text for the slider's current whole-number value, using that value as an
 * index into optionKeyList, and starts with the first key's text.
 */
using UnityEngine;
using AlreDex.Utils;
using UnityEngine.UI;
using System.Collections.Generic;

[RequireComponent(typeof(Slider))]
public class SliderUI : MonoBehaviour
{

private Slider slider;
public Text description;
public List<string> optionKeyList;
void Start ()
{
	slider = GetComponent<Slider> ();
	slider.onValueChanged.AddListener (delegate(float f) {
	    // Values past the end of the key list leave the text unchanged.
	    if (optionKeyList.Count > slider.value)
	    {
		    description.text = Singleton<LocalizationManager>.I.getVal (optionKeyList [(int)slider.value]);
	    }
	});
	if (optionKeyList.Count > 0)
	{
		description.text = Singleton<LocalizationManager>.I.getVal (optionKeyList [0]);
	}
}

}
