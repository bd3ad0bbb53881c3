/*
 * Phone input that prefixes the typed number with "+" and the country code picked in a Dropdown,
 * looked up in a MobileCountryCodeList on that dropdown. validate does not use the inherited
 * chain: it checks whether the field is required and empty, and the length of the typed text only,
 * not of the combined string.
 */
using UnityEngine;
using UnityEngine.UI;

public class RegisterPhoneUIController : RegisterInputFieldController
{
    public Dropdown countryCode;

    public override object getValue () {
        try {
            var countryCodeList = countryCode.GetComponent<MobileCountryCodeList>();
            // For example, code 44 and text "7700" give "+44 7700"; empty text gives "+44" after
            // Trim.
            return ("+" + countryCodeList.codes [countryCode.value].value + " " + base.getValue ()).Trim ();
        } catch {
            // Any exception, such as a missing list or an index out of range, returns this fixed
            // text instead of throwing.
            return "get value error";
        }
    }
    public override bool localValidationSuccess () {
        // The typed text is checked because the prefixed value is never empty.
        if (string.IsNullOrEmpty(base.getValue() as string) && isRequired) {
            return false;
        }

        return base.localValidationSuccess ();
    }

    public override void validate (RegisterBaseFieldController.ValidationCallback callback)
    {
        Debug.Log("phone value: " + base.getValue().ToString());
        if (string.IsNullOrEmpty(base.getValue() as string) && isRequired){
            callback (this, false, LocalizationManager.I.getVal ("cannotBeEmpty"));
            return;
        }
    
        // Length limits apply to the typed number only. With the default minLength of 1, an empty
        // optional field also fails here.
        if ((base.getValue() as string).Length > maxLength || (base.getValue() as string).Length < minLength )
		{
			callback (this, false, LocalizationManager.I.getVal ("Not_Valid_Data"));
			return;
		}
        callback (this, true, null);
    }

    [ContextMenu("fillParameter")]
    public void fillParameter () {
        fieldName = this.gameObject.name;
        wrongIndicator = this.gameObject.transform.Find ("headline").Find ("wrongIndicator").gameObject;
        underline = this.gameObject.transform.Find ("underline").GetComponent<Image> ();
        errorMessageLabel = this.gameObject.transform.Find ("errMessage").GetComponent<Text> ();
    }
}
