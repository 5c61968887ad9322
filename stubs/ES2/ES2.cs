// Stand-in for the Easy Save 2 library: values kept per tag in one file under
// Application.persistentDataPath. Encryption parameters in a path are accepted and not applied.
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public static class ES2
{
	public static bool Exists(string path)
	{
		var p = new ES2Path(path);
		if (!File.Exists(p.file))
			return false;
		return p.tag == null || ES2Path.ReadEntries(p.file).ContainsKey(p.tag);
	}

	public static T Load<T>(string path)
	{
		using (var reader = ES2Reader.Create(path))
			return reader.Read<T>(new ES2Path(path).tag ?? "");
	}

	/// <summary>
	/// A tagged value replaces that tag only; an untagged value replaces the whole file.
	/// </summary>
	public static void Save<T>(T data, string path)
	{
		var p = new ES2Path(path);
		if (p.tag == null)
			File.Delete(p.file);
		using (var writer = ES2Writer.Create(path))
		{
			writer.Write(data, p.tag ?? "");
			writer.Save();
		}
	}

	public static void Delete(string path)
	{
		File.Delete(new ES2Path(path).file);
	}

	public static byte[] LoadRaw(string path)
	{
		return File.ReadAllBytes(new ES2Path(path).file);
	}

	public static void SaveImage(Texture2D texture, string path)
	{
		var p = new ES2Path(path);
		Directory.CreateDirectory(Path.GetDirectoryName(p.file));
		File.WriteAllBytes(p.file, texture.EncodeToPNG());
	}
}

/// <summary>
/// "file.dat?tag=x&amp;encrypt=true&amp;password=..." split into the full file path and its tag.
/// </summary>
internal class ES2Path
{
	public readonly string file;
	public readonly string tag;

	public ES2Path(string path)
	{
		var parts = path.Split('?');
		file = Path.Combine(Application.persistentDataPath, parts[0]);
		if (parts.Length > 1)
		{
			foreach (var pair in parts[1].Split('&'))
			{
				var kv = pair.Split('=');
				if (kv[0] == "tag")
					tag = kv[1];
			}
		}
	}

	// File layout: entry count, then per entry its tag and its bytes.
	public static Dictionary<string, byte[]> ReadEntries(string file)
	{
		var entries = new Dictionary<string, byte[]>();
		using (var r = new BinaryReader(File.OpenRead(file)))
		{
			int count = r.ReadInt32();
			for (int i = 0; i < count; i++)
				entries[r.ReadString()] = r.ReadBytes(r.ReadInt32());
		}
		return entries;
	}

	public static void WriteEntries(string file, Dictionary<string, byte[]> entries)
	{
		Directory.CreateDirectory(Path.GetDirectoryName(file));
		using (var w = new BinaryWriter(File.Create(file)))
		{
			w.Write(entries.Count);
			foreach (var e in entries)
			{
				w.Write(e.Key);
				w.Write(e.Value.Length);
				w.Write(e.Value);
			}
		}
	}
}
