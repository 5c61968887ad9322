/*
 * Maps the system language to a language key: Japanese becomes "jp", and every other language
 * becomes "en".
 */
using UnityEngine;

public class LanguageConvertEnglishOrJapanese : ILanguageConvertible {
	public string ConvertToLanguageKey(SystemLanguage language)
    {
		switch (language)
        {
            case SystemLanguage.Japanese:
                return "jp";
            default:
                return "en";
        }
    }
}
