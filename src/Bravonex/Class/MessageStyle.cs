/*
 * Holds the position and size of the message area; GetRect combines them into a Rect with the
 * position as its corner.
 */
using UnityEngine;
using Bravonex.Helper;

namespace Bravonex.Class
{
	public class MessageStyle:IMessageStyle
	{
		public MessageStyle ()
		{
		}

		public Vector2 Position{ get; set; }

		public int Width{ get; set; }

		public int Height{ get; set; }

		public Rect GetRect ()
		{
			return new Rect (Position.x, Position.y, Width, Height);
		}
	}
}
