/*
 * Text field backed by a child InputField found in Awake. Validation chains onto the base required
 * check and then checks the text length against minLength and maxLength. A non-empty string that
 * fails this check also shows the error flag right away. fillParameter, run from the component's
 * context menu, wires the fields from the names of child objects.
 */
using UnityEngine;
using UnityEngine.UI;

public class RegisterInputFieldController : RegisterBaseFieldController
{
    [HideInInspector]
    public InputField inputField;
    public int maxLength = 1000;
    public int minLength = 1;

    protected override void Awake ()
    {
        base.Awake ();
        // GetComponentInChildren also searches this object itself. setValue repeats the lookup in
        // case it runs before Awake.
        inputField = GetComponentInChildren<InputField> ();
        if (inputField == null) {
            Debug.LogError ("InputField not found in children (" + this.gameObject.name + ")");
        }
    }

    public override void validate (RegisterBaseFieldController.ValidationCallback callback)
    {
        base.validate((controller, isValid, errMsg) =>{
            if ( !isValid ) {
                callback(controller, isValid, errMsg); return;
            }else {
                // The "Not_Valid_Data" message is passed even on success, so callers must check
                // isValid.
                callback(this, validateString(), LocalizationManager.I.getVal("Not_Valid_Data")); 
            }
        });

    }

    private bool validateString () {
         var str = (getValue () as string);
         if ( str == null ) {
             // Non-string values from subclasses are measured by their ToString; for example,
             // 72.5f becomes "72.5", length 4.
             str = getValue().ToString();
         }
        if (str != null) {
            // With the default minLength of 1, an empty string fails, but no error flag is shown
            // for it.
            if (str.Length > maxLength || str.Length < minLength) {
                if (!string.IsNullOrEmpty(str)) {
				    Debug.Log ("showing localValidationSuccess fail");
				    showErrorFlag (true, LocalizationManager.I.getVal ("Not_Valid_Data"));
                }
                return false;
			}
            return true;
        } else {
            return false;
        }
    }

    public override object getValue () {
        return inputField.text;
    }

    public override void setValue (object val)
    {
        if (inputField == null) {
            inputField = GetComponentInChildren<InputField> ();
        }
        // Null clears the text.
        inputField.text = (val != null) ? val.ToString() : string.Empty;
    }

    [ContextMenu("fillParameter")]
    public void fillParameter () {
        fieldName = this.gameObject.name;
        // Expects children named headline/wrongIndicator, underline and errMessage; if one is
        // missing, the chain throws.
        wrongIndicator = this.gameObject.transform.Find ("headline").Find ("wrongIndicator").gameObject;
        underline = this.gameObject.transform.Find ("underline").GetComponent<Image> ();
        errorMessageLabel = this.gameObject.transform.Find ("errMessage").GetComponent<Text> ();
    }
}
