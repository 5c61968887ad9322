/*
 * At start, replaces an Image's sprite with the one listed for the current language, then resizes
 * the Image to its sprite's native pixel size.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class ImageLocalization : MonoBehaviour
{
    [System.Serializable]
    public class SpriteLocalize
    {
        [SerializeField]
        internal Sprite sprite;
        [SerializeField]
        internal string key;
    }

    [SerializeField]
    private List<SpriteLocalize> sprites;

    void Start()
    {
        var localize = sprites.FirstOrDefault(s => s.key == Language.Current.Key);
        // If no entry matches or the entry's sprite is null, the existing sprite is kept, and
        // SetNativeSize still runs.
        GetComponent<UnityEngine.UI.Image>().sprite = (localize != null ? localize.sprite : null) ?? GetComponent<UnityEngine.UI.Image>().sprite;
        GetComponent<UnityEngine.UI.Image>().SetNativeSize();
    }
}
