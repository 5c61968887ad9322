/*
 * Keeps two waiting queues and a list of running WWW requests. Add only enqueues; each Update
 * reports finished requests, then starts queued items until four run. High items start first, but
 * a running normal one is never stopped for them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Bravonex.Lib.Asset
{
	/// <summary>
	/// Downloads through WWW, a few at a time, high priority items first. BravonexThreadTrigger
	/// drives it each frame.
	/// </summary>
	public class BravonexAssetDownloadQueue
	{
		public enum Priority
		{
			high,
			normal,
		}

		public class Item
		{
			public string url;
			public Action<WWW> onFinish;
			public Action<string> onError;
		}

		const int parallel = 4;

		static readonly BravonexAssetDownloadQueue instance = new BravonexAssetDownloadQueue();

		public static BravonexAssetDownloadQueue Instance { get { return instance; } }

		Queue<Item> high = new Queue<Item>();
		Queue<Item> normal = new Queue<Item>();
		List<KeyValuePair<Item, WWW>> loading = new List<KeyValuePair<Item, WWW>>();

		public void Add(Priority priority, Item item)
		{
			(priority == Priority.high ? high : normal).Enqueue(item);
		}

		/// <summary>
		/// Drops the items not started yet.
		/// </summary>
		public void Cancel()
		{
			// Running requests are not touched and still report through Update.
			high.Clear();
			normal.Clear();
		}

		public void Update()
		{
			// ToArray copies the finished pairs first, because the loop removes them from loading.
			foreach (var pair in loading.Where(p => p.Value.isDone).ToArray())
			{
				loading.Remove(pair);
				// A null or empty error counts as success.
				if (string.IsNullOrEmpty(pair.Value.error))
				{
					pair.Key.onFinish.Call(pair.Value);
				}
				else
				{
					pair.Key.onError.Call(pair.Value.error);
				}
			}

			while (loading.Count < parallel && high.Count + normal.Count > 0)
			{
				var item = (high.Count > 0 ? high : normal).Dequeue();
				loading.Add(new KeyValuePair<Item, WWW>(item, new WWW(item.url)));
			}
		}
	}
}
