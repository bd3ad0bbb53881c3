/*
 * Fills a Text with rich text built from a localized value, rebuilding when the language changes
 * or the key field is edited. Square brackets mark highlighted spans and a {0} placeholder
 * receives the user's first name.
 */
using UnityEngine;
using AlreDex.Utils;
using UnityEngine.UI;


[RequireComponent(typeof(Text))]
public class LocalizedTextWithFirstName : MonoBehaviour {    
    public string key;
    public string prefix;
    public string suffix;
    public Color suffixColor;    
    public Color hightlightColor1;
    private string lastDisplayingKey;
    Text theText;
    public bool upperCase;

    bool updateUI = false;
	void Awake()
    {
        theText = this.gameObject.GetComponent<Text>();
        updateText();
        // The text is built once before subscribing; OnDestroy removes the handler only while the
        // manager still exists.
        Singleton<LocalizationManager>.I.onLanguageChanged += onLanguageUpdated;
        lastDisplayingKey = key;
    }   
  

    string ColorToHex(Color32 color)
    {
        // Alpha is dropped: a color of (255, 128, 0) gives FF8000.
        string hex = color.r.ToString("X2") + color.g.ToString("X2") + color.b.ToString("X2");
        return hex;
    }

    void OnDestroy() {
        if (null != Singleton<LocalizationManager>.I)
            Singleton<LocalizationManager>.I.onLanguageChanged -= onLanguageUpdated;
    }

    void onLanguageUpdated() {    
        this.updateText();
    }

    void updateText() {
        string displayText = string.Empty;
        string localText = Singleton<LocalizationManager>.I.getVal(key);
        if (upperCase) {
            localText = localText.ToUpper();
        }
        displayText = prefix + localText + "<color=#"+ColorToHex(suffixColor)+">"+suffix+"</color>";
        // Applies to the whole string, prefix and suffix included; e.g. "Hi [{0}]" becomes "Hi
        // <color=#...>{0}</color>" before the name is substituted.
        displayText = displayText.Replace("[", "<color=#" + ColorToHex(hightlightColor1)+">");
        displayText = displayText.Replace("]", "</color>");
        displayText = string.Format(displayText, User.I.firstname);
        theText.text = displayText;
    }
    void Update()
    {
        if (key != lastDisplayingKey)
        {
            lastDisplayingKey = key;
            updateText();
        }

    }
}
