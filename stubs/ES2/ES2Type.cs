// Stand-in for the Easy Save 2 library: the serializers of the value types, looked up by type.
using System;
using System.Collections.Generic;

public abstract class ES2Type
{
	public int key;
	public Type type;

	public ES2Type(Type type)
	{
		this.type = type;
	}

	public abstract void Write(object data, ES2Writer writer);
	public abstract object Read(ES2Reader reader);
}

public static class ES2TypeManager
{
	/// <summary>
	/// ES2Init.Init replaces the table; the plain values that save data uses are known before it runs.
	/// </summary>
	public static Dictionary<Type, ES2Type> types = new Dictionary<Type, ES2Type>()
	{
		{ typeof(string), new ES2_string() },
		{ typeof(int), new ES2_int() },
		{ typeof(long), new ES2_long() },
		{ typeof(byte), new ES2_byte() },
		{ typeof(float), new ES2_float() },
		{ typeof(bool), new ES2_bool() },
	};

	/// <summary>
	/// The item type of an array or a List, else null.
	/// </summary>
	internal static Type ElementType(Type type)
	{
		if (type.IsArray)
			return type.GetElementType();
		if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
			return type.GetGenericArguments()[0];
		return null;
	}
}
