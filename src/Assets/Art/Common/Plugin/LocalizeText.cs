/*
 * Fills a UI Text with the localized string for key, framed by a prefix and a coloured suffix. The
 * text is rebuilt whenever the language changes or key is edited at runtime. Awake builds the text
 * and subscribes to the manager's event, Update polls key every frame, and OnDestroy unsubscribes.
 */
using AlreDex.Utils;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(UnityEngine.UI.Text))]
public class LocalizeText : MonoBehaviour {

    #region Public Variables
    public string key;
    public string prefix;
    public string suffix;
    public Color suffixColor;

    // please add it from the inspector
    public Color hightlightColor1; // select what color you want it to be
    public bool upperCase;
    #endregion

    #region Private Variables
    private string lastDisplayingKey;
    private Text theText;
    private bool updateUI;
    #endregion

    #region Events
    // Start is called before the first frame update
    private void Awake() {
        theText = gameObject.GetComponent<Text>();
        updateText();

        // add inneer event
        LocalizationManager.I.onLanguageChanged += this.onLanguageUpdated;

        // Recording key after the first build stops Update from rebuilding the same text on its
        // first frame.
        lastDisplayingKey = key;
    }

    private string ColorToHex(Color32 color)
    {
        // Emits RRGGBB only and drops alpha; for example, Color.red becomes FF0000.
        string hex = color.r.ToString("X2") + color.g.ToString("X2") + color.b.ToString("X2");
        return hex;
    }


    void OnDestroy()
    {
        if (LocalizationManager.I != null) {
            // remove out event
            LocalizationManager.I.onLanguageChanged -= this.onLanguageUpdated;
        }
    }


    private void onLanguageUpdated() {
        updateText();
    }
    #endregion

    #region Method
    private void updateText() {
        string result = string.Empty;
        // get localized string
        string theString = LocalizationManager.I.getVal(key);
        if (upperCase)
        {
            theString = theString.ToUpper();
        }

        // wrap localized string with color tag
        result = prefix + theString + "<color=#" + ColorToHex(suffixColor) + ">" + suffix + "</color>";

        // Square brackets anywhere in the prefix, string or suffix become highlight colour tags.
        // For example, "Tap [Go]" becomes "Tap <color=#...>Go</color>".
        result = result.Replace("[", "<color=#" + ColorToHex(hightlightColor1) + ">");
        result = result.Replace("]", "</color>");
        // For Chinese, spaces become non-breaking spaces so the Text component won't break lines
        // at them.
        if (LocalizationManager.I.currentLanguage == AppLanguage.SimplifiedChinese || LocalizationManager.I.currentLanguage == AppLanguage.TraditionalChinese) {
            result = result.Replace(" ", "\u00A0");
        }
        theText.text = result;
    }
      void Update() {
        // Lets key be changed from code or the inspector at runtime without calling updateText
        // directly.
        if (key != lastDisplayingKey) {
            lastDisplayingKey = key;
            updateText();
        }
    }
    #endregion this
}
