/*
 * Turns image definitions from a loaded XML index into sprite asset factories, and downloads every
 * asset in the index's asset list or checks that each one is stored locally. New creates the
 * component and starts loading the index. It gives the instance to the caller only after that load
 * finishes, so the other methods should be called from that callback or later. DownloadAll reports
 * progress through UpdateDownload and FinishDownload, which OnCreate sets to no-op handlers so
 * they can be raised without a null check. Handlers for IO exceptions are forwarded to the storage
 * manager singleton.
 */
using UnityEngine;
using System;
using System.Xml.Linq;
using System.Linq;
using Bravonex;
using Bravonex.Lib.Asset;
using Bravonex.Asset;
using Bravonex.Class;
using Bravonex.Helper;

/// <summary>
/// KotoriのAssetを管轄するコンポーネントです
/// </summary>
public class BravonexAssetManager : MonoBehaviour, Prefabable
{
	public event Action<int, int> UpdateDownload;
	public event Action FinishDownload;
	public event Action<Exception> OnCatchIOException
	{
		// The event keeps no handlers of its own; subscribing adds to
		// BravonexStorageManager.Instance.onCatchIOException and unsubscribing removes from it.
		add { BravonexStorageManager.Instance.onCatchIOException += value; }
		remove { BravonexStorageManager.Instance.onCatchIOException -= value; }
	}

	protected XMLIndex index;

	/// <summary>
	/// Fixed settings for the image factory: image layer 0, laminate disabled, no large image; only
	/// RemoteRoot varies per call.
	/// </summary>
	class ImageManager : IImageManager
	{
		public string RemoteRoot { get; set; }
		public int ImageLayer { get { return 0; } }
		public LaminateStatus UseLaminate { get { return LaminateStatus.disabled; } }
		public bool UseLargeImage { get { return false; } }
	}

	/// <summary>
	/// 画像のアセットを取得する。
	/// ローカルになければダウンロードする。
	/// </summary>
	/// <param name="key">XML定義したにアクセスするためのキー文字列。</param>
	public AssetFactory<Sprite> GetImage(string key)
	{
		var element = index.Table.FindImage(key);
		// An unknown key throws instead of returning null.
		if (element == null)
		{
			throw new Exception("No such image:" + key);
		}

		return GetImage(element);
	}
	
	/// <summary>
	/// そのままxmlを短絡してアセットを生成する。
	/// </summary>
	/// <returns>The image.</returns>
	/// <param name="e">Xml.</param>
	public AssetFactory<Sprite> GetImage(XElement e)
	{
		var mgr = new ImageManager(){RemoteRoot = index.RemoteRoot};
		var image = ObjectModel.ImageFactory.CreateSpriteImage(e, mgr);
		return image.SpriteAsset;
	}

	public void DownloadAll()
	{
		if (index.AssetsPath == null)
		{
			return;
		}

		// Reads the asset list XML from the index's remote root and assets path, decrypting it if
		// the index marks it as encrypted.
		var strategy = CreateStreamXML.New(index.RemoteRoot, index.AssetsPath, index.AssetsEncrypted);
		var factory = BravonexAssetCache.Instance.CreateFactoryByStrategy(strategy);
		var asset = factory.Create();
		asset.Release();

		asset.AddLoadCallback((xml) =>
		{
			var xmlArray = xml.ToArray();

			var currentFinishedSize = 0;
			// Progress is measured in the entries' "size" attributes; for sizes 100 and 250,
			// totalSize is 350 and finishing the first raises UpdateDownload(100, 350).
			var totalSize = xmlArray.Select(e => e.AttributeInt("size")).Sum ();

			// The first callback adds the entry's size and reports progress, while the second only
			// counts the entry, so FinishDownload is raised once all entries are done whichever
			// way each ended; an empty list starts no downloads and raises nothing.
			var currentFinishedDownloads = 0;
			var totalDownloadSize = xmlArray.Length;

			foreach (var v in xmlArray)
			{
				var src = v.AttributeNNString("src");
				var size = v.AttributeInt("size");

				var downloadAsset = new DownloadAsset<byte[]>(
					new RawBuilder(), new RemoteLocation(index.RemoteRoot, src));

				var factory1 = BravonexAssetCache.Instance
					.CreateFactoryByIStrategy(downloadAsset);

				factory1.Download(
					true,
					() =>
					{
						currentFinishedSize += size;
						UpdateDownload(currentFinishedSize, totalSize);

						if(++currentFinishedDownloads >= totalDownloadSize)
						{
							FinishDownload();
						}
					},
					() =>
					{
						if(++currentFinishedDownloads >= totalDownloadSize)
						{
							FinishDownload();
						}
					});
			}
		});
	}

	public void ExistAll(Action<bool> callback)
	{
		if (index.AssetsPath == null)
		{
			return;
		}

		var strategy = CreateStreamXML.New(index.RemoteRoot, index.AssetsPath, index.AssetsEncrypted);
		var factory = BravonexAssetCache.Instance.CreateFactoryByStrategy(strategy);
		var asset = factory.Create();
		asset.Release();
		
		asset.AddLoadCallback((xml) =>
		{
			var xmlArray = xml.ToArray();
			// size counts entries that have answered and exists counts those found locally; with 4
			// entries and 3 local the callback gets false.
			int size = 0;
			int exists = 0;

			var synchronize = new Synchronize();
			using (var s = synchronize.Start())
			{
				foreach (var v in xmlArray)
				{
					var src = v.AttributeNNString("src");

					var downloadAsset = new DownloadAsset<byte[]>(
						new RawBuilder(), new RemoteLocation(index.RemoteRoot, src));

					var factory1 = BravonexAssetCache.Instance
						.CreateFactoryByIStrategy(downloadAsset);

					var onFinished = s.Add();
					factory1.IsOnLocal((value) =>
					{
						if (value)
						{
							exists++;
						}
						size++;
						onFinished();
					});
				}
			}
			
			// Added after the start scope is closed, so it runs once every onFinished registered
			// inside has been called.
			synchronize.AddCallback(() =>
			{
				callback.Call(exists == size);
			});
		});
	}

	public void StopDownload()
	{
		// Cancels the shared download queue, which covers every download in it, not only those
		// this component started.
		BravonexAssetDownloadQueue.Instance.Cancel();
	}

	protected virtual void Awake()
	{
		// New uses index right after the prefab is created, so it must be built here rather than
		// in OnCreate.
		index = new XMLIndex();
	}
	
	public virtual void OnCreate()
	{
		BravonexThreadTrigger.CreateUnlessExist();

		UpdateDownload = (a, b) => { };
		FinishDownload = () => { };
	}

	public static void New(string remoteRoot, string indexPath, bool encrypted, Action<BravonexAssetManager> onAwake)
	{
		// onAwake receives the manager only once the index has loaded, not when the object exists.
		var kam = Prefab<BravonexAssetManager>.Create(typeof(BravonexAssetManager).Name);
		
		// Download Indices
		kam.index.Load(remoteRoot, indexPath, new ConstantValueTable(null), true, encrypted,
		               () => onAwake.Call(kam));
	}
}
