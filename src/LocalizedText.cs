/*
 * Fills the attached UI Text on Awake with the current language's text for the serialized key.
 */
using UnityEngine;

public class LocalizedText : MonoBehaviour
{
    [SerializeField] string key;

    void Awake ()
    {
        OnLanguageChange(string.Empty);
    }

    void OnLanguageChange(string language)
    {
        GetComponent<UnityEngine.UI.Text>().text = Language.Current.LocalizedText(key);
    }
}
