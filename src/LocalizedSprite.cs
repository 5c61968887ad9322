/*
 * Sets the attached UI Image's sprite once, on Awake, from the language code stored in the config
 * store, choosing among six serialized sprites.
 */
using UnityEngine;

public class LocalizedSprite : MonoBehaviour
{
    [SerializeField] Sprite en;
    [SerializeField] Sprite ja;
    [SerializeField] Sprite ko;
    [SerializeField] Sprite zn_ch;
    [SerializeField] Sprite zn_tw;
    [SerializeField] Sprite fr;

    void Awake()
    {
        OnLanguageChange(NovelData.ConfigCenter.Instance.GetStringField(NovelData.ConfigCenter.Language));
    }

    void OnLanguageChange(string language)
    {
        switch (language)
        {
            case "en":
                GetComponent<UnityEngine.UI.Image>().sprite = en;
                break;
            case "ja":
                GetComponent<UnityEngine.UI.Image>().sprite = ja;
                break;
            case "ko":
                GetComponent<UnityEngine.UI.Image>().sprite = ko;
                break;
            // The zh-CN code maps to the zn_ch field, and zh-TW maps to zn_tw.
            case "zh-CN":
                GetComponent<UnityEngine.UI.Image>().sprite = zn_ch;
                break;
            case "zh-TW":
                GetComponent<UnityEngine.UI.Image>().sprite = zn_tw;
                break;
            case "fr":
                GetComponent<UnityEngine.UI.Image>().sprite = fr;
                break;
            // Any code not listed, including an empty or unset value, falls back to the en sprite.
            default:
                GetComponent<UnityEngine.UI.Image>().sprite = en;
                break;
        }
    }
}
