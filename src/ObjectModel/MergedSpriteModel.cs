/*
 * Builds one sprite by merging child layers: each child (picture, webp, large or a colour effect)
 * supplies a merge strategy, MergedTexture combines them in child order, and TextureToSprite turns
 * the result into a sprite at this element's position and crop. Scale comes from the first child,
 * so a merge element with no children throws at First.
 */
using UnityEngine;
using System.Linq;
using System.Xml.Linq;
using Bravonex;
using Bravonex.Lib.Asset;
using Bravonex.Helper;

namespace ObjectModel
{
	public class MergedSpriteModel : SingleSpriteBase
	{
		Vector2 scale;
		IAssetStrategy<Sprite> strategy;
		AssetFactory<Sprite> factory;

		public MergedSpriteModel(XElement e,IImageManager manager) : base(e)
		{
			var graphics = this.CreateGraphics(e.Elements(), manager);
			scale = graphics.First().Scale;

			var texStrategy = new MergedTexture(graphics.Select(m => m.MergeStrategy()));

			strategy = new TextureToSprite(PixelPosition,Crop, Utility.PixelsToUnits, texStrategy);

			factory = BravonexAssetCache.Instance.CreateFactoryByStrategy(strategy);
		}
		public override IAssetStrategy<Sprite> Strategy { get { return strategy; } }
		public override AssetFactory<Sprite> SpriteFactory { get { return factory; } }
		public override Vector2 Scale { get { return scale; } }
	}
}
