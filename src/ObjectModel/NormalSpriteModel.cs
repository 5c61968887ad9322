using UnityEngine;
using System.Xml.Linq;
using Bravonex.Lib.Asset;
using Bravonex.Helper;

namespace ObjectModel
{
	public class NormalSpriteModel : SingleSpriteBase,IMergeSprite
	{
		IAssetStrategy<Texture2D> texStorategy;
		TextureToSprite storategy;
		AssetFactory<Sprite> factory;

		public NormalSpriteModel(XElement e,string remoteRoot) : base(e)
		{
			// The src attribute is required and is resolved against the manager's remote root.
			texStorategy = Bravonex.Asset.CreateTexture.New(remoteRoot,e.AttributeNNString("src"));
			storategy = new TextureToSprite(PixelPosition,Crop, Utility.PixelsToUnits,texStorategy);
			factory = BravonexAssetCache.Instance.CreateFactoryByStrategy(storategy);
		}

		public override IAssetStrategy<Sprite> Storategy{ get { return storategy;} }
		public override AssetFactory<Sprite> SpriteFactory { get { return factory;} }
		public IAssetStrategy<MergedTexture.IMergeMethod> MergeStorategy()
		{
			// The y negation done in Graphic is undone here, so merge offsets use the XML's
			// downward y.
			var offset = new Vector2(PixelPosition.x,-PixelPosition.y);
			return new MergingTexture(texStorategy,offset);
		}
	}
}
