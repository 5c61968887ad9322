/*
 * Base for fonts drawn from a Unity dynamic font. Requested characters accumulate until WillRender
 * asks the font to put them into its texture. WillRender schedules a render with
 * BravonexFontRenderer on its first call or whenever new glyphs appear, and any rebuild of this
 * font's texture schedules one too. Render, called later by the renderer, checks the font texture
 * size, lets subclasses resize and refresh their own texture, then raises FontBuiltCallback with
 * SubTexture. The constructor subscribes to Font.textureRebuilt and registers with the renderer,
 * and Dispose unsubscribes.
 */
using System;
using System.Linq;
using UnityEngine;

namespace Bravonex.Lib.RenderedFont
{
  public abstract class FontBase
  {
    private Font originalFont;
    private int fontSize;
    private FontStyle fontStyle;
    private String requestChars;

    /// <summary>
    /// Stays true until the first WillRender, so that call always schedules a render even when no
    /// glyphs were added.
    /// </summary>
    private bool isInitialized;

    public FontBase(Font originalFont, int size, FontStyle style)
    {
      this.originalFont = originalFont;
      this.fontSize = size;
      this.fontStyle = style;
      this.requestChars = String.Empty;
      isInitialized = true;

      // An empty handler lets Render raise the event when nothing has subscribed.
      FontBuiltCallback = (tex) => {};

      Font.textureRebuilt += HandletextureRebuilt;
      BravonexFontRenderer.Instance.AddFont(this);
    }

    public event Action<Texture> FontBuiltCallback;

    public void Dispose()
    {
      Font.textureRebuilt -= HandletextureRebuilt;
    }

    public Font Font
    {
      get { return originalFont; }
    }

    public int FontSize
    {
      get
      {
        return fontSize;
      }
      set
      {
        // Changing size or style does not schedule a render; the new values apply to later glyph
        // requests and lookups.
        if (fontSize != value) {
          fontSize = value;
        }
      }
    }

    public FontStyle FontStyle
    {
      get
      {
        return fontStyle;
      }
      set
      {
        if (fontStyle != value) {
          fontStyle = value;
        }
      }
    }

    public virtual Texture SubTexture
    {
      get { return null; }
    }

    public void AddRequestChars(String chars)
    {
      // Characters are appended as given, duplicates included, and the buffer is cleared by the
      // next WillRender.
      requestChars += chars;
    }

    private CharAndInfo _GetInfo(char ch)
    {
      CharAndInfo info = new CharAndInfo();

      info.ch = ch;
      // A missing glyph only logs a warning, and the entry is still returned with whatever info
      // the lookup wrote.
      if (!originalFont.GetCharacterInfo(info.ch, out info._info, fontSize, fontStyle)) {
        Debug.LogWarning("Cannot find char:" + info.ch + " in " + string.Join(",", originalFont.fontNames));
      }

      return info;
    }

    public CharAndInfo[] GetInfo(String chars)
    {
      return chars.Select(_GetInfo).ToArray();
    }

    bool RebuildCharacters(String requestString)
    {
      // New glyphs are detected by comparing the number of character entries before and after the
      // request. A request for characters that are all present returns false.
      int before = originalFont.characterInfo.Length;
      originalFont.RequestCharactersInTexture(requestString, fontSize, fontStyle);
      return before != originalFont.characterInfo.Length;
    }

    protected void FontTextureSetting(Texture tex)
    {
      tex.filterMode = FilterMode.Bilinear;
      tex.wrapMode = TextureWrapMode.Clamp;
    }

    protected virtual bool TextureSizeChanged(Vector2i newTexSize)
    {
      return false;
    }

    protected struct Vector2i
    {
      public int x;
      public int y;

      public Vector2i(Texture tex)
      {
        x = tex.width;
        y = tex.height;
      }

      public override bool Equals(object obj)
      {
        // Compares only x and y; it is called here only with Vector2i values.
        Vector2i other = (Vector2i)obj;
        return this.x == other.x && this.y == other.y;
      }

      public override int GetHashCode()
      {
        return x.GetHashCode() ^ y.GetHashCode();
      }
    }

    protected virtual void UpdateTextureSize(Vector2i newTexSize)
    {
    }

    protected virtual void UpdateTexture()
    {
    }

    private void HandletextureRebuilt(Font obj)
    {
      // The rebuild event fires for every font, so only this font's rebuilds schedule a render.
      if (obj == originalFont) {
        BravonexFontRenderer.Instance.RenderFont(this);
      }
    }

    public void WillRender()
    {
      bool hasUpdate = RebuildCharacters(requestChars);
      requestChars = String.Empty;

      // Renders are scheduled for the first call or when the request added glyphs; otherwise
      // nothing is queued.
      if (isInitialized || hasUpdate) {
        BravonexFontRenderer.Instance.RenderFont(this);
      }
      isInitialized = false;
    }

    public void Render()
    {
      // サイズチェック
      Vector2i newTexSize = new Vector2i(originalFont.material.mainTexture);
      // A zero-sized font texture equals the default value, so resizing is skipped while the
      // texture is still refreshed.
      if (!newTexSize.Equals(default(Vector2i))) {
        if (TextureSizeChanged(newTexSize)) {
          UpdateTextureSize(newTexSize);
        }
      }

      UpdateTexture();

      // Subscribers receive the subclass's texture, or null from the base property.
      FontBuiltCallback(SubTexture);
    }
  }
}
