// Languages of the app. Stored by name in PlayerPrefs "language" and parsed back
// with Enum.Parse; the lower-case name is sent to localizationContent.
public enum AppLanguage
{
    English,
    TraditionalChinese,
    SimplifiedChinese,
    Arabic,
    French,
    German,
    Hindi,
    Italian,
    Japanese,
    Korean,
    Malaysia,
    Brazilian,
    Portuguese,
    Russian,
    Spanish,
    Thai
}
