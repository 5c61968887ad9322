/*
 * Holds window style overrides; a null member, including the nullable Position and MaxLines, makes
 * FallbackWindowStyle take that member from the base style.
 */
using UnityEngine;
using System.Xml.Linq;
using Bravonex.Helper;

namespace Bravonex.Class
{
	public class WindowStyleNullable:IWindowStyleNullable
	{
		public WindowStyleNullable ()
		{
		}

		public string Key{ get; set; }

		public Vector2? Position{ get; set; }

		public int? MaxLines{ get; set; }

		public string Image{ get; set; }

		public XElement WaitImage{ get; set; }

		public ITextPosition WaitPosition { get; set; }

		public IMessageStyle Message { get; set; }
	}
}
