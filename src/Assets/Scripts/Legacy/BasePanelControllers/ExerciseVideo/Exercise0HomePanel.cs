/*
 * Opens the localized terms-of-service link from the exercise home panel.
 */
using UnityEngine;
using AlreDex.Utils;

public class Exercise0HomePanel : ExerciseBasePanel
{
    public void didClickTermsOfServiceButton(){
        Application.OpenURL(Singleton<LocalizationManager>.I.getVal("termsOfServiceURL"));
    }
}
