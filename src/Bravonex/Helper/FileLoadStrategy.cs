/*
 * Both strategies read the whole file at the given path on a worker thread through
 * MainThreadQueue, then pass the bytes to the callback back on the main thread.
 */
using System;
using Bravonex.Lib.Thread;

namespace Bravonex.Helper
{
	public class CryptedFileLoadStrategy : FileLoadStrategy
	{
		public void Load(string path, Action<byte[]> callback)
		{
			MainThreadQueue.Instance.AddToSubThread(() => {
				byte[]  bs = FileUtils.ReadAllBytes(path);
				
				MainThreadQueue.Instance.AddToMainThread(() => {
					callback.Call(bs);
				});
			});
		}
	}

	public class RawFileLoadStrategy : FileLoadStrategy
	{
		public void Load(string path, Action<byte[]> callback)
		{
			MainThreadQueue.Instance.AddToSubThread(() => {
				byte[]  bs = FileUtils.ReadAllBytes(path);
				
				MainThreadQueue.Instance.AddToMainThread(() => {
					callback.Call(bs);
				});
			});
		}
	}
}
