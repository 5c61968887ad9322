/*
 * Holds the font settings of one character style and turns configuration strings and those
 * settings into font objects. ParseStyle and ParseFontEffect map exact lowercase strings to enum
 * values and throw on anything else, null included. CreateFont loads the font asset by name and
 * wraps it in the renderer that matches the effect. The Font property is only stored here and is
 * never built from the other fields.
 */
using System;
using Bravonex.Lib.RenderedFont;
using UnityEngine;
using Bravonex.Helper;

namespace Bravonex.Class
{
	public class CharacterStyle:ICharacterStyle
	{
		public CharacterStyle ()
		{
		}
		public string Key { get; set; }
		public string FontName { get; set; }
		public int Size { get; set; }
		public float LineHeight { get; set; }
		public FontStyle Style { get; set; }
		public FontEffect Effect{ get; set; }
		public float BorderWidth{ get; set; }
		public float ShadowRadius{ get; set; }
		public Vector2 ShadowPosition{ get; set; }

		public static FontStyle ParseStyle (string value)
		{
			switch (value) {
			case "normal":
				return FontStyle.Normal;
			case "bold":
				return FontStyle.Bold;
			case "italic":
				return FontStyle.Italic;
			// Both word orders of the combined style map to the same value.
			case "italic bold":
			case "bold italic":
				return FontStyle.BoldAndItalic;
			default:
				throw new UnityException ("undefined font style:" + value);
			}
		}

		public static FontEffect ParseFontEffect (string value)
		{
			switch (value) {
			case "normal":
				return FontEffect.normal;
			case "border":
				return FontEffect.border;
			case "shadow":
				return FontEffect.shadow;
			default:
				throw new Exception ("Invalid character effect:" + value);
			}
		}

		public enum FontEffect {
			normal , border , shadow
		}

		public IRenderedFont Font {
			get;
			set;
		}

		/// <summary>
		/// Only the parameter that matches the effect is used: borderWidth for border and
		/// shadowRadius for shadow; the other one is ignored.
		/// </summary>
		public static IRenderedFont CreateFont (string fontName, int fontSize, FontStyle fontStyle, FontEffect effect, float borderWidth, float shadowRadius)
		{

			Font font = Resources.Load<Font> (fontName);
			switch (effect) {
			case FontEffect.normal:
				return new NormalFont (font, fontSize, fontStyle);
			case FontEffect.border:
				return new BorderFont (font, fontSize, fontStyle, borderWidth);
			case FontEffect.shadow:
				return new ShadowFont (font, fontSize, fontStyle, shadowRadius);
			default:
				throw new Exception ("Unknown font effect");
			}
		}
	}
}
