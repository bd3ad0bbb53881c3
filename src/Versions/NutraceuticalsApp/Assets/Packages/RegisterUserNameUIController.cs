/*
 * Validates a registration account field in stages that report through one callback: base field
 * validation, then a local string check, then a GET to the register host with the typed account,
 * where only a 200 status counts as valid.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using AlreDex;
using AlreDex.Utils;
using AlreDex.Model;

public class RegisterUserNameUIController : RegisterInputFieldController
{
public bool isEmail = false;
/// <summary>
/// A null value fails; any other string passes unless isEmail, which also requires '@', '.' and the
/// base local validation.
/// </summary>
bool validateString()
{
string s = getValue() as string;
bool valid = false;
if (s != null)
{
valid = true;
if (isEmail)
{
if (s.Contains("@") && s.Contains(".") && base.localValidationSuccess())
{
valid = true;
}
else
{
valid = false;
}
}
}
return valid;
}
public override void validate(ValidationCallback callback)
{
base.validate(delegate (RegisterBaseFieldController controller, bool isValid, string errMsg) {
if (!isValid)
{
callback(controller, isValid, errMsg);
}
else
{
if (!validateString())
{
callback(this, false, Singleton<LocalizationManager>.I.getVal("Not_Valid_Data"));
return;
}
Singleton<API>.I.getRequest((success, response) => {
try
{
BaseResponse r = JsonUtility.FromJson<BaseResponse>(response);
if (success)
{
if (r.statusCode == 200)
{
callback(this, true, null);
}
else
{
callback(this, false, Singleton<LocalizationManager>.I.getVal(r.statusMessage));
}
}
else
{
callback(this, false, Singleton<LocalizationManager>.I.getVal(r.statusMessage));
}
}
catch (Exception)
{
// If the response cannot be parsed as JSON, the raw response text becomes the localization key for
// the error.
callback(this, false, Singleton<LocalizationManager>.I.getVal(response));
}
}, "Account?account=" + inputField.text, APIHost.Register, null);
}
});
}
}
