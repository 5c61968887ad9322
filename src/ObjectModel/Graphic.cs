/*
 * Base for graphic models that reads integer x and y from the element (default 0) and stores y
 * negated, so y=10 is held as -10.
 */
using UnityEngine;
using System.Xml.Linq;
using Bravonex.Helper;

namespace ObjectModel
{
	public class Graphic
	{
		private Vector2 pixelPosition;
		protected Graphic() {}
		protected Graphic(XElement e)
		{
			pixelPosition.x = e.AttributeInt("x", 0);
			pixelPosition.y = -e.AttributeInt("y", 0);
		}
		protected Vector2 PixelPosition{ get { return pixelPosition; } }
	}
}
