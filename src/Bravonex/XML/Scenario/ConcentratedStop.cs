/*
 * Reuses every RainStop step unchanged and only swaps the default key to "__concentrated__".
 */
using System.Xml.Linq;
using UnityEngine;
using Bravonex.Helper;
using Bravonex.Scenario;
using Bravonex.Record;

namespace Bravonex.XML.Scenario
{
	public class ConcentratedStop : RainStop
	{
		public ConcentratedStop(XElement e) : base(e)
		{
			key = e.AttributeString("key", "__concentrated__");
		}
	}
}
