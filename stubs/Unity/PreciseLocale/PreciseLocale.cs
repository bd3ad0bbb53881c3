// Stand-in for the PreciseLocale plug-in: the device's language, given by the setting DEVICE_LANGUAGE (default "en").
using System;

public static class PreciseLocale
{
    public static string GetLanguageID()
    {
        string lang = Environment.GetEnvironmentVariable("DEVICE_LANGUAGE");
        return string.IsNullOrWhiteSpace(lang) ? "en" : lang.Trim();
    }
}
