using System;

namespace Bravonex.Lib.Asset
{
	/// <summary>
	/// One reference to a loaded asset.
	/// </summary>
	public class AssetInstance<T> where T : class
	{
		AssetContainer<T> container;
		bool loaded;
		bool released;
		T asset;
		Action<T> onLoad;

		internal AssetInstance(AssetContainer<T> container)
		{
			this.container = container;
		}

		public string Id
		{
			get { return container.Id; }
		}

		/// <summary>
		/// Null until the load has ended, and when it failed.
		/// </summary>
		public T Asset
		{
			get { return asset; }
		}

		public void AddLoadCallback(Action<T> callback)
		{
			if (loaded)
			{
				callback.Call(asset);
			}
			else
			{
				onLoad += callback;
			}
		}

		public void AddLoadCallback(Action callback)
		{
			AddLoadCallback(_ => callback.Call());
		}

		/// <summary>
		/// The asset of this instance keeps the other one loaded until it is itself unloaded.
		/// </summary>
		public void DependsOn<U>(AssetInstance<U> other) where U : class
		{
			container.DependsOn(other.container);
		}

		/// <summary>
		/// Safe before the load ends: the load callbacks still run, and the asset is unloaded after
		/// them unless another instance holds it.
		/// </summary>
		public void Release()
		{
			if (released) return;
			released = true;
			container.Release();
		}

		internal void Loaded(T asset)
		{
			this.asset = asset;
			loaded = true;
			Action<T> callback = onLoad;
			onLoad = null;
			callback.Call(asset);
		}
	}
}
