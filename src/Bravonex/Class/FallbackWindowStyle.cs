/*
 * Presents a complete window style by reading each member from the nullable style and taking the
 * base style's value wherever that member is null; Key always comes from the nullable style.
 * Nothing is cached, so later changes to either source show up on the next read.
 */
using UnityEngine;
using System.Xml.Linq;
using Bravonex.Helper;

namespace Bravonex.Class
{
	public class FallbackWindowStyle : IWindowStyle
	{
		private IWindowStyleNullable style;
		private IWindowStyle baseStyle;

		public FallbackWindowStyle (IWindowStyleNullable style, IWindowStyle baseStyle)
		{
			this.style = style;
			this.baseStyle = baseStyle;
		}

		public string Key{ get { return style.Key; } }

		public Vector2 Position{ get { return style.Position ?? baseStyle.Position; } }

		public int MaxLines{ get { return style.MaxLines ?? baseStyle.MaxLines; } }

		public string Image{ get { return style.Image ?? baseStyle.Image; } }

		public XElement WaitImage{ get { return style.WaitImage ?? baseStyle.WaitImage; } }

		public ITextPosition WaitPosition { get { return style.WaitPosition ?? baseStyle.WaitPosition; } }

		public IMessageStyle Message { get { return style.Message ?? baseStyle.Message; } }
	}
}
