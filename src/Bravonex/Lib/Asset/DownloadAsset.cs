/*
 * Fetches a file from a URL into local storage and builds an asset of type T from the stored
 * bytes. Download queues the fetch and writes the response to the local path, IsOnLocal checks
 * that path, and Load reads the file back and hands the bytes to the builder, so Load needs a
 * finished Download or an existing file. Creating, sizing and destroying the asset are left to the
 * builder.
 */
using Bravonex;
using Bravonex.Helper;
using Bravonex.Lib.Thread;
using System;

namespace Bravonex.Lib.Asset
{
    class DownloadAsset<T> : ILocalAsset, IAssetStrategy<T> where T : class
    {
        IAssetBuilder<T> builder;
        string url;
        string path;

        public DownloadAsset(IAssetBuilder<T> builder, Location loc)
        {
            this.builder = builder;

            url = loc.SourceURL;
            path = loc.LocalPath;
        }

        public string Path
        {
            get
            {
                return path;
            }
        }

        /// <summary>
        /// The identifier depends only on the source URL; neither the local path nor the builder is
        /// part of it.
        /// </summary>
        public string Id
        {
            get
            {
                return "DownloadAsset:" + url;
            }
        }

        public void IsOnLocal(Action<bool> callback)
        {
            BravonexStorageManager.Instance.Exist(path, callback);
        }

        public long LoadSize(T asset)
        {
            return builder.LoadSize(asset);
        }

        public void Download(bool beforeLoading, Action callback, Action onError)
        {
            BravonexAssetDownloadQueue.Item item = new BravonexAssetDownloadQueue.Item();
            item.url = url;
            // Callback fires only after the bytes are written; an empty response writes nothing
            // and calls onError.
            item.onFinish = (www) =>
            {
                var data = www.bytes;
                if (data.Length > 0)
                {
                    BravonexStorageManager.Instance.WriteAllBytes(path, data, callback);
                }
                else
                {
                    onError.Call();
                }
            };
            item.onError = (message) =>
            {
                UnityEngine.Debug.LogError("Download error:" + message + " on " + url);
                onError.Call();
            };
            // Downloads requested before loading are queued at high priority, and all others at
            // normal.
            BravonexAssetDownloadQueue.Instance.Add(beforeLoading ? BravonexAssetDownloadQueue.Priority.high : BravonexAssetDownloadQueue.Priority.normal, item);
        }

        public void Load(AssetInstance<T> instance, Action<T> callback)
        {
            BravonexStorageManager.Instance.ReadAllBytes(path, (data) =>
            {
                // When storage returns no data, the builder is not called and the caller receives
                // null through ThreadQueue.Sync.
                if (data == null)
                {
                    ThreadQueue.Sync(() => 
                    {
                        callback.Call<T>(null);
                    });
                }
                else
                {
                    this.builder.Create(data, callback);
                }
            });
        }

        public void Unload(T asset)
        {
            builder.Destroy(asset);
        }
    }
}
