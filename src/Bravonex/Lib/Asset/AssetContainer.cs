using System.Collections.Generic;
using Bravonex.Helper;

namespace Bravonex.Lib.Asset
{
	/// <summary>
	/// The cached state of one asset id: its reference count and the assets it depends on.
	/// </summary>
	abstract class AssetContainer
	{
		protected int references;
		protected List<AssetContainer> dependencies = new List<AssetContainer>();

		public abstract string Id { get; }

		public void DependsOn(AssetContainer other)
		{
			other.references++;
			dependencies.Add(other);
		}

		public abstract void Release();
	}

	/// <summary>
	/// Loads the asset for its first instance: from the local file, or after a high priority
	/// download when the file is not there yet.
	/// </summary>
	class AssetContainer<T> : AssetContainer where T : class
	{
		IAssetStrategy<T> strategy;
		List<AssetInstance<T>> waiting = new List<AssetInstance<T>>();
		bool loaded;
		T asset;

		public AssetContainer(IAssetStrategy<T> strategy)
		{
			this.strategy = strategy;
		}

		public override string Id
		{
			get { return strategy.Id; }
		}

		public AssetInstance<T> Create()
		{
			references++;
			var instance = new AssetInstance<T>(this);
			if (loaded)
			{
				instance.Loaded(asset);
				return instance;
			}

			waiting.Add(instance);
			if (waiting.Count == 1)
			{
				Load(instance);
			}
			return instance;
		}

		void Load(AssetInstance<T> instance)
		{
			strategy.IsOnLocal(exist =>
			{
				if (exist)
				{
					strategy.Load(instance, Finish);
					return;
				}

				var cache = BravonexAssetCache.Instance;
				cache.waiting++;
				strategy.Download(true, () =>
				{
					cache.waiting--;
					strategy.Load(instance, Finish);
				}, () =>
				{
					cache.waiting--;
					Finish(null);
				});
			});
		}

		void Finish(T asset)
		{
			this.asset = asset;
			loaded = true;
			var instances = waiting;
			waiting = new List<AssetInstance<T>>();
			foreach (var instance in instances)
			{
				instance.Loaded(asset);
			}

			if (references == 0)
			{
				Unload();
			}
		}

		public override void Release()
		{
			if (--references == 0 && loaded)
			{
				Unload();
			}
		}

		void Unload()
		{
			// A release inside the load callbacks may have unloaded it already.
			if (!loaded) return;
			loaded = false;

			if (asset != null)
			{
				strategy.Unload(asset);
				asset = null;
			}
			foreach (var dependency in dependencies)
			{
				dependency.Release();
			}
			dependencies.Clear();
			BravonexAssetCache.Instance.Remove(this);
		}
	}
}
