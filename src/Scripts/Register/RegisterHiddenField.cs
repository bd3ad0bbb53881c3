/*
 * Field that is never shown to the user: its value comes from the inspector or from setValue. When
 * isNumeric is set, getValue parses the value as a float.
 */
using UnityEngine;

public class RegisterHiddenField : RegisterBaseFieldController {
    public bool isNumeric;
    public string value;
    public override object getValue ()
    {
        if (isNumeric) {
            float number;
    
            if (float.TryParse(value, out number)==true) {
                return number;
            }else {
                // Unparsable text returns a boxed int 0, not a float.
                return 0;
            }
        }
        return value;
    }

    public override void setValue (object val)
    {
        // Null is stored as an empty string.
        this.value = (val != null) ? val.ToString() : string.Empty;
    }
}
