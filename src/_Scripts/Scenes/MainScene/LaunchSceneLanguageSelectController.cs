/*
 * Lets the launch screen switch the app language among English, Traditional Chinese and Simplified
 * Chinese. Button slots 0, 1 and 2 map to those languages in that order, both for highlighting and
 * in changeLanguage, so langButtons needs at least three entries. changeLanguage sets the
 * language, reloads the localization file and shows the loading page. changeLanguageCallBack then
 * hides the loading page and highlights the chosen button, or shows an alert on failure.
 */
using AlreDex.Utils;
using TaldeDor;
using UnityEngine;
using UnityEngine.UI;

public class LaunchSceneLanguageSelectController : MonoBehaviour
{
    public Button[] langButtons;
    public GameObject langPopupPage;
    public GameObject loadingPage;
    public Text buttonText;
    public Color selectedColor;

    #region UIAction

    /// <summary>
    /// Tints only the current language's button and leaves the others as they start. A language
    /// outside the three leaves every button and the label unchanged.
    /// </summary>
    private void Start()
    {
        langPopupPage.SetActive(false);
        loadingPage.SetActive(false);
        if (Singleton<LocalizationManager>.I.currentLanguage == AppLanguage.English)
        {
            langButtons[0].image.color = selectedColor;
            buttonText.text = "En";
        }
        else if (Singleton<LocalizationManager>.I.currentLanguage == AppLanguage.TraditionalChinese)
        {
            langButtons[1].image.color = selectedColor;
            buttonText.text = "繁體";
        }
        else if (Singleton<LocalizationManager>.I.currentLanguage == AppLanguage.SimplifiedChinese)
        {
            langButtons[2].image.color = selectedColor;
            buttonText.text = "简体";
        }
    }

    public void showPopup()
    {
        langPopupPage.SetActive(true);
    }

    /// <summary>
    /// Any index other than 1 or 2 selects English, for example 0 or 5. The popup closes, and the
    /// loading page stays up until changeLanguageCallBack reports success.
    /// </summary>
    public void changeLanguage(int i)
    {
        if (i == 1)
        {
            Singleton<LocalizationManager>.I.currentLanguage = AppLanguage.TraditionalChinese;
            Singleton<LocalizationManager>.I.updateLocalizationFile(changeLanguageCallBack);
        }
        else if (i == 2)
        {
            Singleton<LocalizationManager>.I.currentLanguage = AppLanguage.SimplifiedChinese;
            Singleton<LocalizationManager>.I.updateLocalizationFile(changeLanguageCallBack);
        }
        else
        {
            Singleton<LocalizationManager>.I.currentLanguage = AppLanguage.English;
            Singleton<LocalizationManager>.I.updateLocalizationFile(changeLanguageCallBack);
        }
        langPopupPage.SetActive(false);
        loadingPage.SetActive(true);
    }

    public void dismiss()
    {
        langPopupPage.SetActive(false);
    }

    /// <summary>
    /// On success the other two buttons are reset to white, so only the chosen one stays
    /// highlighted. On failure the loading page stays visible and currentLanguage keeps the newly
    /// chosen value. The alert text is fixed English, and only its button label is localized.
    /// </summary>
    public void changeLanguageCallBack(bool success)
    {
        if (success)
        {
            loadingPage.SetActive(false);
            if (Singleton<LocalizationManager>.I.currentLanguage == AppLanguage.English)
            {
                langButtons[0].image.color = selectedColor;
                langButtons[1].image.color = Color.white;
                langButtons[2].image.color = Color.white;
                buttonText.text = "En";
            }
            else if (Singleton<LocalizationManager>.I.currentLanguage == AppLanguage.TraditionalChinese)
            {
                langButtons[1].image.color = selectedColor;
                langButtons[0].image.color = Color.white;
                langButtons[2].image.color = Color.white;
                buttonText.text = "繁體";
            }
            else if (Singleton<LocalizationManager>.I.currentLanguage == AppLanguage.SimplifiedChinese)
            {
                langButtons[2].image.color = selectedColor;
                langButtons[0].image.color = Color.white;
                langButtons[1].image.color = Color.white;
                buttonText.text = "简体";
            }
        }
        else
        {
            NativePlugin.I.showAlertDialog(string.Empty, "Sorry, something went wrong! Please restart the app and try again. Talk to us at care@support.example.", null,
                        Singleton<LocalizationManager>.I.getVal("confirm"), null);
        }
    }
    #endregion
}
