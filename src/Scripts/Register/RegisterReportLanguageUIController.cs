/*
 * Extends the options field controller with a private selected-language field.
 */
using UnityEngine;
using AlreDex.Utils;

public class RegisterReportLanguageUIController : RegisterOptionsFieldController
{
    private AppLanguage selectedLanguage;
}
