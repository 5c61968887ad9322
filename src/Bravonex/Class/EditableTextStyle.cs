/*
 * Lays color overrides over a base text style: a null override reads through to the base, and Key,
 * Anchor and Separating always come from the base. Each setter raises onChanged only when the
 * stored override actually changes.
 */
using UnityEngine;
using System;
using Bravonex.Helper;

namespace Bravonex.Class
{
	public class EditableTextStyle:ITextStyle
	{
		private ITextStyle baseStyle;

		private Color? color;
		private Color? effectColor;

		public event Action onChanged;

		public EditableTextStyle (ITextStyle baseStyle)
		{
			this.baseStyle = baseStyle;
			onChanged = delegate {
			};
		}
		public string Key { get { return baseStyle.Key; } }
		public Color Color {
			get { return color ?? baseStyle.Color; }
			set {
				if (color != value) {
					color = value;
					onChanged ();
				}
			}
		}
		public Color EffectColor {
			get { return effectColor ?? baseStyle.EffectColor; }
			set {
				if (effectColor != value) {
					effectColor = value;
					onChanged ();
				}
			}
		}
		public TextAnchor Anchor { get { return baseStyle.Anchor; } }
		public TextStyle.SeparateType Separating { get { return baseStyle.Separating; } }
	}
}
