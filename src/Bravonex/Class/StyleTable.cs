/*
 * Parses text styles, character sets, text positions and window styles from a root element into
 * four keyed dictionaries. A duplicate key in any of them throws. Window coordinates are converted
 * from screen pixels to a centered, y-up space using the given resolution. Each lookup returns
 * null for an unknown key.
 */
using System.Linq;
using System.Collections.Generic;

using System.Xml.Linq;

using UnityEngine;

namespace Bravonex.Class {
	/* Express predefined tables */
	public class StyleTable {
		/// <summary>
		/// Text and character styles are stored wrapped in their editable forms, so callers of the
		/// Find methods receive those wrappers.
		/// </summary>
		private Dictionary<string, EditableTextStyle> textStyles;
		private Dictionary<string, EditableCharacterStyle> charStyles;
		private Dictionary<string, TextPosition> textPositions;
		private Dictionary<string, WindowStyle> windowStyles;

		public StyleTable() {
			textStyles = new Dictionary<string, EditableTextStyle>();
			charStyles = new Dictionary<string, EditableCharacterStyle>();
			textPositions = new Dictionary<string, TextPosition>();
			windowStyles = new Dictionary<string, WindowStyle>();
		}

		public void Parse(XElement root, Vector2 resolution) {
			var parsedTextStyles =
				from e in root.Elements("text")
				select new TextStyle() {
					Key = e.Attribute("key").Value,
					Color = e.AttributeString("color", "#ffffffff").ParseColorCode(),
					EffectColor = e.AttributeString("effect_color", "#ffffffff").ParseColorCode(),
					Separating = TextStyle.ParseSeparating(e.AttributeStrictString("separating", "none"))
				};
			foreach(var textStyle in parsedTextStyles) {
				var st = new EditableTextStyle(textStyle);
				if(textStyles.ContainsKey(st.Key)) {
					throw new System.Exception("Duplicative defined text style key:" + st.Key + " is found.");
				}
				textStyles.Add(st.Key, st);
			}

			var parsedCharStyles =
				from e in root.Elements("charset")
				select new CharacterStyle() {
					Key = e.AttributeNNStrictString("key"),
					FontName = e.AttributeNNString("font"),
					Size = e.AttributeInt("size"),
					Style = CharacterStyle.ParseStyle(e.AttributeStrictString("style", "normal")),
					LineHeight = e.AttributeFloat("line_height", e.AttributeInt("size")),
					Effect = CharacterStyle.ParseFontEffect(e.AttributeStrictString("effect", "normal")),
					BorderWidth = e.AttributeFloat("width", 0.0f),
					ShadowRadius = e.AttributeFloat("radius", 0.0f),
					ShadowPosition = new Vector2(
						e.AttributeFloat("shadowx", 0.0f),
						e.AttributeFloat("shadowy", 0.0f)
					)
				};
			foreach(var charStyle in parsedCharStyles) {
				var st = new EditableCharacterStyle(charStyle);
				if(charStyles.ContainsKey(st.Key)) {
					throw new System.Exception("Duplicative defined character style key:" + st.Key + " is found.");
				}
				charStyles.Add(st.Key, st);
			}
			var parsedPositions =
				from e in root.Elements("position")
				select new TextPosition(e);
			foreach(var pos in parsedPositions) {
				if(textPositions.ContainsKey(pos.Key)) {
					throw new System.Exception("Duplicative defined text position key:" + pos.Key + " is found.");
				}
				// The duplicate check runs before the validity check, so a repeated invalid key
				// reports the duplicate.
				if(!pos.IsValid) {
					throw new System.Exception("Invalid position syntax:" + pos.Key);
				}
				textPositions.Add(pos.Key, pos);
			}

			// Moves the origin from the top-left corner to the screen center and flips y. Example:
			// at 1280x720, the point (100, 50) becomes (-540, -310), then (-540, 310).
			System.Func<Vector2, Vector2> NormalToWorldLocation = v => {
				Vector2 worldPos = v - resolution * 0.5f;
				worldPos.y = -worldPos.y;
				return worldPos;
			};
			var parsedWindows =
				from e in root.Elements("window")
				select new WindowStyle() {
					Key = e.Attribute("key").Value,
					Position = NormalToWorldLocation(new Vector2(
						e.AttributeInt("x"), e.AttributeInt("y"))),
					MaxLines = e.AttributeInt("lines", int.MaxValue),
					Image = e.AttributeString("image", null),
					Message = e.Elements("message").Select(e1 => new MessageStyle{
						Position = new Vector2(e1.AttributeInt("x", 0), e1.AttributeInt("y", 0)),
						Width = e1.AttributeInt("width", 800),
						Height = e1.AttributeInt("height", 150),
					}).Single(),
					WaitImage = e.Element("wait") != null ? e.Element("wait").Element("anime") : null,
					WaitPosition = e.Element("wait") != null ? new TextPosition(e.Element("wait").Element("position")) : null
				};
			foreach(var window in parsedWindows) {
				if(windowStyles.ContainsKey(window.Key)) {
					throw new System.Exception("Key:" + window.Key + " of the window style is already defined.");
				}
				windowStyles.Add(window.Key, window);
			}
		}

		public ITextStyle FindTextStyle(string key) {
			EditableTextStyle ts;
			// Dictionary.TryGetValue throws on a null key, unlike the null check that the other
			// tables make themselves.
			textStyles.TryGetValue(key, out ts);
			return ts;
		}

		public ICharacterStyle FindCharStyle(string key) {
			EditableCharacterStyle chstyle;
			charStyles.TryGetValue(key, out chstyle);
			return chstyle;
		}

		public ITextPosition FindTextPosition(string key) {
			TextPosition position;
			textPositions.TryGetValue(key, out position);
			return position;
		}
		
		public IWindowStyle FindWindowStyle(string key) {
			WindowStyle window;
			windowStyles.TryGetValue(key, out window);
			return window;
		}
	}
}
