// Stand-in for the Easy Save 2 library: collects tagged values and merges them into the file on Save.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;

public class ES2Writer : IDisposable
{
	/// <summary>
	/// The stream of the value being written; ES2Type classes write their fields to it.
	/// </summary>
	public BinaryWriter writer;

	private string file;
	private MemoryStream untagged = new MemoryStream();
	private Dictionary<string, byte[]> entries = new Dictionary<string, byte[]>();

	public static ES2Writer Create(string path)
	{
		var w = new ES2Writer();
		w.file = new ES2Path(path).file;
		w.writer = new BinaryWriter(w.untagged);
		return w;
	}

	public void Write<T>(T data)
	{
		WriteValue(typeof(T), data);
	}

	public void Write<T>(T data, string tag)
	{
		var outer = writer;
		var stream = new MemoryStream();
		writer = new BinaryWriter(stream);
		Write(data);
		entries[tag] = stream.ToArray();
		writer = outer;
	}

	/// <summary>
	/// Tags already in the file and not written here are kept.
	/// </summary>
	public void Save()
	{
		var all = File.Exists(file) ? ES2Path.ReadEntries(file) : new Dictionary<string, byte[]>();
		if (untagged.Length > 0)
			all[""] = untagged.ToArray();
		foreach (var e in entries)
			all[e.Key] = e.Value;
		ES2Path.WriteEntries(file, all);
	}

	public void Dispose()
	{
	}

	private void WriteValue(Type type, object data)
	{
		// Arrays and lists: count then items; dictionaries: count then key and value pairs.
		var element = ES2TypeManager.ElementType(type);
		if (element != null)
		{
			var list = (IList)data;
			writer.Write(list.Count);
			foreach (var item in list)
				WriteValue(element, item);
		}
		else if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(Dictionary<,>))
		{
			var dict = (IDictionary)data;
			var args = type.GetGenericArguments();
			writer.Write(dict.Count);
			foreach (DictionaryEntry e in dict)
			{
				WriteValue(args[0], e.Key);
				WriteValue(args[1], e.Value);
			}
		}
		else
		{
			ES2TypeManager.types[type].Write(data, this);
		}
	}
}
