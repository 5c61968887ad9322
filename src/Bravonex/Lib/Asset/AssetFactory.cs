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
		IAssetStrategy<T> strategy;

		public AssetFactory(IAssetStrategy<T> strategy)
		{
			this.strategy = strategy;
		}

		public string Id
		{
			get { return strategy.Id; }
		}

		public void IsOnLocal(Action<bool> callback)
		{
			strategy.IsOnLocal(callback);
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
			strategy.Download(highPriority, callback, onError);
		}

		public AssetInstance<T> Create()
		{
			return BravonexAssetCache.Instance.Find(strategy).Create();
		}
	}
}
