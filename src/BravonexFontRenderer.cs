/*
 * A lazily created singleton component that batches font renders. RenderFont marks a font and
 * enables the component. LateUpdate then renders each marked font once, clears the marks and
 * disables itself. The dictionaries serve as sets, so repeated requests in one frame render a font
 * only once. OnDestroy disposes every registered font.
 */
using System.Collections.Generic;
using Bravonex.Lib.RenderedFont;
using UnityEngine;

public class BravonexFontRenderer : MonoBehaviour
{

  private static BravonexFontRenderer _instance = null;

  Dictionary<FontBase, bool> fonts;
  Dictionary<FontBase, bool> willRenderFonts;

  void Awake()
  {
    fonts = new Dictionary<FontBase, bool>();
    willRenderFonts = new Dictionary<FontBase, bool>();
    // Starts disabled so LateUpdate runs only in frames after a render request.
    enabled = false;
  }

  public void AddFont(FontBase font)
  {
    // Dictionary.Add throws on a repeated key, so each font must register exactly once, as the
    // FontBase constructor does.
    fonts.Add(font, true);
  }

  public void RenderFont(FontBase font)
  {
    willRenderFonts[font] = true;
    enabled = true;
  }

  void LateUpdate()
  {
    foreach (var font in willRenderFonts.Keys) {
      font.Render();
    }
    willRenderFonts.Clear();
    enabled = false;
  }

  void OnDestroy()
  {
    foreach (var font in fonts.Keys) {
      font.Dispose();
    }
  }

  public static BravonexFontRenderer Instance
  {
    get
    {
      if (_instance == null) {
        var go = new GameObject(typeof(BravonexFontRenderer).Name);
        _instance = go.AddComponent<BravonexFontRenderer>();
      }
      return _instance;
    }
  }
}
