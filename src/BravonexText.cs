/*
 * Drives a UI Text that shows message characters, revealed over time or all at once, and styles it
 * with a font, colours and textures on its own material. The text renders only while both its own
 * visibility flag and the window flag are true. OnCreate must run first, since it creates the
 * material that Style and Charset write into and that OnDestroy destroys.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

using ObjectModel;

using Bravonex.Lib.RenderedFont;
using Bravonex.Helper;
using Bravonex.Class;

[RequireComponent(typeof(Text), typeof(CanvasRenderer))]
public class BravonexText : BravonexBehaviour, Bravonex.Prefabable {

    private IRenderedFont       font;
    private Text           uiText;
    private Material       mat;
    private bool           textVisible;
    private bool           windowVisible;

    private Text UIText { get { if (uiText == null) uiText = GetComponent<Text>(); return uiText; } }

    /// <summary>
    /// Set only through Show or ShowImmediate; both this setter and WindowVisible recompute
    /// UIText.enabled from both flags.
    /// </summary>
    private bool TextVisible {
        get { return textVisible; }
        set {
            textVisible    = value;
            UIText.enabled = textVisible && windowVisible;
        }
    }

    public bool WindowVisible {
        get { return windowVisible; }
        set {
            windowVisible  = value;
            UIText.enabled = textVisible && windowVisible;
        }
    }

    /// <summary>
    /// Rebuilds the string only when the revealed count grows. With 10 characters, t = 0.35 shows
    /// the first 3, and the end callback writes the full text in case the last update stops short.
    /// </summary>
    public ICounter Show(CharAndInfo[] chars, float height) {
        var u = new UpdateCounter();
        var i = 0;
        u.CallUpdate = (t) => {
            var index = Mathf.FloorToInt(t * chars.Length);
            if (index > i) {
                i = index;
                UIText.text = new string(chars.Take(i).Select(c => c.ch).ToArray());
            }
        };
        // Visibility is switched on by the counter's CallFront hook, not when Show is called.
        u.CallFront = () => {
            TextVisible = true;
        };
        
        u.CallBack = () => {
            UIText.text = new string(chars.Select(c => c.ch).ToArray());
        };
        return u;
    }


    public void ShowImmediate(CharAndInfo[] chars) {
        UIText.text = new string(chars.Select(c => c.ch).ToArray());
        TextVisible = true;
    }

    public ITextStyle Style {
        set {
            UIText.color = value.Color;
            UIText.material.SetColor("_EffectColor", value.EffectColor);
        }
    }

    public ICharacterStyle Charset {
        set {
            // The handler leaves the earlier font, so it is subscribed once, to the current font.
            if (font != null) font.FontBuiltCallback -= HandleFontSubTextureBuiltCallback;
            font = value.Font;
            UIText.font = value.Font.Font;
            
            UIText.fontSize = value.Size;
            UIText.fontStyle = value.Style;
            UIText.material.mainTexture = value.Font.Font.material.mainTexture;

            UIText.material.SetTexture("_FontTex", value.Font.Font.material.mainTexture);
            UIText.material.SetTexture("_SubTex", value.Font.SubTexture);
            // The shadow offset is converted to Unity scale against Manager.SaturatedScreenSize.
            UIText.material.SetVector("_EffectPosition", Utility.NormalToUnityScale(value.ShadowPosition, Manager.SaturatedScreenSize));
            value.Font.FontBuiltCallback += HandleFontSubTextureBuiltCallback;
        }
    }

    private void Awake() {}

    public void OnCreate() {
        windowVisible = true;
        textVisible = false;

        UIText.enabled = false;

        // A pivot of (0, 1) anchors the text at its top-left corner, matching the UpperLeft
        // alignment. Overflow is left unwrapped in both directions.
        UIText.rectTransform.pivot = Vector2.up;
        UIText.supportRichText = false;
        UIText.alignment = TextAnchor.UpperLeft;
        UIText.horizontalOverflow = HorizontalWrapMode.Overflow;
        UIText.verticalOverflow = VerticalWrapMode.Overflow;

        Shader shader = Shader.Find ("Bravonex/Text/OccludedEffectText");
        // Each instance gets its own material, which OnDestroy destroys.
        UIText.material = new Material(shader);
        UIText.material.name = "Text Material";
    }

    /// <summary>
    /// Rebinds _SubTex whenever the current font rebuilds its sub texture.
    /// </summary>
    void HandleFontSubTextureBuiltCallback(Texture tex) {
        UIText.material.SetTexture("_SubTex", tex);
    }

    void OnDestroy() {
        if (font != null) font.FontBuiltCallback -= HandleFontSubTextureBuiltCallback;
        Destroy(UIText.material);
    }
}
