using System;
using UnityEngine;

namespace Bravonex.Lib.RenderedFont
{
  /// <summary>
  /// Plain font with no extra texture; the interface members forward to the FontBase ones, and
  /// SubTexture stays null.
  /// </summary>
  public class NormalFont : FontBase, HogeFont
  {
    public NormalFont(Font font, int size, FontStyle style) : base(font, size, style)
    {
    }

    void HogeFont.AddRequestChars(String chars)
    {
      AddRequestChars(chars);
    }

    CharAndInfo[] HogeFont.GetInfo(String chars)
    {
      return GetInfo(chars);
    }

    void HogeFont.WillRender()
    {
      WillRender();
    }

    void HogeFont.Dispose()
    {
      Dispose();
    }

    Font HogeFont.Font
    {
      get { return Font; }
    }

    int HogeFont.FontSize
    {
      get { return FontSize; }
      set { FontSize = value; }
    }

    FontStyle HogeFont.FontStyle
    {
      get { return FontStyle; }
      set { FontStyle = value; }
    }

    event Action<Texture> HogeFont.FontBuiltCallback
    {
      add { FontBuiltCallback += value; }
      remove { FontBuiltCallback -= value; }
    }
  }
}
