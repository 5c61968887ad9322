// Stand-in for the Easy Save 2 library: reads the tagged values of one file.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;

public class ES2Reader : IDisposable
{
	/// <summary>
	/// The stream of the value being read; ES2Type classes read their fields from it.
	/// </summary>
	public BinaryReader reader;

	private Dictionary<string, byte[]> entries;

	public static ES2Reader Create(string path)
	{
		var r = new ES2Reader();
		r.entries = ES2Path.ReadEntries(new ES2Path(path).file);
		byte[] untagged;
		r.reader = new BinaryReader(new MemoryStream(r.entries.TryGetValue("", out untagged) ? untagged : new byte[0]));
		return r;
	}

	public T Read<T>()
	{
		return (T)ReadValue(typeof(T));
	}

	public T Read<T>(string tag)
	{
		reader = new BinaryReader(new MemoryStream(entries[tag]));
		return Read<T>();
	}

	public T[] ReadArray<T>(string tag)
	{
		return Read<T[]>(tag);
	}

	public List<T> ReadList<T>(string tag)
	{
		return Read<List<T>>(tag);
	}

	public Dictionary<TKey, TValue> ReadDictionary<TKey, TValue>(string tag)
	{
		return Read<Dictionary<TKey, TValue>>(tag);
	}

	public bool TagExists(string tag)
	{
		return entries.ContainsKey(tag);
	}

	/// <summary>
	/// Empty in this stub, as Create has already read the whole file into memory and holds no file
	/// open; Easy Save 2's own reader closes its file stream here.
	/// </summary>
	public void Dispose()
	{
	}

	private object ReadValue(Type type)
	{
		var element = ES2TypeManager.ElementType(type);
		if (element != null)
		{
			int count = reader.ReadInt32();
			var list = type.IsArray ? Array.CreateInstance(element, count) : (IList)Activator.CreateInstance(type);
			for (int i = 0; i < count; i++)
			{
				if (type.IsArray)
					list[i] = ReadValue(element);
				else
					list.Add(ReadValue(element));
			}
			return list;
		}
		if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(Dictionary<,>))
		{
			var dict = (IDictionary)Activator.CreateInstance(type);
			var args = type.GetGenericArguments();
			int count = reader.ReadInt32();
			for (int i = 0; i < count; i++)
				dict.Add(ReadValue(args[0]), ReadValue(args[1]));
			return dict;
		}
		return ES2TypeManager.types[type].Read(this);
	}
}
