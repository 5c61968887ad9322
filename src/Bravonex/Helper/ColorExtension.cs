/*
 * Converts between Color and hex codes; TryParse reports failure through its result instead of
 * throwing.
 */
using UnityEngine;

namespace Bravonex.Helper
{
	/// <summary>
	/// Colour codes are "#RRGGBB" or "#AARRGGBB", as read by Utility.GetColor.
	/// </summary>
	public static class ColorExtension
	{
		public static bool TryParse(this string code, out Color color)
		{
			// The RGB form is tried before the ARGB one.
			var c = Utility.GetRGBColor(code) ?? Utility.GetARGBColor(code);
			color = c ?? default(Color);
			return c != null;
		}

		public static string ToCode(this Color color)
		{
			Color32 c = color;
			// Alpha comes first, two lowercase hex digits per channel: opaque red gives #ffff0000.
			return string.Format("#{0:x2}{1:x2}{2:x2}{3:x2}", c.a, c.r, c.g, c.b);
		}
	}
}

namespace Bravonex
{
	public static class ColorCodeExtension
	{
		public static Color ParseColorCode(this string code)
		{
			return Utility.GetColor(code);
		}
	}
}
