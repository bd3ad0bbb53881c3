/*
 * Swaps a UI image's sprite to match the current app language, which it reads from a shared
 * localization manager. Start subscribes to the manager's language-changed event and applies the
 * sprite once, and OnDestroy unsubscribes. A language without its own case, or with no sprite
 * assigned, falls back to the english sprite.
 */
using AlreDex.Utils;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(UnityEngine.UI.Image))]
public class LocalizeImage : MonoBehaviour {
    #region Public Variables
    /// <summary>
    /// Assign one sprite per language in the inspector; english is both the default case and the
    /// fallback for any empty slot.
    /// </summary>
    public Sprite english;
    public Sprite TraditionalChinese;
    public Sprite SimplifiedChinese;

    public Sprite Arabic;
    public Sprite French;
    public Sprite German;
    public Sprite Hindi;
    public Sprite Italian;
    public Sprite Japanese;
    public Sprite Korean;

    public Sprite Malaysia;
    public Sprite Brazilian;
    public Sprite Portuguese;
    public Sprite Russian;
    public Sprite Spanish;
    public Sprite Thai;

    #endregion

    #region Private Variables
    private Image thisImage;
    #endregion

    #region Events
    /// <summary>
    /// Unsubscribing is skipped when the manager instance is absent, so teardown doesn't
    /// dereference a missing manager.
    /// </summary>
    void OnDestroy() {
        if (LocalizationManager.I != null) {
            // remove listener
            LocalizationManager.I.onLanguageChanged -= this.onLanguageUpdated;
        }
    }

    // Start is called before the first frame update
    void Start()    {
        // add listener
        LocalizationManager.I.onLanguageChanged += this.onLanguageUpdated;
        // component
        thisImage = GetComponent<Image>();

        // Applies the current language right away instead of waiting for a change event; thisImage
        // must already be set at this point.
        onLanguageUpdated();
    }
    #endregion this

    #region Methods
    /// <summary>
    /// Maps the manager's current language to its sprite field. Any language not listed falls
    /// through to default and uses english, including English itself.
    /// </summary>
    private void onLanguageUpdated() {
        switch (LocalizationManager.I.currentLanguage) {
            case AppLanguage.TraditionalChinese:
                changeLanguage(TraditionalChinese);
                break;

            case AppLanguage.SimplifiedChinese:
                changeLanguage(SimplifiedChinese);
                break;

            case AppLanguage.Arabic:
                changeLanguage(Arabic);
                break;

            case AppLanguage.French:
                changeLanguage(French);
                break;

            case AppLanguage.German:
                changeLanguage(German);
                break;

            case AppLanguage.Hindi:
                changeLanguage(Hindi);
                break;

            case AppLanguage.Italian:
                changeLanguage(Italian);
                break;

            case AppLanguage.Japanese:
                changeLanguage(Japanese);
                break;

            case AppLanguage.Korean:
                changeLanguage(Korean);
                break;

            case AppLanguage.Malaysia:
                changeLanguage(Malaysia);
                break;

            case AppLanguage.Brazilian:
                changeLanguage(Brazilian);
                break;

            case AppLanguage.Portuguese:
                changeLanguage(Portuguese);
                break;
            case AppLanguage.Russian:
                changeLanguage(Russian);
                break;

            case AppLanguage.Spanish:
                changeLanguage(Spanish);
                break;

            case AppLanguage.Thai:
                changeLanguage(Thai);
                break;

            default:
                changeLanguage(english);
                break;
        }
    }

    /// <summary>
    /// A null argument falls back to english. If english is also null, the image keeps whatever
    /// sprite it already had. For example, with Thai selected and no Thai sprite assigned, the
    /// english sprite shows.
    /// </summary>
    private void changeLanguage(Sprite imageInLanguage) {
        if (imageInLanguage != null) {
            thisImage.sprite = imageInLanguage;
        } else {
            if (english != null) {
                thisImage.sprite = english;
            }
        }
    }
    #endregion Methods
}
