/*
 * Exposes a FontBase through IRenderedFont with no extra texture. Every interface member forwards
 * to the base, so SubTexture stays null and FontBuiltCallback subscribers receive null after each
 * render.
 */
using System;
using UnityEngine;

namespace Bravonex.Lib.RenderedFont
{
  public class NormalFont : FontBase, IRenderedFont
  {
    public NormalFont(Font font, int size, FontStyle style) : base(font, size, style)
    {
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
      // Only unsubscribes from font rebuilds; there is no texture of its own to destroy.
      Dispose();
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
