/*
 * Adds an optional duration attribute that stays null when absent, so callers can fall back to
 * another value.
 */
using UnityEngine;
using System.Xml.Linq;
using Bravonex.Helper;

namespace ObjectModel
{
	public abstract class SingleGraphicBase : Graphic
	{
		float? duration;
		public SingleGraphicBase(XElement e) : base(e)
		{
			duration = e.AttributeFloat("duration",null);
		}
		public float? Duration{ get { return duration; } }
	}
}
