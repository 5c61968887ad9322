/*
 * An effect contract that clones itself, writes XML and loads a layer.
 */
using System.Xml.Linq;

namespace Bravonex.Record
{
	public interface IEffect
	{
		string Key { get; }
		IEffect Clone();
		XElement Write();
		void LoadLayer(BravonexLayer klayer);
	}
}
