/*
 * Reads an anchor position from XML attributes as offsets from the edges of an area.
 */
using UnityEngine;
using Bravonex.Helper;
using System.Xml.Linq;

namespace Bravonex.Class
{
	public class TextPosition:ITextPosition
	{
		public TextPosition(XElement e){
			Key = e.AttributeNNStrictString("key");
			Top = e.AttributeFloat("top" , null);
			Left = e.AttributeFloat("left" , null);
			Bottom = e.AttributeFloat("bottom", null);
			Right = e.AttributeFloat("right", null);
		}
		public string Key { get; set; }
		public float? Top{ get; set; }
		public float? Left{ get; set; }
		public float? Bottom{ get; set; }
		public float? Right{ get; set; }
		public bool IsValid{ 
			get {
				// Exactly one vertical and one horizontal edge must be set, since ^ binds tighter
				// than &&. Position relies on this: if both sides of a pair are null, it casts
				// null to float.
				return (Top != null) ^ (Bottom != null) &&(Left != null) ^ (Right != null);
			}
		}

		public Vector2 Position(Rect area){
			Vector2 p = Vector2.zero;
			if (Left != null) {
				p.x = area.xMin + (float)Left;
			} else {
				// Example: an area at x 10 with width 200 has xMax 210, so Right 30 gives x 180.
				p.x = area.xMax - (float)Right;
			}

			if (Top != null) {
				p.y = area.yMin + (float)Top;
			} else {
				p.y = area.yMax - (float)Bottom;
			}
			return p;
		}
	}
}
