using System;
using System.IO;
using Bravonex.Helper;
using Bravonex.Lib.Thread;

namespace Bravonex.Lib.Asset
{
	/// <summary>
	/// The files of the asset cache. Reads and writes run on the worker thread; an IOException is
	/// reported on the main thread through onCatchIOException.
	/// </summary>
	public class BravonexStorageManager
	{
		static readonly BravonexStorageManager instance = new BravonexStorageManager();

		public static BravonexStorageManager Instance { get { return instance; } }

		public event Action<Exception> onCatchIOException;

		public void Exist(string path, Action<bool> callback)
		{
			callback.Call(FileUtils.Exists(path));
		}

		/// <summary>
		/// Calls back on the worker thread, with null when the file is missing or unreadable.
		/// </summary>
		public void ReadAllBytes(string path, Action<byte[]> callback)
		{
			MainThreadQueue.Instance.AddToSubThread(() =>
			{
				byte[] data = null;
				try
				{
					if (FileUtils.Exists(path))
					{
						data = FileUtils.ReadAllBytes(path);
					}
				}
				catch (IOException e)
				{
					Catch(e);
				}
				callback.Call(data);
			});
		}

		/// <summary>
		/// Calls back on the main thread once the file is written; not at all when writing fails.
		/// </summary>
		public void WriteAllBytes(string path, byte[] data, Action callback)
		{
			MainThreadQueue.Instance.AddToSubThread(() =>
			{
				try
				{
					FileUtils.WriteAllBytes(path, data);
				}
				catch (IOException e)
				{
					Catch(e);
					return;
				}
				ThreadQueue.Sync(() => callback.Call());
			});
		}

		void Catch(IOException e)
		{
			ThreadQueue.Sync(() => onCatchIOException.Call(e));
		}
	}
}
