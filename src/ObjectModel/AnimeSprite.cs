/*
 * Builds an animated sprite model from an XML element: every child element becomes a sprite, each
 * sprite gets one frame duration, and all sprite strategies are combined into one SpriteSet whose
 * factory is shared by Create, Reserve and Load. Create makes a prefab controller and hands it
 * that factory with the per-frame durations, Reserve downloads through the factory, and Load
 * creates an instance and releases it at once.
 */
using UnityEngine;
using System.Linq;
using System.Xml.Linq;
using Bravonex;
using Bravonex.Lib.Asset;
using Bravonex.Helper;

namespace ObjectModel
{
	public class AnimeSprite : BaseImage,ImageInterface
{
		/// <summary>
		/// Element-level fallback duration for frames that set none; null when the attribute is
		/// absent.
		/// </summary>
		float? duration;
		float[] durations;
		AssetFactory<Sprite[]> factory;

		public AnimeSprite(XElement e,IImageManager manager) : base(e)
		{
			duration = e.AttributeFloat("duration", null);

			var graphics = this.CreateGraphics(e.Elements(), manager);

			durations = graphics
				.Select(spr =>
				{
					// A frame's own duration wins over the element's, and the value is scaled by
					// 0.001, so 200 becomes 0.2.
					var d = spr.Duration.HasValue ? spr.Duration : duration;
					if (!d.HasValue) throw new System.Exception("There is sprite without duraiton in " + Key);
					return d.Value * 0.001f;
				})
				.ToArray();

			// Durations and strategies both come from the same materialised graphics array, so
			// index i of durations always belongs to frame i of the set.
			var com = new SpriteSet(graphics.Select(spr => spr.Strategy));

			factory = BravonexAssetCache.Instance.CreateFactoryByStrategy(com);
		}
		public Bravonex.IImageController Create(GameObject parent)
		{
			var instance = Prefab<BravonexAnimeSpriteImage>.Create(Key, parent);
			instance.model = this;
			SetProperty(instance);
			instance.Create(factory,durations);
			return instance;
		}
		public void Reserve()
		{
			factory.Download();
		}
		public void Load()
		{
			factory.Create().Release();
		}
		/// <summary>
		/// アニメーションにロードが必要な場合があるので専用のProperty
		/// </summary>
		public AssetFactory<Sprite[]> AnimeFactory{get{ return factory;} }
		public float[] Durations{get{ return durations;} }

		string ImageInterface.Key { get { return Key; } }
		Vector2 ImageInterface.Offset{ get { return Offset; } }
		Vector2 ImageInterface.PixelOffset { get { return PixelOffset; } }
		Vector2 ImageInterface.Scale { get { return Scale; } }
	}
}
