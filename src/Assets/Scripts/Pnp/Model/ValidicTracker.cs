/*
 * Describes a connectable tracker with its sync state, links, and lists of data kinds and platform
 * types. Two helpers map strings to the tracker-kind and platform enums without regard to case,
 * and both return the NULL member for anything unrecognized. logo_url returns the stored path
 * prefixed with a fixed host.
 */
using System;
using System.Collections.Generic;

public enum ValidicTrackerKind
{
    /// <summary>
    /// NULL is what getTrackerKindFromString returns for any unmatched string.
    /// </summary>
    NULL,
    Biometrics,
    Diabetes,
    Fitness,
    Nutrition,
    Routine,
    Sleep, // Sleep sessions
    Weight,
}

public enum ValidicPlatformType
{
    /// <summary>
    /// NULL is what getPlatformTypeFromString returns when no platform name matches.
    /// </summary>
    NULL,
    Android,
    Blackberry,
    iOS,
    Web,
    WindowsPhone,
}

public class ValidicTracker {
    public string name;
    public string subname;
    public string excerpt;
    public string extra_excerpt;
    private string _logo_url;
    public string download_link;
    public string refresh_url;
    public bool is_synced;
    public string sync_url;
    public string unsync_url;
    public DateTime first_sync;
    public DateTime last_sync;
    public bool is_validated_data_available;
    public List<ValidicTrackerKind> kind = new List<ValidicTrackerKind>();
    public List<ValidicPlatformType> platform_types = new List<ValidicPlatformType>();
    /// <summary>
    /// Unlike kind and platform_types, this list starts out null.
    /// </summary>
    public List<ValidicTrackerKind> validated_object_types;

    public string logo_url
    {
        // The stored value is appended to a fixed host, so an unset logo yields only the host.
        get { return "https://app.validic.com" + _logo_url; }
        set { _logo_url = value; }
    }

    public ValidicTrackerKind getTrackerKindFromString(string str)
    {
        // Lowercasing first makes the match case-insensitive, so "Fitness" and "FITNESS" both
        // return Fitness.
        string kind = str.ToLower();
        if (kind.Equals("biometrics")) return ValidicTrackerKind.Biometrics;
        if (kind.Equals("diabetes")) return ValidicTrackerKind.Diabetes;
        if (kind.Equals("fitness")) return ValidicTrackerKind.Fitness;
        if (kind.Equals("nutrition")) return ValidicTrackerKind.Nutrition;
        if (kind.Equals("routine")) return ValidicTrackerKind.Routine;
        if (kind.Equals("sleep")) return ValidicTrackerKind.Sleep;
        if (kind.Equals("weight")) return ValidicTrackerKind.Weight;

        return ValidicTrackerKind.NULL;
    }
    public ValidicPlatformType getPlatformTypeFromString(string str)
    {
        string typeString = str.ToLower();
        if (typeString.Equals("android")) return ValidicPlatformType.Android;
        if (typeString.Equals("blackberry")) return ValidicPlatformType.Blackberry;
        if (typeString.Equals("ios")) return ValidicPlatformType.iOS;
        if (typeString.Equals("web")) return ValidicPlatformType.Web;
        // The space is required here, so "Windows Phone" matches but "windowsphone" returns NULL.
        if (typeString.Equals("windows phone")) return ValidicPlatformType.WindowsPhone;
        return ValidicPlatformType.NULL;
    }
}
