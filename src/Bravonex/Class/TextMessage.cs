/*
 * A run of text with its text and character styles that the message layout can measure, split and
 * display. Per-character glyph info is fetched from the character style's font on first use and
 * cached along with the total width, and ClearCache drops both so they are fetched again.
 * Splitting hands the already-fetched info to both halves, so they do not query the font again.
 */
using UnityEngine;
using Bravonex.Lib.RenderedFont;
using System;
using System.Linq;
using System.Collections.Generic;
using Bravonex.Helper;

namespace Bravonex.Class
{
	public class TextMessage : IMessageAction, IMessageComponentArray
	{

		private string text;
		private ITextStyle style;
		private ICharacterStyle charStyle;
		private ITextPosition position;
		private CharAndInfo[] array;
		private float? width;

		public TextMessage (string text, ITextStyle style, ICharacterStyle charStyle, ITextPosition position)
		{
			Init (text, style, charStyle, position, null);
		}

		public TextMessage (string text, ITextStyle style, ICharacterStyle charStyle, ITextPosition position, CharAndInfo[] array)
		{
			Init (text, style, charStyle, position, array);
		}

		private void Init (string text, ITextStyle style, ICharacterStyle charStyle, ITextPosition position, CharAndInfo[] array)
		{
			this.text = text;
			this.style = style;
			this.charStyle = charStyle;
			this.position = position;
			this.array = array;
			this.width = null;
			DisabledSplit = false;
		}

		CharAndInfo[] Array {
			get {
				if (array == null) {
					// The characters are requested and the font prepared before their info is
					// read.
					charStyle.Font.AddRequestChars (text);
					charStyle.Font.WillRender ();
					array = charStyle.Font.GetInfo (text);
				}
				return array;
			}
		}

		public void ClearCache ()
		{
			array = null;
			width = null;
		}

		public bool Ignore { get { return false; } }
		public bool ForceBreak { get { return false; } }
		public bool IndentOpen { get { return false; } }
		public bool IndentClose { get { return false; } }
		public bool DisabledSplit { get; set; }

		public ITextPosition PreferencePosition {
			get {
				return position;
			}
		}

		public float ShowDurationRatio {
			get {
				return text.Length;
			}
		}

		public IEnumerable<float> GetWidthList ()
		{
			float sum = 0;
			// The running total is captured and never reset, so the result must be enumerated only
			// once. Example: advances of 5, 7 and 3 give 5 and 12; the last character is left out.
			return from i in Array.Take (Array.Length - 1)
					select sum += i.info.advance;
		}

		public float GetWidth ()
		{
			if (width == null) {
				width = Array.Select (i => i.info.advance).Sum ();
			}
			return (float)width;
		}

		public float GetHeight ()
		{
			return charStyle.LineHeight;
		}

		public PairOfIMessageComponentArrays SplitArray (int index)
		{
			// This reads the cached field, not Array, so Array must have been built first, as
			// GetWidth or GetWidthList do.
			var first = new TextMessage (text.Substring (0, index), style, charStyle, position, array.Take (index).ToArray ());
			var second = new TextMessage (text.Substring (index), style, charStyle, position, array.Skip (index).ToArray ());
			return new PairOfIMessageComponentArrays (first, second);
		}

		public ActionBehaviour Populate (GameObject parent, Vector2 position, float duration, int groupId)
		{
			var obj = Prefab<BravonexText>.Create (text, parent, position);
			obj.Style = style;
			obj.Charset = charStyle;

			//posが指定されている場合、その後の文章にも影響してしまうので無効にする
			if (this.position == null && duration != 0) {
				ICounter c = obj.Show (Array, GetHeight ());
				// Example: a duration of 0.05 for a 20-character text gives 1.
				c.Duration = duration * ShowDurationRatio;
				return c;
			} else {
				obj.ShowImmediate (Array);
				return null;
			}
		}

		public void PopulateImmediate (GameObject parent, Vector2 position, int groupId)
		{
			Populate (parent, position, 0, groupId);
		}
	}
}
