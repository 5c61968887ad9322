using System;
using Bravonex.Helper;

namespace Bravonex.Lib.Asset
{
	public abstract class AssetFactory
	{
	}

	/// <summary>
	/// Makes instances of one asset. Instances of the same id share one loaded asset, kept by
	/// BravonexAssetCache until the last of them is released.
	/// </summary>
	public class AssetFactory<T> : AssetFactory where T : class
	{
		IAssetStorategy<T> storategy;

		public AssetFactory(IAssetStorategy<T> storategy)
		{
			this.storategy = storategy;
		}

		public string Id
		{
			get { return storategy.Id; }
		}

		public void IsOnLocal(Action<bool> callback)
		{
			storategy.IsOnLocal(callback);
		}

		public void Download()
		{
			Download(false);
		}

		public void Download(bool highPriority)
		{
			Download(highPriority, null, null);
		}

		public void Download(bool highPriority, Action callback, Action onError)
		{
			storategy.Download(highPriority, callback, onError);
		}

		public AssetInstance<T> Create()
		{
			return BravonexAssetCache.Instance.Find(storategy).Create();
		}
	}
}
