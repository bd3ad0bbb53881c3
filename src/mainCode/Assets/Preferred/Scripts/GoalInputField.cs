/*
 * Wraps a Unity input field holding one numeric goal value. While the user types it restores the
 * normal text color and a solid underline, and it dims the underline when editing ends. Callers
 * use isInputInvalid to parse the text into value and check it against minVal and maxVal, then
 * showErrWithEmptyInput to paint the field red.
 */
using UnityEngine;
using UnityEngine.UI;
using AlreDex.Utils;

public class GoalInputField : MonoBehaviour
{
    public InputField InputField;
    public Image UnderLine;
    public Text InputText;

    public float minVal;
    public float maxVal;
    [HideInInspector]
    public float value;

    void Start()
    {
        InputField.onValueChanged.AddListener(delegate (string f) {
            if (UnderLine != null)
            {
                UnderLine.color = new Color(0, 0, 0);
            }
            InputText.color = new Color(74/255.0f,74/255.0f,74/255.0f);
        });
        InputField.onEndEdit.AddListener(delegate (string f) {
            if (UnderLine != null)
            {
                UnderLine.color = new Color(0, 0, 0, 0.3f);
            }
        });
    }

    public bool isInputInvalid()
    {
        // validate input
        if (InputText != null){
            // TryParse writes value even when it fails. If InputText is null, parsing is skipped
            // and the range test uses the old value. Example: with min 10 and max 120, the text
            // "130" parses but fails the range, so the method returns true.
            if (InputText.text.Length == 0 || !float.TryParse(InputText.text, out value))
            {
               return true;
            }
        }
        
        if (value < minVal || value > maxVal)
        {
            return true;
        }

        return false;
    }

    public void showErrWithEmptyInput()
    {
        if (InputText != null){
            InputText.color = Color.red;
        }
        if (UnderLine != null){
            UnderLine.color = Color.red;
        }
    }
}
