/*
 * Maps Unity's system language to a lower-case two-letter code, such as French to "fr". Only
 * German, Spanish, French, Italian and Russian get their own code. Every other language, including
 * English and Unknown, ends as "en" through the initial value.
 */
using UnityEngine;

public class LanguageHelper
{
    public static string Get2LetterISOCodeFromSystemLanguage()
    {
        var currentLanguage = Application.systemLanguage;
        string langCode = "EN";
        switch (currentLanguage)
        {
            case SystemLanguage.German:
                langCode = "DE";
                break;
            case SystemLanguage.Spanish:
                langCode = "ES";
                break;
            case SystemLanguage.French:
                langCode = "FR";
                break;
            case SystemLanguage.Italian:
                langCode = "IT";
                break;
            case SystemLanguage.Russian:
                langCode = "RU";
                break;
            case SystemLanguage.English:
                langCode = "EN";
                break;
            case SystemLanguage.Unknown:
                langCode = "EN";
                break;
        }
        return langCode.ToLower();
    }
}
