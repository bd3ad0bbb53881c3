/*
 * Numeric input that accepts values within [min, max]. In Start, after the base reset, either
 * bound is replaced by a SystemConfigManager value when its SystemConfigValue is not NONE.
 * validate runs the inherited checks, lets an empty optional field pass, then parses the text and
 * reports a localized error formatted with the bound that was broken. getValue returns a float.
 */
using UnityEngine;
using UnityEngine.UI;

public class RegisterInputRangeController : RegisterInputFieldController
{
    public float min;
    public float max;
    public SystemConfigValue valueOverridingMin;
    public SystemConfigValue valueOverridingMax;
    public string tooSmallNumberErrorKey = "tooSmallNumberErrorFormat";
    public string tooLargeNumberErrorKey = "tooLargeNumberErrorFormat";

    protected override void Start ()
    {
        base.Start ();

        // The overrides happen in Start, so validation before Start uses the inspector bounds.
        if ( valueOverridingMax != SystemConfigValue.NONE ) {
            max = SystemConfigManager.I.getValue(valueOverridingMax);
        }

        if ( valueOverridingMin != SystemConfigValue.NONE ) {
            min = SystemConfigManager.I.getValue(valueOverridingMin);
        }

        Debug.Log("productCode" + SystemConfigManager.I.currentConfiguration.productCode + "MixPanelToken" + SystemConfigManager.I.currentConfiguration.MixPanelToken +
            "valueOverridingMaxWeight" + SystemConfigManager.I.currentConfiguration.AppMaxWeight);


    }

    public override void validate (RegisterBaseFieldController.ValidationCallback callback)
    {
        // The inherited checks see getValue's float, not the raw text: empty text becomes 0, and
        // "0" has length 1, so it passes minLength 1. A required empty field also gets through,
        // because the float is never null.
        base.validate((controller, isValid, errMsg) =>{
            if ( !isValid ) {
                if ( callback != null ) {
                    callback(controller, isValid, errMsg); 
                }
            } else{
            // A required empty field fails below, because parsing "" fails and reports
            // "numberFormatError".
            if ( !isRequired && inputField.text.Length == 0 ) {
                    if ( callback != null ) {
                        callback (this, true, null);
                    }
                } else {
				    float value;
				    if (float.TryParse (inputField.text, out value)) {
					    if (value < min) {
                            // An empty key falls back to the default format key, whose {0}
                            // receives min; for example, min 30 fills in "30".
                            string errorKey = string.IsNullOrEmpty(tooSmallNumberErrorKey) ? "tooSmallNumberErrorFormat"
                                : tooSmallNumberErrorKey;
						    if (callback != null) {
							    callback (this, false, 
								    string.Format (LocalizationManager.I.getVal (errorKey), min));
						    }
					    } else if (value > max) {
                            string errorKey = string.IsNullOrEmpty(tooLargeNumberErrorKey) ? "tooLargeNumberErrorFormat"
                                : tooLargeNumberErrorKey;
						    if (callback != null) {
							    callback (this, false,
                                    string.Format(LocalizationManager.I.getVal(errorKey), max));
						    }
					    } else {
						    callback (this, true, null);
					    }
				    } else if ( callback != null ){
					    callback (this, false, LocalizationManager.I.getVal ("numberFormatError"));
				    }
			    }
            }
        });


    }

    public override object getValue ()
    {
        string str = this.inputField.text;
        float value = 0;
        // TryParse leaves 0 on failure, so "abc" and "" both read as 0.
        float.TryParse (str, out value);
        return value;
    }

}
