/*
 * Validates a name field in two stages. The base input-field validation runs first. Only if it
 * passes is the value rejected for containing a digit or any of a fixed set of punctuation
 * characters, after which the base local check decides. The result always goes back through the
 * callback, with a localized error message on rejection.
 */
using System;
using UnityEngine;

public class RegisterNameController : RegisterInputFieldController
{

    public override void validate (RegisterBaseFieldController.ValidationCallback callback)
    {
        // Base failures are passed on unchanged, with the base's controller and message; the
        // string checks run only after the base passes.
        base.validate((controller, isValid, errMsg) =>{
            if (!isValid)
            {
                callback(controller, isValid, errMsg); return;
            }
            else
            {
                if (validateString())
                {
                    callback(this, true, null);
                }else
                {
                    callback(this, false, LocalizationManager.I.getVal("Not_Valid_Data"));
                }
            }

        });
    }

    private bool validateString()
    {
        var str = (getValue() as string);
        // Example: "Ann-Marie" passes both checks because the hyphen is not in the list, while
        // "Ann2" fails on the digit.
        if (includeDigit(str) || includeSpChar(str))
        {
            return false;
        }
        else
        {
            return base.localValidationSuccess();
        }
     
    }

    bool includeDigit(string theValue) {
        Debug.Log("includeDigit theValue: " + theValue);

        // Each character is parsed on its own, so any single character that double.TryParse
        // accepts counts as a digit.
        for ( int i = 0; i < theValue.Length; ++i ) {
            double trialDouble;
            if ( double.TryParse( theValue[i].ToString(), out trialDouble ) ) {
                return true;
            }
        }

    
        return false;
    }

    bool includeSpChar(string theValue)
    {
        if (theValue.Contains("/"))
        {
            return true;
        }
      
        if (theValue.Contains(":"))
        {
            return true;
        }
       
        if (theValue.Contains(";"))
        {
            return true;
        }

        if (theValue.Contains("("))
        {
            return true;
        }
        if (theValue.Contains(")"))
        {
            return true;
        }
       
        if (theValue.Contains("$"))
        {
            return true;
        }

        if (theValue.Contains("&"))
        {
            return true;
        }

        if (theValue.Contains("@"))
        {
            return true;
        }

        if (theValue.Contains("\""))
        {
            return true;
        }

        return false;
    }
}
