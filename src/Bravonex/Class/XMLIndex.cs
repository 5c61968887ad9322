using System;
using System.Collections.Generic;
using System.Xml.Linq;
using UnityEngine;
using Bravonex.Asset;
using Bravonex.Helper;
using Bravonex.Lib.Asset;
using Bravonex.XML.PreProcess;

namespace Bravonex.Class
{
	/// <summary>
	/// The index file of a novel. Its root holds, besides define and include:
	/// &lt;resolution width height/&gt;, &lt;initial script/&gt;, &lt;meta key value/&gt;* and
	/// &lt;assets src encrypted/&gt; (the list of every file, for DownloadAll).
	/// </summary>
	public class XMLIndex
	{
		public ConstantValueTable Table { get; private set; }
		public string RemoteRoot { get; private set; }
		public Vector2 Resolution { get; private set; }
		public string InitialScript { get; private set; }
		public Dictionary<string, string> MetaData { get; private set; }
		public string AssetsPath { get; private set; }
		public bool AssetsEncrypted { get; private set; }

		/// <summary>
		/// With download set, the index is fetched anew first; when that fails the cached copy is
		/// read.
		/// </summary>
		public void Load(string remoteRoot, string indexPath, ConstantValueTable table, bool download, bool encrypted, Action onFinish)
		{
			var strategy = CreateStreamXML.New(remoteRoot, indexPath, encrypted);
			var factory = BravonexAssetCache.Instance.CreateFactoryByStrategy(strategy);
			if (download)
			{
				factory.Download(true, () => Read(factory, remoteRoot, table, onFinish), () => Read(factory, remoteRoot, table, onFinish));
			}
			else
			{
				Read(factory, remoteRoot, table, onFinish);
			}
		}

		void Read(AssetFactory<IStreamXML> factory, string remoteRoot, ConstantValueTable table, Action onFinish)
		{
			var instance = factory.Create();
			instance.AddLoadCallback(xml =>
			{
				instance.Release();

				MetaData = new Dictionary<string, string>();
				foreach (var e in xml)
				{
					switch (e.Name.LocalName)
					{
						case "resolution":
							Resolution = new Vector2(e.AttributeFloat("width"), e.AttributeFloat("height"));
							break;
						case "initial":
							InitialScript = e.AttributeNNString("script");
							break;
						case "meta":
							MetaData[e.AttributeNNString("key")] = e.AttributeString("value");
							break;
						case "assets":
							AssetsPath = e.AttributeNNString("src");
							AssetsEncrypted = e.AttributeBool("encrypted", false);
							break;
					}
				}

				// The script tables copy the resolution, so it is set before the defines run.
				table.Resolution = Resolution;
				var synchronize = new Synchronize();
				using (var members = synchronize.Start())
				{
					foreach (var preProcess in PreProcessParser.Parse(xml))
					{
						preProcess.Eval(table, remoteRoot, members.Add());
					}
				}

				synchronize.AddCallback(() =>
				{
					Table = table;
					RemoteRoot = remoteRoot;
					onFinish.Call();
				});
			});
		}
	}
}
