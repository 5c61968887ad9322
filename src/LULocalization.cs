/*
 * Looks up translated strings in an XML resource and keeps the chosen language in the config
 * store. Get parses the resource once, on first use. It then finds the translation element whose
 * key attribute matches and reads the child element named by the current language key. The params
 * overload of Get fills in numbered placeholders. Init stores the DetectLanguage result when no
 * language is stored yet, and GetLanguage runs Init before it reads the stored value.
 */
using UnityEngine;
using System;
using System.Linq;
using System.Xml.Linq;

/// <summary>
/// XLinQ localize extension.
/// </summary>
public static class XLinQLocalizeExtension
{
    /// <summary>
    /// Gets the localized value of the specified element.
    /// </summary>
    public static string LocalizedValue(this XElement element)
    {
        // Reads the child element named after the current language key, for example the en child,
        // under the given element.
        return element.Element (Language.Current.Key).Value;
    }
}

/// <summary>
/// Localize thing.
/// </summary>
public static class LULocalization
{
    public static readonly string[] Langs = "ja,en,zh-CN,zh-TW,ko,fr".Split(',');
    static bool init;

    static XDocument translationDocument;
    public static string TranslationDocumentPath = "localization";

    static LULocalization()
    {
    }

    public static void SetLanguage(string lang)
    {
        for (int i = 0; i < Langs.Length; i++)
        {
            if (Langs[i] == lang)
            {
                break;
            }
        }

        NovelData.ConfigCenter.Instance.SetStringField(NovelData.ConfigCenter.Language, lang);
    }

    public static string GetLanguage ()
    {
        Init();
        return NovelData.ConfigCenter.Instance.GetStringField(NovelData.ConfigCenter.Language);
    }

    public static void Init ()
    {
        if (!init)
        {
            // The flag is set before GetLanguage is called because GetLanguage calls Init in turn,
            // so that nested call returns at once instead of recursing.
            init = true;
            string store = GetLanguage();
            if (string.IsNullOrEmpty(store))
            {
                store = DetectLanguage();
                SetLanguage(store);
            }
            
            SetLanguage(store);
        }
    }

    public static string Get(string key)
    {
        if (translationDocument == null)
        {
            translationDocument = XDocument.Parse(Resources.Load<TextAsset>(LULocalization.TranslationDocumentPath).text);
        }

        var translationElement = translationDocument
            .Descendants("translation")
            .FirstOrDefault(item=>item.Attribute("key").Value == key)
        ;

        if (translationElement != null)
        {
            return translationElement.LocalizedValue();
        }
        else
        {
            // A key with no translation element comes back unchanged, so Get("OK") returns "OK"
            // when the resource has no such entry.
            return key;
        }
    }

    public static string Get(string key, params string[] args)
    {
        string text = Get(key);
        foreach (var a in args.Select((str, i) => {return new {str, i};}))
        {
            // Placeholders are one-based: with text "Level #1" and args {"3"}, "#1" is replaced by
            // args[0], giving "Level 3".
            text = text.Replace("#"+(a.i+1).ToString(), a.str);
        }
        return text;
    }

    public static string DetectLanguage()
    {
        return "en";
    }
}
