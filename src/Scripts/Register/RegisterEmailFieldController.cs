/*
 * Email field that runs the inherited input validation but lets validateString alone decide the
 * result: the text must contain "@" and "." and be non-empty.
 */
using UnityEngine;

public class RegisterEmailFieldController : RegisterInputFieldController
{
    private bool validateString () {
        var str = (getValue () as string);
        if (str == null) {
            return false;
        } else if (str.Contains ("@") && str.Contains (".") && base.localValidationSuccess ()) {
            return true;
        }
        return false;
    }


  
    public override void validate (RegisterBaseFieldController.ValidationCallback callback)
    {
        base.validate((controller, isValid, errMsg) =>{
            // The inherited verdict is ignored, but its message is reused, for example
            // "cannotBeEmpty" for a blank required field.
            if ( !validateString() ) {
                callback(controller, false, errMsg); return;
            } else {
                callback (controller, true, null);
            }
        });
    
  
    }

}
