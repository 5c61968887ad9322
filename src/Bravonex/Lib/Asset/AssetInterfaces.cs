/*
 * Declares the asset-loading contracts. An IAssetStrategy checks whether an asset is on local
 * storage, downloads it, and loads or unloads it. IAssetBuilder and IWWWAssetBuilder turn raw
 * bytes or a WWW result into an asset and destroy it. IAssetContainer tracks load state, size,
 * usage timestamps and download callbacks, and IStreamXML enumerates XML elements with a total
 * size. Results arrive through callbacks rather than return values.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Xml.Linq;

namespace Bravonex.Lib.Asset
{
	public interface IAssetBuilder<T> where T : class
	{
		long LoadSize(T asset);
		void Create(byte[] data, Action<T> callback);
		void Destroy(T asset);
	}

	public interface IAssetContainer
	{
		string Id { get; }
		int Count { get; }
		void IsOnLocal(Action<bool> callback);
		bool IsLoaded { get; }
		bool IsLoading { get; }
		bool IsInUse { get; }
		long LoadSize { get; }
		int RecentlyUsedAt { get; }
		int FirstLoadingAt { get; }
		/// <summary>
		/// Parents and Children key other containers by string, so a container can reference others
		/// in both directions.
		/// </summary>
		Dictionary<string, IAssetContainer> Parents { get; }
		Dictionary<string, IAssetContainer> Children { get; }
		void Download();
		void AddDownloadCallback(Action callback);
		void AddErrorOnDownloadingCallback(Action callback);
		void DestroyIfNoReference();
		void Destroy();
	}

	public interface IAssetInstance
	{
		string Id { get; }
		void UpdateRecentlyUsedAt();
	}

	public interface IAssetStrategy<T> where T : class
	{
		string Id { get; }
		long LoadSize(T asset);
		void IsOnLocal(Action<bool> callback);
		void Download(bool highPriority, Action callback, Action onError);
		void Load(AssetInstance<T> instance, Action<T> callback);
		void Unload(T asset);
	}

	public interface ILocalAsset
	{
		string Path { get; }
		void IsOnLocal(Action<bool> callback);
		void Download(bool beforeLoading, Action callback, Action onError);
	}

	public interface IStreamXML : IEnumerable<XElement>, IEnumerable
	{
		long Size { get; }
	}

	public interface IWWWAssetBuilder<T> where T : class
	{
		long LoadSize(T asset);
		void Create(WWW data, Action<T> callback);
		void Destroy(T asset);
	}

	public interface Location
	{
		string SourceURL { get; }
		string LocalPath { get; }
	}
}
