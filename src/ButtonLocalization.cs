/*
 * Swaps a Button's sprites for the current language once at start. It picks the first entry whose
 * key equals Language.Current.Key, then applies that entry's normal sprite and its highlighted,
 * pressed and disabled state sprites.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.UI;

public class ButtonLocalization : MonoBehaviour
{
    [System.Serializable]
    class ButtonImageTranslation
    {
        [SerializeField]
        internal string languageKey;
        [SerializeField]
        internal Sprite normal;
        [SerializeField]
        internal Sprite highlighted;
        [SerializeField]
        internal Sprite pressed;
        [SerializeField]
        internal Sprite disabled;
    }
    [SerializeField]
    List<ButtonImageTranslation> buttonImages;

	// Use this for initialization
	void Start ()
    {
        var translation = buttonImages.FirstOrDefault(b => b.languageKey == Language.Current.Key);
        // With no matching entry, the sprites set in the inspector stay as they are.
        if(translation == null)
        {
            return;
        }
        GetComponent<Button>().image.sprite = translation.normal;
        // spriteState is a struct, so it is copied, edited and assigned back; editing the copy
        // alone would leave the button unchanged.
        var state = GetComponent<Button>().spriteState;
        state.highlightedSprite = translation.highlighted;
        state.pressedSprite = translation.pressed;
        state.disabledSprite = translation.disabled;
        GetComponent<Button>().spriteState = state;
	}
}
