/*
 * Picks the app language once from a saved preference or the device locale, downloads a key=value
 * text file for it, and serves lookups from the parsed table. Init resolves currentLanguage,
 * checking it against supportingLanguage and falling back to defaultLanguage.
 * updateLocalizationFile calls Init, then requests the file. On success, parseLocalizationString
 * rebuilds textMapping under a lock, saves the language to PlayerPrefs and raises
 * onLanguageChanged before the caller's callback runs. getVal reads that table, and getCultureInfo
 * maps each language to a .NET culture.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using UnityEngine;
using AlreDex;
using AlreDex.Utils;

public class LocalizationManager : Singleton<LocalizationManager>
{ 
	public List<AppLanguage> supportingLanguage = new List<AppLanguage>();
    /// <summary>
    /// Keys are stored trimmed and lowercased, and values have each literal backslash-n turned into
    /// a real newline; only parseLocalizationString fills this table.
    /// </summary>
    private Dictionary<string, string> textMapping = new Dictionary<string, string>();

    /// <summary>
    /// Keeps preference and locale detection to a single run, even though the public
    /// updateLocalizationFile calls Init on every request.
    /// </summary>
    private bool didInit = false;
    public AppLanguage defaultLanguage;
    [Space(10)]
    [Header("Update it to change language (must be in supported language)")]
    public AppLanguage currentLanguage;
    /// <summary>
    /// Set only after a parse finishes, so it names the language of the table currently held.
    /// </summary>
    private AppLanguage loadedLanguage;

    public event Action onLanguageChanged;
    public CultureInfo currentCulture
    {
        get
        {
            // Recomputed on every read, and for most languages that means scanning every specific
            // culture.
            return getCultureInfo(this.currentLanguage);
        }
    }

    protected override void Init()
    {
        base.Init();

        if (!this.didInit)
        {
            this.didInit = true;

            // init language base on system language
            string currentLanguageStr = PlayerPrefs.GetString("language", "none");

            // "none" is the fallback given to GetString, so it means no language has been saved
            // yet.
            if (currentLanguageStr.Equals("none"))
            {
                AppLanguage language = getLanguageFromSystem();

                // For example, a Thai device with Thai missing from supportingLanguage resolves to
                // defaultLanguage here.
                if (!this.supportingLanguage.Contains(language))
                {
                    language = this.defaultLanguage;
                }

                currentLanguageStr = language.ToString();
            }

            try
            {
                // The parse ignores case, and a saved string naming no enum member throws into the
                // catch below.
                this.currentLanguage = (AppLanguage)Enum.Parse(typeof(AppLanguage), currentLanguageStr, true);

                bool supported = false;

                // A saved preference skips the check above, so support is checked again here for
                // both paths.
                foreach (AppLanguage lang in this.supportingLanguage)
                {
                    if(lang == this.currentLanguage)
                        supported = true;
                }

                if (!supported)
                {
                    this.currentLanguage = this.defaultLanguage;
                }
            }
            catch (Exception e)
            {
                UnityEngine.Debug.LogError("'"+ this.currentLanguage +"' not found in Language enum. set to english (" + e.Message + ")" );
                this.currentLanguage = this.defaultLanguage;
            }
        }
    }

	public void updateLocalizationFile(Action<bool> callback)
	{
		// Calling Init first ensures currentLanguage is resolved before it is put into the
		// request, even if the singleton has not initialized yet.
		this.Init ();

        this.updateLocalizationFile(this.currentLanguage, callback);
	}

    private void updateLocalizationFile(AppLanguage language, Action<bool> callback)
    {
        try
        {
            // The table is replaced only on success, but the callback gets the flag either way,
            // and it runs after parsing so callers see the new text.
            API.I.getRequest(delegate (bool success, string response) {
                if (success)
                {
                    this.parseLocalizationString(language, response);
                }

                if (callback != null) 
                {
                    callback (success);
                }

            }, string.Format("localizationContent?language={0}&bundleId={1}", this.currentLanguage.ToString().ToLower(), Application.identifier), APIHost.Skytree);
        }
        catch (Exception e)
        {
            AlreDex.Logger.Log(e.Message + ", " + e.StackTrace, AlreDex.LogLevel.Error);
        }
    }

	private void parseLocalizationString(AppLanguage lang, string content)
	{
        lock (this.textMapping)
        {
            // Keys absent from the new file disappear, so getVal then returns them unchanged.
            this.textMapping.Clear();

            // Splits on '\n' only; a trailing '\r' from CRLF text is dropped later by Trim.
            string[] lines = content.Split('\n');

            foreach (string line in lines)
            {
                if (!line.StartsWith("//"))
                {

                    // For example, "title = Hello=World" gives the key "title" and the value
                    // "Hello=World". "key=" or "=value" yields a single entry and is skipped.
                    string[] pair = line.Split(new char[] { '=' },2,StringSplitOptions.RemoveEmptyEntries);

                    if (pair.Length == 2)
                    {
                        // When a key repeats, the first occurrence wins.
                        if (this.textMapping.ContainsKey(pair[0].Trim().ToLower()))
                        {
                            // localizationStr already exists on this locale (duplicated key)
                        }
                        else
                        {
                            this.textMapping.Add(pair[0].Trim().ToLower(), pair[1].Replace("\\n", "\n").Trim());
                        }
                    }
                }
            }

            PlayerPrefs.SetString("language", lang.ToString());
            PlayerPrefs.Save();
            this.loadedLanguage = lang;
        }

        // Raised outside the lock, so handlers can call getVal without contention.
        if (this.onLanguageChanged != null)
        {
            this.onLanguageChanged();
        }
	}

    public bool hasKey(string key)
    {
        // This is an exact match, so callers must pass a trimmed, lowercased key, as getVal does.
        return this.textMapping.ContainsKey(key);
    }

	public string getVal(string key)
	{
        if (key == null)
            return string.Empty;

        // For example, getVal(" Title ") looks up "title", and a miss returns " Title " as given.
        if (this.hasKey(key.Trim().ToLower()))
            return this.textMapping[key.Trim().ToLower()];
        else
            return key;
	}

    private AppLanguage getLanguageFromSystem()
    {
        // Matching uses substrings in this order, so "pt-br" hits the "br" test before "pt" and
        // gives Brazilian.
        string lang = PreciseLocale.GetLanguageID().ToLower();

        if (lang.Contains("ar")) return AppLanguage.Arabic;
        if (lang.Contains("zh"))
        {
            if (lang.Contains("hans") || lang.Contains("cn")) return AppLanguage.SimplifiedChinese;
            return AppLanguage.TraditionalChinese;
        }
        if (lang.Contains("fr")) return AppLanguage.French;
        if (lang.Contains("de")) return AppLanguage.German;
        if (lang.Contains("hi")) return AppLanguage.Hindi;
        if (lang.Contains("it")) return AppLanguage.Italian;
        if (lang.Contains("ja")) return AppLanguage.Japanese;
        if (lang.Contains("ko")) return AppLanguage.Korean;
        if (lang.Contains("ms")) return AppLanguage.Malaysia;
        if (lang.Contains("br")) return AppLanguage.Brazilian;
        if (lang.Contains("pt")) return AppLanguage.Portuguese;
        if (lang.Contains("ru")) return AppLanguage.Russian;
        if (lang.Contains("es")) return AppLanguage.Spanish;
        if (lang.Contains("th")) return AppLanguage.Thai;

        // return default
        return AppLanguage.English;
    }

    public string getAppLanguageDisplayName(AppLanguage language)
    {
        CultureInfo info = this.getCultureInfo(language);

        // These languages get fixed native names before any culture-based name is used.
        if (language == AppLanguage.TraditionalChinese)
            return "繁體中文";

        if (language == AppLanguage.SimplifiedChinese)
            return "简体中文";

        if (language == AppLanguage.Malaysia)
            return "Bahasa Melayu";
        
        if (language == AppLanguage.English)
            return "English";
        
        if (language == AppLanguage.Thai)
            return "ไทย";

        if (info != null)
            return info.NativeName;

        return "Unknown";
    }

    public CultureInfo getCultureInfo(AppLanguage language)
    {
         string twoLetterISOLanguageName = null;

        // Fetched before the switch even though the direct-return cases never use it.
        CultureInfo[] cultures = System.Globalization.CultureInfo.GetCultures(CultureTypes.SpecificCultures);

        switch (language)
        {
            case AppLanguage.Arabic:
                twoLetterISOLanguageName = "ar";
                break;
            case AppLanguage.TraditionalChinese:
                // Chinese, Thai and Brazilian return a fixed specific culture, and unlisted
                // languages, English included, fall to en-US.
                return System.Globalization.CultureInfo.CreateSpecificCulture("zh-tw");
            case AppLanguage.SimplifiedChinese:
                return System.Globalization.CultureInfo.CreateSpecificCulture("zh-cn");
            case AppLanguage.French:
                twoLetterISOLanguageName = "fr";
                break;
            case AppLanguage.German:
                twoLetterISOLanguageName = "de";
                break;
            case AppLanguage.Hindi:
                twoLetterISOLanguageName = "hi";
                break;
            case AppLanguage.Italian:
                twoLetterISOLanguageName = "it";
                break;
            case AppLanguage.Japanese:
                twoLetterISOLanguageName = "ja";
                break;
            case AppLanguage.Korean:
                twoLetterISOLanguageName = "ko";
                break;
            case AppLanguage.Malaysia:
                twoLetterISOLanguageName = "ms";
                break;
            case AppLanguage.Portuguese:
                twoLetterISOLanguageName = "pt";
                break;
            case AppLanguage.Russian:
                twoLetterISOLanguageName = "ru";
                break;
            case AppLanguage.Spanish:
                twoLetterISOLanguageName = "es";
                break;
            case AppLanguage.Thai:
                return System.Globalization.CultureInfo.CreateSpecificCulture("th-TH");
            case AppLanguage.Brazilian:
                return System.Globalization.CultureInfo.CreateSpecificCulture("pt-BR");
            default:
                return System.Globalization.CultureInfo.CreateSpecificCulture("en-US");
        }

        // Returns the first specific culture with a matching two-letter code, so "fr" yields
        // whichever French culture the enumeration lists first.
        foreach (CultureInfo ci in cultures)
        {
            if (ci.TwoLetterISOLanguageName.ToLower().Equals(twoLetterISOLanguageName.ToLower()))
            {
                return ci;
            }
        }

        // Reached only when no installed specific culture uses that two-letter code.
        UnityEngine.Debug.Log("calture " + twoLetterISOLanguageName + " not found. use english");
        return System.Globalization.CultureInfo.CreateSpecificCulture("en-US");
    }
}
