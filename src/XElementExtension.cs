/*
 * Every reader goes through AttributeString; a present value that does not parse throws rather
 * than giving the default, and numbers use the invariant culture, so "1.5" reads alike under any
 * locale.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;

using UnityEngine;

/// <summary>
/// Typed attribute readers for the scenario XML. A missing attribute gives the default; the NN
/// variants require it, and the Strict variants reject reserved names of the form __name__.
/// </summary>
public static class XElementExtension
{
	public static string AttributeString(this XElement e, string name, string def = null)
	{
		var attr = e.Attribute(name);
		return attr != null ? attr.Value : def;
	}

	public static string AttributeNNString(this XElement e, string name)
	{
		var val = e.AttributeString(name);
		if(val == null) throw new Exception("Attribute '" + name + "' is required in <" + e.Name.LocalName + ">");
		return val;
	}

	public static string AttributeStrictString(this XElement e, string name, string def = null)
	{
		var val = e.AttributeString(name);
		if(val == null) return def;
		if(!Utility.IsStrictString(val)) throw new Exception("Reserved name '" + val + "' in attribute '" + name + "'");
		return val;
	}

	public static string AttributeNNStrictString(this XElement e, string name)
	{
		// Called only for its throw on a missing attribute; the value is then read again, so the
		// strict call below never falls back to its null default.
		e.AttributeNNString(name);
		return e.AttributeStrictString(name);
	}

	public static int AttributeInt(this XElement e, string name, int def = 0)
	{
		var val = e.AttributeString(name);
		// A present value that is not a whole number, such as "3.0" or an empty string, throws
		// FormatException instead of giving def.
		return val != null ? int.Parse(val, CultureInfo.InvariantCulture) : def;
	}

	public static float AttributeFloat(this XElement e, string name)
	{
		return e.AttributeFloat(name, 0f);
	}

	public static float AttributeFloat(this XElement e, string name, float def)
	{
		// The cast picks the float? overload, whose null for a missing attribute ?? turns into
		// def; a present "2.5" gives 2.5 whatever def is.
		return e.AttributeFloat(name, (float?)null) ?? def;
	}

	public static float? AttributeFloat(this XElement e, string name, float? def)
	{
		var val = e.AttributeString(name);
		return val != null ? float.Parse(val, CultureInfo.InvariantCulture) : def;
	}

	public static bool AttributeBool(this XElement e, string name, bool def = false)
	{
		var val = e.AttributeString(name);
		return val != null ? bool.Parse(val) : def;
	}

	/// <summary>
	/// "x,y,width,height"; null when the attribute is missing.
	/// </summary>
	public static Rect? AttributeRect(this XElement e, string name)
	{
		var val = e.AttributeString(name);
		if(val == null) return null;
		// " 10, 20,300,40" gives Rect(10, 20, 300, 40) once each part is trimmed; fewer than four
		// numbers throws IndexOutOfRangeException.
		var v = val.Split(',').Select(s => float.Parse(s.Trim(), CultureInfo.InvariantCulture)).ToArray();
		return new Rect(v[0], v[1], v[2], v[3]);
	}
}
