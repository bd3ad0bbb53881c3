/*
 * Takes a barcode split across three input boxes and moves focus between them as each box fills or
 * empties. When validating, the code first runs the inherited local check. Only if that passes
 * does it ask the Register API whether the joined code is a valid collection kit for the current
 * product code. The result is reported through the supplied callback.
 */
using UnityEngine;
using UnityEngine.UI;
using AlreDex;
using AlreDex.Utils;
using AlreDex.Model;
using BestHTTP.Authentication;

public class RegisterBarcodeUIController : RegisterInputFieldController
{
    public InputField barcode1;
    public InputField barcode2;
    public InputField barcode3;

    protected override void Awake()
    {
        base.Awake();

        // Focus advances only when the first box reaches exactly 4 characters, so typing straight
        // through "1234" jumps to the second box.
        barcode1.onValueChanged.AddListener(delegate (string str) {
            if (str.Length == 4)
            {
                barcode2.ActivateInputField();
            }
        });

        barcode2.onValueChanged.AddListener(delegate (string str) {
            if (str.Length == 4)
            {
                barcode3.ActivateInputField();
            }
            else if (str.Length == 0)
            {
                barcode1.ActivateInputField();
            }
        });

        barcode3.onValueChanged.AddListener(delegate (string str) {
            if (str.Length == 4)
            {
                // A full last box drops focus, because there is no next box to move to.
                barcode3.DeactivateInputField();
            }
            else if (str.Length == 0)
            {
                barcode2.ActivateInputField();
            }
        });
    }

    public override bool localValidationSuccess()
    {
        // This only requires each box to be non-empty, not 4 characters long. The raw text is
        // tested, so a box holding only spaces passes here but adds nothing to getValue.
        return barcode1.text.Length > 0 && barcode2.text.Length > 0 && barcode3.text.Length > 0;
    }

    public override void validate(ValidationCallback callback)
    {
        // The base check runs first. The server is contacted only when it reports the input as
        // valid. Otherwise its result is passed on unchanged.
        base.validate((controller,isValid, errMsg)=> {
            if (isValid)
            {
                // For parts "1234", "5678" and "9012", the kit parameter is "123456789012",
                // followed by the configured product code.
                string url = "CollectionKit?kit=" + getValue() + "&product=" + Singleton<SystemConfigManager>.I.currentConfiguration.productCode;
                Singleton<API>.I.getRequest((bool success,string response)=> {
                    if (success)
                    {
                        try
                        {
                            BaseResponse respObj = JsonUtility.FromJson<BaseResponse>(response);
                            // A successful request is not enough on its own; the response body
                            // must also carry statusCode 200 for the kit to be accepted.
                            if (respObj.statusCode == 200)
                            {
                                callback(this, true, null);
                            }
                            else
                            {
                                callback(this, false, Singleton<LocalizationManager>.I.getVal("Collection_Kit_Invalid"));
                            }
                        }
                        catch (System.Exception e)
                        {
                            callback(this, false, Singleton<LocalizationManager>.I.getVal(e.Message));
                        }
                    }
                    else
                    {
                        // A failed request reports the same localized invalid-kit message as a kit
                        // the server rejects.
                        callback(this, false, Singleton<LocalizationManager>.I.getVal("Collection_Kit_Invalid"));
                    }
                    
                }, url, APIHost.Register, null);
            }
            else
            {
                callback(this, isValid, errMsg);
            }
           
        
        });
    }

    public override object getValue()
    {
        // Each part is trimmed before joining, so surrounding spaces never reach the request.
        return barcode1.text.Trim() + barcode2.text.Trim() + barcode3.text.Trim();
    }
}
