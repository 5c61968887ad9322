/*
 * A sprite decoded from a WebP file at src under the remote root, built and merged the same way as
 * a plain picture. When encrypted is true, encrypt_size is passed on, or -1 when that attribute is
 * absent; otherwise the size stays null.
 */
using UnityEngine;
using System.Xml.Linq;
using Bravonex.Lib.Asset;
using Bravonex.Helper;

namespace ObjectModel
{
	public class WebPSpriteModel : SingleSpriteBase,IMergeSprite
	{
		IAssetStrategy<Texture2D> texStrategy;
		AssetFactory<Sprite> factory;
		TextureToSprite strategy;

		public WebPSpriteModel(XElement e, string remoteRoot) : base(e)
		{
			int? size = null;
			if (e.AttributeBool("encrypted", false))
			{
				size = e.AttributeInt("encrypt_size", -1);
			}
			texStrategy = Bravonex.Asset.CreateWebPTexture.New(remoteRoot, e.AttributeNNString("src"), size);
			strategy = new TextureToSprite(PixelPosition,Crop, Utility.PixelsToUnits, texStrategy);
			factory = BravonexAssetCache.Instance.CreateFactoryByStrategy(strategy);
		}
		public override IAssetStrategy<Sprite> Strategy { get { return strategy; } }
		public override AssetFactory<Sprite> SpriteFactory { get { return factory; } }
		public IAssetStrategy<MergedTexture.IMergeMethod> MergeStrategy()
		{
			// y is flipped back, so a stored pixel position of (5, -10) merges at offset (5, 10).
			var offset = new Vector2(PixelPosition.x, -PixelPosition.y);
			return new MergingTexture(texStrategy, offset);
		}
	}
}
