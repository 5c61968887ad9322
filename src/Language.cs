/*
 * Holds the process-wide current language and serves translated strings from the "localization"
 * XML resource. The key comes from stored preferences; on first run it comes from the system
 * language and is then saved. The XML is parsed once, when Current is created.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Xml.Linq;
using System.Linq;

public class Language {
	
	public static readonly Language Current = new Language();

    public string Key { get; private set; }

	IEnumerable<XElement> localizationElements;

	private Language()
	{
        // A null static strategy falls back to PlayerPrefs storage and to English/Japanese
        // conversion.
        var prefs = Language.PrefsStrategy ?? new LanguagePlayerPrefs();

        Key = prefs.ReadPrefs();

        // PlayerPrefs returns an empty string for an unset key, so an empty value means no saved
        // choice.
        if (string.IsNullOrEmpty(Key))
        {
            Key = (ConversionStrategy ?? new LanguageConvertEnglishOrJapanese()).ConvertToLanguageKey(Application.systemLanguage);
            prefs.SetPrefs(Key);
        }
		
		var xmlText = Resources.Load<TextAsset>("localization");

        localizationElements = XDocument.Parse(xmlText.text)
			.Descendants ("translation");
	}

	public string LocalizedText(string textKey)
	{
		// This is a deferred query, so each use below runs it again; it yields every child element
		// of each translation whose key attribute equals textKey.
		var texts = localizationElements.Where(tr =>
			tr.Attribute ("key").Value == textKey)
			.SelectMany (tr => tr.Elements (), (tr, text) => text);

		if (texts.Count () == 0)
        {
			return textKey;
		}

        // Prefers the child named after the language key, so Key "jp" picks the jp element;
        // otherwise it takes the first child.
        var str = texts.FirstOrDefault(e => e.Name == Key) ?? texts.FirstOrDefault();

        return str.Value;
    }

	public string LocalizedText(string textKey, params string[] args)
	{
		var str = LocalizedText (textKey);
		foreach(var arg in args.Select( (argStr, i) => new {str = argStr, i = i}))
		{
			// Placeholders are 1-based: the template "Score #1" with the argument "42" gives
			// "Score 42".
			str = str.Replace ("#" + (arg.i + 1), arg.str);
		}
		return str;
	}

    public static ILanguageConvertible ConversionStrategy;
    public static ILanguagePrefsStrategy PrefsStrategy;
}
