/*
 * Holds a fully specified window style, used as the base that FallbackWindowStyle reads from
 * whenever an override member is null.
 */
using UnityEngine;
using System.Xml.Linq;
using Bravonex.Helper;

namespace Bravonex.Class
{
	public class WindowStyle:IWindowStyle
	{
		public WindowStyle ()
		{
		}

		public string Key{ get; set; }

		public Vector2 Position{ get; set; }

		public int MaxLines{ get; set; }

		public string Image{ get; set; }

		public XElement WaitImage{ get; set; }

		public ITextPosition WaitPosition { get; set; }

		public IMessageStyle Message { get; set; }
	}
}
