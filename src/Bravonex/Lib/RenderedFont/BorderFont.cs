/*
 * Provides a font whose sub texture is the font's glyph texture redrawn with a border shader.
 * FontBase drives the updates. When the font texture's size changes, the render texture is
 * recreated to match it. On each update, the glyph texture is blitted through a shared material in
 * two passes, each with taps in four directions. The shader material and its support flag are
 * static, so all instances share them and the shader is looked up only until it loads or proves
 * unsupported. The interface members forward to FontBase, and Dispose also destroys the render
 * texture.
 */
using System;
using System.Linq;
using UnityEngine;

namespace Bravonex.Lib.RenderedFont
{
  public class BorderFont : FontBase, IRenderedFont
  {
    static Material material = null;
    /// <summary>
    /// A value of 0 means not yet checked, 2 means the shader is supported, and -1 means it is
    /// unsupported, which stops further lookups.
    /// </summary>
    static int support;

    private float thickness;

    private RenderTexture subTexture;

    public BorderFont(Font font, int size, FontStyle style, float thickness) : base(font, size, style)
    {
      this.thickness = thickness;
    }

    public override Texture SubTexture
    {
      get { return subTexture; }
    }

    protected override bool TextureSizeChanged(Vector2i newTexSize)
    {
      // The texture must be recreated when none exists yet or when the font texture's width or
      // height differs from it.
      return subTexture == null || !newTexSize.Equals(new Vector2i(subTexture));
    }

    protected override void UpdateTextureSize(Vector2i newTexSize)
    {
      base.UpdateTextureSize(newTexSize);

      if (subTexture != null) {
        UnityEngine.Object.Destroy(subTexture);
      }

      // ARGB32 with no depth buffer, and sampled with bilinear filtering and clamping by
      // FontTextureSetting.
      subTexture = new RenderTexture(newTexSize.x, newTexSize.y, 0, RenderTextureFormat.ARGB32);
      subTexture.Create();
      FontTextureSetting(subTexture);
    }

    protected override void UpdateTexture()
    {
      base.UpdateTexture();

      // Old contents are discarded before redrawing. When the shader is unsupported, Create
      // returns without drawing into the target.
      subTexture.DiscardContents();
      Create(Font.material.mainTexture, subTexture, thickness);
    }

    static void LoadShader()
    {
      // Returns early once the material exists or support is known to be missing. A shader that
      // cannot be found throws every time this runs.
      if (material != null || support < 0) {
        return;
      }
      Shader sh = Shader.Find("Bravonex/Lib/RenderedFont/BorderRenderSimple");
      if (sh == null) {
        throw new Exception("No shader: Bravonex/Lib/RenderedFont/BorderRender2");
      }
      if (sh.isSupported) {
        support = 2;
        material = new Material(sh);
      } else {
        support = -1;
      }
    }

    static void Create(Texture source, RenderTexture target, float thickness)
    {
      LoadShader();
      if (support < 0) {
        return;
      }

      switch (support) {
        case 2: {
          Vector2[] org = { Vector2.up, Vector2.right, -Vector2.up, -Vector2.right };
          // Each pass taps up, right, down and left. The first pass reaches a third of the
          // thickness and the second pass two thirds, so a thickness of 3 gives offsets of about 1
          // and then 2.
          var offset1 = org.Select(off => off * (thickness * 0.3333f)).ToArray();
          var offset2 = org.Select(off => off * (thickness * 0.6667f)).ToArray();

          // The intermediate texture matches the target's size and is returned to the pool after
          // the second pass.
          RenderTexture rt = RenderTexture.GetTemporary(target.width, target.height, 0, RenderTextureFormat.ARGB32);

          Graphics.BlitMultiTap(source, rt, material, offset1);
          Graphics.BlitMultiTap(rt, target, material, offset2);

          RenderTexture.ReleaseTemporary(rt);

          break;
        }
        default: {
          break;
        }
      }

    }


    void IRenderedFont.AddRequestChars(String chars)
    {
      AddRequestChars(chars);
    }

    CharAndInfo[] IRenderedFont.GetInfo(String chars)
    {
      return GetInfo(chars);
    }

    void IRenderedFont.WillRender()
    {
      WillRender();
    }

    void IRenderedFont.Dispose()
    {
      Dispose();
      // FontBase.Dispose only unsubscribes from the rebuild event, so the render texture is
      // destroyed here.
      if (subTexture != null) {
        UnityEngine.Object.Destroy(subTexture);
      }
    }

    Font IRenderedFont.Font
    {
      get { return Font; }
    }

    int IRenderedFont.FontSize
    {
      get { return FontSize; }
      set { FontSize = value; }
    }

    FontStyle IRenderedFont.FontStyle
    {
      get { return FontStyle; }
      set { FontStyle = value; }
    }

    event Action<Texture> IRenderedFont.FontBuiltCallback
    {
      add { FontBuiltCallback += value; }
      remove { FontBuiltCallback -= value; }
    }
  }
}
