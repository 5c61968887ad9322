/*
 * Shared base for single-sprite models: subclasses supply Strategy and SpriteFactory, and this
 * class reads the optional crop and builds display, download and load on top of that one factory.
 */
using UnityEngine;
using System.Xml.Linq;
using Bravonex.Lib.Asset;
using Bravonex.Helper;

namespace ObjectModel
{
	public abstract class SingleSpriteBase : SingleGraphicBase, IGenericGraphic,ISingleSprite
	{
		Rect? crop;
		public SingleSpriteBase(XElement e) : base(e)
		{
			crop = e.AttributeRect("crop");
		}
		protected Rect? Crop { get { return crop; } }
		public AssetFactory Factory { get { return SpriteFactory; } }
		public virtual Vector2 Scale { get { return Vector2.one; } }
		/// <summary>
		/// Adds a sprite component, records a new instance on the image and sets the image's scale;
		/// once loaded, the sprite is assigned, Variables are refreshed if present, and ImageReady
		/// is signalled.
		/// </summary>
		public void CreateGraphic(BravonexGenericImage image)
		{
			var impl = image.gameObject.AddComponent<BravonexSpriteGraphic>();
			var prepared = SpriteFactory.Create();
			image.instances.Add(prepared);
			// Scale is virtual, so Large's resolution switch also decides the displayed scale.
			image.Scale2 = Scale;
			prepared.AddLoadCallback(sprite =>
			{
				impl.Sprite = sprite;
				if (image.Variables != null) image.Variables.Refresh();
				image.ImageReady.Call();
			});
		}
		public void Reserve()
		{
			SpriteFactory.Download();
		}
		public void Load()
		{
			SpriteFactory.Create().Release();
		}
		float? ISingleSprite.Duration { get { return Duration; } }
		public abstract IAssetStrategy<Sprite> Strategy { get; }
		public abstract AssetFactory<Sprite> SpriteFactory { get; }
	}
}
