/*
 * Confirmation input that passes only when the inherited input checks pass and its text exactly
 * matches referenceInputField's text; a mismatch reports the "emailNotMatch" text.
 */
using UnityEngine;
using UnityEngine.UI;

public class RegisterConfirmInputFieldController : RegisterInputFieldController
{
    public InputField referenceInputField;
    public override void validate (RegisterBaseFieldController.ValidationCallback callback)
    {
        base.validate((controller, isValid, errMsg) =>{
            if ( !isValid ) {
                callback(controller, isValid, errMsg); return;
            }else if (referenceInputField.text.Equals (inputField.text)) {
                callback (controller, true, null);
            } else {
                callback (controller, false, LocalizationManager.I.getVal ("emailNotMatch"));
            }
        });
    }

}
