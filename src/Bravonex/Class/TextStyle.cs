/*
 * Holds the colors, anchor and separating mode of a text style. ParseSeparating accepts only the
 * exact lowercase names of the three modes and throws on anything else.
 */
using System;
using Bravonex.Helper;
using UnityEngine;

namespace Bravonex.Class
{
	public class TextStyle:ITextStyle
	{
		public TextStyle ()
		{
		}

		public string Key { get; set; }

		public UnityEngine.Color Color{ get; set; }

		public Color EffectColor{ get; set; }

		public TextAnchor Anchor{ get; set; }

		public SeparateType Separating{ get; set; }

		public enum SeparateType { none, use, space }

		public static SeparateType ParseSeparating (string value)
		{
			switch (value) {
			case "none":
				return SeparateType.none;
			case "use":
				return SeparateType.use;
			case "space":
				return SeparateType.space;
			default:
				throw new Exception ("Unknown separating " + value);
			}
		}
	}
}
