/*
 * A sprite loaded from the src attribute under the remote root: a texture strategy feeds a
 * TextureToSprite strategy that applies position and crop, and a cached factory is created from
 * that.
 */
using UnityEngine;
using System.Xml.Linq;
using Bravonex.Lib.Asset;
using Bravonex.Helper;

namespace ObjectModel
{
	public class NormalSpriteModel : SingleSpriteBase,IMergeSprite
	{
		IAssetStrategy<Texture2D> texStrategy;
		TextureToSprite strategy;
		AssetFactory<Sprite> factory;

		public NormalSpriteModel(XElement e,string remoteRoot) : base(e)
		{
			texStrategy = Bravonex.Asset.CreateTexture.New(remoteRoot,e.AttributeNNString("src"));
			strategy = new TextureToSprite(PixelPosition,Crop, Utility.PixelsToUnits,texStrategy);
			factory = BravonexAssetCache.Instance.CreateFactoryByStrategy(strategy);
		}

		public override IAssetStrategy<Sprite> Strategy{ get { return strategy;} }
		public override AssetFactory<Sprite> SpriteFactory { get { return factory;} }
		public IAssetStrategy<MergedTexture.IMergeMethod> MergeStrategy()
		{
			// Merging uses the raw texture rather than the sprite, and y is flipped back, so x=5,
			// y=10 (stored as 5, -10) gives offset (5, 10).
			var offset = new Vector2(PixelPosition.x,-PixelPosition.y);
			return new MergingTexture(texStrategy,offset);
		}
	}
}
