/*
 * At start, sets a Text's content from an inspector list of per-language strings, using the first
 * entry whose key matches Language.Current.Key.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class TextDirectLocalization : MonoBehaviour {

    [System.Serializable]
    class DirectLocalize
    {
        [SerializeField]
        internal string languageKey;
        [SerializeField]
        internal string text;
    }

    [SerializeField]
    List<DirectLocalize> localization;

    void Start()
    {
        var translation = localization.FirstOrDefault(l => l.languageKey == Language.Current.Key);
        // With no match, the Text keeps its authored content.
        if(translation == null)
        {
            return;
        }
        GetComponent<UnityEngine.UI.Text>().text = translation.text;
    }
}
