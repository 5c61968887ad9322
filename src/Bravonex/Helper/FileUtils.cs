/*
 * Thin wrappers over System.IO file and folder calls, used by BravonexStorageManager for the cache
 * files.
 */
using System.IO;

namespace Bravonex.Helper
{
	public static class FileUtils
	{
		public static bool Exists(string path)
		{
			return File.Exists(path);
		}

		public static bool DirExists(string path)
		{
			return Directory.Exists(path);
		}

		public static void MkPath(string path)
		{
			Directory.CreateDirectory(path);
		}

		public static void DeleteRecursive(string path)
		{
			// The true argument deletes everything inside the folder as well.
			Directory.Delete(path, true);
		}

		public static byte[] ReadAllBytes(string path)
		{
			return File.ReadAllBytes(path);
		}

		/// <summary>
		/// Makes the folders of the path first.
		/// </summary>
		public static void WriteAllBytes(string path, byte[] bytes)
		{
			// CreateDirectory leaves existing folders alone, so this succeeds when the folder is
			// already there.
			MkPath(Path.GetDirectoryName(path));
			File.WriteAllBytes(path, bytes);
		}
	}
}
