/*
 * Downloads an asset from its source URL into local storage, then loads it later from that local
 * file. Both steps go through the shared download queue, and the builder turns the response into
 * T. The local check is a storage lookup at the local path, and the Id comes from the source URL
 * alone.
 */
using System;
using UnityEngine;
using Bravonex.Helper;

namespace Bravonex.Lib.Asset
{
  internal class WWWDownloadAsset<T> : IAssetStrategy<T> where T : class
  {
    private IWWWAssetBuilder<T> builder;

    private string url;
    private string path;

    public WWWDownloadAsset(IWWWAssetBuilder<T> builder, Location loc)
    {
      this.builder = builder;
      url = loc.SourceURL;
      path = loc.LocalPath;
    }

    public string Id
    {
      get { return "WWWDownloadAsset:" + url; }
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
      var item = new BravonexAssetDownloadQueue.Item();
      item.url = url;
      item.onFinish = (www) =>
      {
        byte[] bytes = www.bytes;
        // An empty body is not written and counts as an error.
        if (bytes.Length > 0) {
          BravonexStorageManager.Instance.WriteAllBytes(path, bytes, callback);
        } else {
          onError.Call();
        }
      };
      item.onError = (string message) =>
      {
        Debug.LogError("Download error:" + message + " on " + url);
        onError.Call();
      };
      // A download needed before loading jumps to the high priority queue; any other download
      // waits at normal priority.
      BravonexAssetDownloadQueue.Instance.Add(beforeLoading ? BravonexAssetDownloadQueue.Priority.high : BravonexAssetDownloadQueue.Priority.normal, item);
    }

    public void Load(AssetInstance<T> instance, Action<T> callback)
    {
      // A missing local file yields null right away without queueing anything.
      if (!Bravonex.Helper.FileUtils.Exists(path)) {
        callback.Call(null);
        return;
      }

      var item = new BravonexAssetDownloadQueue.Item();
      // The local file is read through the same queue as a file URL at high priority, and the
      // builder passes its result to the callback.
      item.url = "file://" + path;
      item.onFinish = (www) =>
      {
        builder.Create(www, callback);
      };
      item.onError = (string message) =>
      {
        Debug.LogError("Download error:" + message + " on " + url);
        // The error log shows the source URL rather than the local path, and the caller receives
        // null.
        callback.Call(null);
      };
      BravonexAssetDownloadQueue.Instance.Add(BravonexAssetDownloadQueue.Priority.high, item);
    }

    public void Unload(T asset)
    {
      builder.Destroy(asset);
    }


  }
}
