/*
 * Lays editable overrides over a base character style: each nullable field holds an override, and
 * a null field falls back to the base value on every read. The font is created lazily on the first
 * Font read, and until then setters only store values and raise no onChanged. Once a font exists,
 * a name or effect change disposes and rebuilds it, size and style are applied to it in place, and
 * border width or shadow radius rebuild it only while that effect is active.
 */
using System;
using Bravonex.Lib.RenderedFont;
using UnityEngine;
using Bravonex.Helper;

namespace Bravonex.Class
{
	public class EditableCharacterStyle:ICharacterStyle
	{
		private string fontName;
		private int? size;
		private float? lineHeight;
		private FontStyle? style;
		private CharacterStyle.FontEffect? effect;
		private float? borderWidth;
		private float? shadowRadius;
		private Vector2? shadowPosition;

		private IRenderedFont font;

		private ICharacterStyle baseStyle;

		public event Action onChanged;

		public EditableCharacterStyle (ICharacterStyle baseStyle)
		{
			this.baseStyle = baseStyle;
			// An empty handler lets the setters raise the event without a null check.
			onChanged = delegate {};
		}

		public string Key { get { return baseStyle.Key; } }

		public string FontName { 
			get { return fontName ?? baseStyle.FontName; }
			set {
				// This compares against the stored override, not the effective value, so a first
				// non-null assignment is stored even when it equals the base name; assigning null
				// clears the override.
				if (fontName != value) {
					fontName = value;
					if (font != null) {

						font.Dispose ();

						// The field is assigned first, so the rebuilt font is created from the new
						// effective values.
						font = CharacterStyle.CreateFont (FontName, Size, Style, Effect, BorderWidth, ShadowRadius);

						onChanged ();
					}
				}
			}
		}

		public int Size { 
			get { return size ?? baseStyle.Size; }
			set {
				if (size != value) {

					size = value;

					if (font != null) {

						font.FontSize = Size;

						onChanged ();
					}
				}
			}
		}

		public float LineHeight {
			get { return lineHeight ?? baseStyle.LineHeight; }
			set {
				if (this.lineHeight != value) {
					this.lineHeight = value;
					if (font != null) {
						onChanged ();
					}
				}
			}
		}

		public FontStyle Style {
			get { return style ?? baseStyle.Style; }
			set {
				if (style != value) {
					style = value;
					if (font != null) {
						font.FontStyle = Style;
						onChanged ();
					}
				}
			}
		}

		public CharacterStyle.FontEffect Effect { 
			get { return effect ?? baseStyle.Effect; }
			set {
				if (effect != value) {
					effect = value;
					if (font != null) {

						font.Dispose ();

						font = CharacterStyle.CreateFont (FontName, Size, Style, Effect, BorderWidth, ShadowRadius);

						onChanged ();
					}
				}
			}
		}

		public float BorderWidth{ 
			get { return borderWidth ?? baseStyle.BorderWidth; }
			set {
				if (borderWidth != value) {
					borderWidth = value;
					// With another effect active only the value is stored; it takes effect when
					// the effect later switches to border and the font is rebuilt.
					if ((font != null) && (Effect == CharacterStyle.FontEffect.border)) {

						font.Dispose ();

						font = CharacterStyle.CreateFont (FontName, Size, Style, Effect, BorderWidth, ShadowRadius);

						onChanged ();
					}
				}
			}
		}

		public float ShadowRadius{ 
			get { return shadowRadius ?? baseStyle.ShadowRadius; }
			set {
				if (shadowRadius != value) {
					shadowRadius = value;
					if ((font != null) && (Effect == CharacterStyle.FontEffect.shadow)) {

						font.Dispose ();

						font = CharacterStyle.CreateFont (FontName, Size, Style, Effect, BorderWidth, ShadowRadius);
					
						onChanged ();
					}
				}
			}
		}

		public Vector2 ShadowPosition{ 
			get { return shadowPosition ?? baseStyle.ShadowPosition; }
			set {
				// There is no equality check here, so every assignment made while the shadow
				// effect is active raises onChanged.
				shadowPosition = value;
				if((font != null) && (Effect == CharacterStyle.FontEffect.shadow)) {
					onChanged ();
				}
			}
		}

		public IRenderedFont Font {
			get {
				if (font == null) {
					font = CharacterStyle.CreateFont (FontName, Size, Style, Effect, BorderWidth, ShadowRadius);
				}
				return font;
			}
		}
	}
}
