/*
 * Chooses between up to three sprite factories (lowResolutionSprite, laminateSprite,
 * rawResolutionSprite), taken from the child elements in that order. Status resolves the manager's
 * UseLaminate preference against which factories exist, and CreateGraphic, Reserve and Load each
 * act on that resolved status. In the enabled case CreateGraphic waits for both the base sprite
 * and the laminate sprite before setting up a laminate component and signalling the image ready.
 */
using UnityEngine;
using System.Linq;
using System.Xml.Linq;
using Bravonex;
using Bravonex.Helper;
using Bravonex.Lib.Asset;

namespace ObjectModel
{
	public class Laminate : SingleGraphicBase, IGenericGraphic
	{
		/// <summary>
		/// Kept so the preference is read on every call rather than fixed at construction.
		/// </summary>
		IImageManager manager;
		AssetFactory<Sprite> rawResolutionSprite;
		AssetFactory<Sprite> lowResolutionSprite;
		AssetFactory<Sprite> laminateSprite;

		public Laminate(XElement e,IImageManager manager) : base(e)
		{
			this.manager = manager;
			var sprites = this.CreateGraphics(e.Elements(), manager).ToArray();
			// One child sets only lowResolutionSprite, two add laminateSprite, three add
			// rawResolutionSprite; zero or more than three throws.
			switch (sprites.Length)
			{
				case 1:
					lowResolutionSprite = sprites[0].SpriteFactory;
					break;
				case 2:
					lowResolutionSprite = sprites[0].SpriteFactory;
					laminateSprite = sprites[1].SpriteFactory;
					break;
				case 3:
					lowResolutionSprite = sprites[0].SpriteFactory;
					laminateSprite = sprites[1].SpriteFactory;
					rawResolutionSprite = sprites[2].SpriteFactory;
					break;
				default:
					throw new System.Exception();
			}
		}
		public void CreateGraphic(BravonexGenericImage image)
		{
			// With preference rawOnly and only two children, the status resolves to disabled and
			// lowResolutionSprite is shown.
			var status = Status(manager.UseLaminate);
			if (status == LaminateStatus.disabled || status == LaminateStatus.rawOnly)
			{
				AssetInstance<Sprite> graphic = null;
				switch (status)
				{
					case LaminateStatus.disabled:
						graphic = lowResolutionSprite.Create();
						break;
					case LaminateStatus.rawOnly:
						graphic = rawResolutionSprite.Create();
						break;
				}
				image.instances.Add(graphic);
				var impl = image.gameObject.AddComponent<BravonexSpriteGraphic>();
				// When the sprite arrives it is assigned, Variables are refreshed if present, and
				// ImageReady is signalled.
				graphic.AddLoadCallback(sprite =>
				{
					impl.Sprite = sprite;
					if (image.Variables != null) image.Variables.Refresh();
					image.ImageReady.Call();
				});
				return;
			}
			else if (status == LaminateStatus.enabled)
			{
				var imageInstance = lowResolutionSprite.Create();
				image.instances.Add(imageInstance);
				var laminateInstance = laminateSprite.Create();
				image.instances.Add(laminateInstance);
				// Each load callback reports to its own member of the sync, so the callback added
				// below depends on both loads, not on either one.
				var sync = new Synchronize();
				using(var members = sync.Start())
				{
					var callback1 = members.Add();
					imageInstance.AddLoadCallback(im => callback1.Call());
					var callback2 = members.Add();
					laminateInstance.AddLoadCallback(im => callback2.Call());
				}

				var laminate = image.gameObject.AddComponent<BravonexLaminateGraphic>();
				sync.AddCallback(() =>
				{
					laminate.Sprite = imageInstance.Asset;
					// Only the texture of the laminate sprite is used, as an overlay for the base
					// sprite.
					laminate.LaminateTexture = laminateInstance.Asset.texture;
					if (image.Variables != null) image.Variables.Refresh();
					image.ImageReady.Call();
				});
			}
			else
			{
				throw new System.NotImplementedException();
			}
		}

		/// <summary>
		/// Downloads only the factories that the resolved status will use in CreateGraphic.
		/// </summary>
		public void Reserve()
		{
			switch(Status(manager.UseLaminate))
			{
				case LaminateStatus.disabled:
					lowResolutionSprite.Download();
					break;
				case LaminateStatus.enabled:
					lowResolutionSprite.Download();
					laminateSprite.Download();
					break;
				case LaminateStatus.rawOnly:
					rawResolutionSprite.Download();
					break;
				default:
					throw new System.NotImplementedException();
			}
		}

		/// <summary>
		/// Creates and at once releases an instance of each factory the resolved status needs.
		/// </summary>
		public void Load()
		{
			switch (Status(manager.UseLaminate))
			{
				case LaminateStatus.disabled:
					lowResolutionSprite.Create().Release();
					break;
				case LaminateStatus.enabled:
					lowResolutionSprite.Create().Release();
					laminateSprite.Create().Release();
					break;
				case LaminateStatus.rawOnly:
					rawResolutionSprite.Create().Release();
					break;
				default:
					throw new System.NotImplementedException();
			}
		}

		/// <summary>
		/// Falls back to disabled when the requested factory is absent; disabled is always usable
		/// because every accepted child count sets lowResolutionSprite.
		/// </summary>
		LaminateStatus Status(LaminateStatus preference)
		{
			switch(preference)
			{
				case LaminateStatus.disabled:
					return LaminateStatus.disabled;

				case LaminateStatus.enabled:
					if (laminateSprite != null) return LaminateStatus.enabled;
					return LaminateStatus.disabled;

				case LaminateStatus.rawOnly:
					if (rawResolutionSprite != null) return LaminateStatus.rawOnly;
					return LaminateStatus.disabled;

				default:
					throw new System.NotImplementedException();
			}
		}
	}
}
