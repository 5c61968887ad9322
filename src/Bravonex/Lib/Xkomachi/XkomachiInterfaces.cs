/*
 * Expression contracts: a Token evaluates to an Object, which serializes to XML under a name.
 */
using System.Xml.Linq;

namespace Bravonex.Lib.Xkomachi
{
	public interface IBoolType : Object
	{
		bool ToBool();
	}

	public interface IIntType : Object
	{
		int ToInt();
	}

	public interface Object
	{
		XElement ToXML(string name);
	}

	public interface Token
	{
		Object Eval();
	}
}
