/*
 * Keeps a blurred shadow of the atlas that FontBase builds. When the atlas changes size, a
 * matching ARGB32 render texture replaces the old one. Each time the atlas is redrawn, it is
 * blurred into that texture in two multi-tap passes. The blur material and the shader check are
 * static, so all ShadowFont instances share them, and they are set up on the first draw. The
 * IRenderedFont members only forward to FontBase, except Dispose, which also destroys the shadow
 * texture.
 */
using System;
using UnityEngine;

namespace Bravonex.Lib.RenderedFont
{
  /// <summary>
  /// Font whose SubTexture holds a soft shadow of the glyphs: the atlas blurred over the radius,
  /// drawn again on every rebuild. Shader state is shared as in BorderFont.
  /// </summary>
  public class ShadowFont : FontBase, IRenderedFont
  {
    static Material material = null;
    /// <summary>
    /// This is 0 until the shader is checked, then 1 if the platform supports it and -1 if not; -1
    /// stops every later attempt.
    /// </summary>
    static int support;

    private float radius;

    private RenderTexture subTexture;

    public ShadowFont(Font font, int size, FontStyle style, float radius) : base(font, size, style)
    {
      this.radius = radius;
    }

    public override Texture SubTexture
    {
      get { return subTexture; }
    }

    protected override bool TextureSizeChanged(Vector2i newTexSize)
    {
      // True on the first build, when no shadow texture exists yet, or when the new size differs
      // from the shadow texture's size.
      return subTexture == null || !newTexSize.Equals(new Vector2i(subTexture));
    }

    protected override void UpdateTextureSize(Vector2i newTexSize)
    {
      // The base resizes first; the old shadow texture is destroyed before a new one of the new
      // size is made.
      base.UpdateTextureSize(newTexSize);

      if (subTexture != null) {
        UnityEngine.Object.Destroy(subTexture);
      }

      subTexture = new RenderTexture(newTexSize.x, newTexSize.y, 0, RenderTextureFormat.ARGB32);
      subTexture.Create();
      FontTextureSetting(subTexture);
    }

    protected override void UpdateTexture()
    {
      // The base redraws first, so the blur reads the atlas as it now stands.
      base.UpdateTexture();

      subTexture.DiscardContents();
      Create(Font.material.mainTexture, subTexture, radius);
    }

    static void LoadShader()
    {
      if (material != null || support < 0) {
        return;
      }
      Shader sh = Shader.Find("Bravonex/Lib/RenderedFont/ShadowRender");
      if (sh == null) {
        // A missing shader throws here and leaves support at 0, so the next draw looks it up
        // again.
        throw new Exception("No shader: Bravonex/Lib/RenderedFont/ShadowRender");
      }
      if (sh.isSupported) {
        support = 1;
        material = new Material(sh);
      } else {
        support = -1;
      }
    }

    static void Create(Texture source, RenderTexture target, float radius)
    {
      LoadShader();
      if (support < 0) {
        // Without shader support no shadow is drawn.
        return;
      }

      // Eight taps around each texel, at half the radius and then at the full radius.
      Vector2[] org = { Vector2.up, Vector2.right, -Vector2.up, -Vector2.right,
        new Vector2(0.7071f, 0.7071f), new Vector2(0.7071f, -0.7071f), new Vector2(-0.7071f, 0.7071f), new Vector2(-0.7071f, -0.7071f) };
      // The taps cover the four axes and the four diagonals, each of length about one; with radius
      // 4 the first pass taps 2 away from each texel and the second 4 away.
      var offset1 = Array.ConvertAll(org, off => off * (radius * 0.5f));
      var offset2 = Array.ConvertAll(org, off => off * radius);

      RenderTexture rt = RenderTexture.GetTemporary(target.width, target.height, 0, RenderTextureFormat.ARGB32);

      Graphics.BlitMultiTap(source, rt, material, offset1);
      Graphics.BlitMultiTap(rt, target, material, offset2);

      RenderTexture.ReleaseTemporary(rt);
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
