using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Xml;
using System.Xml.Linq;
using UnityEngine;
using Bravonex.Helper;
using Bravonex.Lib.Thread;

namespace Bravonex.Lib.Asset
{
	// The storage manager hands the bytes over on the worker thread: the builders do the work that
	// needs no Unity object there, and give the asset to the main thread.

	public class RawBuilder : IAssetBuilder<byte[]>
	{
		public long LoadSize(byte[] asset)
		{
			return asset.Length;
		}

		public void Create(byte[] data, Action<byte[]> callback)
		{
			ThreadQueue.Sync(() => callback.Call(data));
		}

		public void Destroy(byte[] asset)
		{
		}
	}

	public class TextBuilder : IAssetBuilder<string>
	{
		public long LoadSize(string asset)
		{
			return asset.Length * 2;
		}

		public void Create(byte[] data, Action<string> callback)
		{
			var text = new StreamReader(new MemoryStream(data), Encoding.UTF8).ReadToEnd();
			ThreadQueue.Sync(() => callback.Call(text));
		}

		public void Destroy(string asset)
		{
		}
	}

	public class StreamXMLBuilder : IAssetBuilder<IStreamXML>
	{
		// Encrypted files are read as they are: no decoder here.
		bool encrypt;

		public StreamXMLBuilder(bool encrypt)
		{
			this.encrypt = encrypt;
		}

		public long LoadSize(IStreamXML asset)
		{
			return asset.Size;
		}

		public void Create(byte[] data, Action<IStreamXML> callback)
		{
			ThreadQueue.Sync(() => callback.Call(new StreamXML(data)));
		}

		public void Destroy(IStreamXML asset)
		{
		}

		/// <summary>
		/// Parses while it is enumerated, so a long script is read on the thread that walks it.
		/// </summary>
		class StreamXML : IStreamXML
		{
			byte[] data;

			public StreamXML(byte[] data)
			{
				this.data = data;
			}

			public long Size
			{
				get { return data.Length; }
			}

			public IEnumerator<XElement> GetEnumerator()
			{
				using (var reader = XmlReader.Create(new MemoryStream(data)))
				{
					reader.MoveToContent();
					reader.Read();
					while (!reader.EOF)
					{
						if (reader.NodeType == XmlNodeType.Element)
						{
							yield return (XElement)XNode.ReadFrom(reader);
						}
						else
						{
							reader.Read();
						}
					}
				}
			}

			IEnumerator IEnumerable.GetEnumerator()
			{
				return GetEnumerator();
			}
		}
	}

	public class Texture2DBuilder : IAssetBuilder<Texture2D>
	{
		public long LoadSize(Texture2D asset)
		{
			return asset.LoadSize();
		}

		public void Create(byte[] data, Action<Texture2D> callback)
		{
			ThreadQueue.Sync(() =>
			{
				var texture = new Texture2D(2, 2);
				texture.LoadImage(data);
				callback.Call(texture);
			});
		}

		public void Destroy(Texture2D asset)
		{
			UnityEngine.Object.Destroy(asset);
		}
	}

	public class WebPTextureBuilder : IAssetBuilder<Texture2D>
	{
		// Encrypted files are read as they are: no decoder here.
		int? encryptSize;

		public WebPTextureBuilder(int? encryptSize)
		{
			this.encryptSize = encryptSize;
		}

		public long LoadSize(Texture2D asset)
		{
			return asset.LoadSize();
		}

		/// <summary>
		/// Decodes on the calling thread and makes the texture on the main thread; a broken file
		/// gives null.
		/// </summary>
		public void Create(byte[] data, Action<Texture2D> callback)
		{
			WebPDecoder decoder;
			try
			{
				decoder = new WebPDecoder(data);
			}
			catch (WebPDecodeException e)
			{
				ThreadQueue.Sync(() =>
				{
					Debug.LogException(e);
					callback.Call(null);
				});
				return;
			}
			ThreadQueue.Sync(() => callback.Call(decoder.Convert()));
		}

		public void Destroy(Texture2D asset)
		{
			UnityEngine.Object.Destroy(asset);
		}
	}

	public class AudioClipBuilder : IWWWAssetBuilder<AudioClip>
	{
		public long LoadSize(AudioClip asset)
		{
			return asset.samples * asset.channels * 2;
		}

		public void Create(WWW data, Action<AudioClip> callback)
		{
			callback.Call(data.GetAudioClip(false));
		}

		public void Destroy(AudioClip asset)
		{
			UnityEngine.Object.Destroy(asset);
		}
	}
}
