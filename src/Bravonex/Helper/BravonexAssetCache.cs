using System.Collections.Generic;
using Bravonex.Lib.Asset;

namespace Bravonex.Helper
{
	/// <summary>
	/// The asset cache: one container per asset id, kept while any instance of it is alive.
	/// </summary>
	public class BravonexAssetCache
	{
		static readonly BravonexAssetCache instance = new BravonexAssetCache();

		public static BravonexAssetCache Instance { get { return instance; } }

		Dictionary<string, AssetContainer> containers = new Dictionary<string, AssetContainer>();

		/// <summary>
		/// Loads waiting for their download.
		/// </summary>
		internal int waiting;

		public bool Waiting
		{
			get { return waiting > 0; }
		}

		public AssetFactory<T> CreateFactoryByStrategy<T>(IAssetStrategy<T> strategy) where T : class
		{
			return new AssetFactory<T>(strategy);
		}

		public AssetFactory<T> CreateFactoryByIStrategy<T>(IAssetStrategy<T> strategy) where T : class
		{
			return CreateFactoryByStrategy(strategy);
		}

		/// <summary>
		/// Forgets every container, so the next instances load their assets anew.
		/// </summary>
		public void Clear()
		{
			containers.Clear();
		}

		internal AssetContainer<T> Find<T>(IAssetStrategy<T> strategy) where T : class
		{
			AssetContainer container;
			if (!containers.TryGetValue(strategy.Id, out container))
			{
				container = new AssetContainer<T>(strategy);
				containers.Add(strategy.Id, container);
			}
			return (AssetContainer<T>)container;
		}

		internal void Remove(AssetContainer container)
		{
			AssetContainer current;
			if (containers.TryGetValue(container.Id, out current) && current == container)
			{
				containers.Remove(container.Id);
			}
		}
	}
}
