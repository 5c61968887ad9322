/*
 * Wraps exactly two merge-capable sprites and forwards Strategy, SpriteFactory and MergeStrategy
 * to the first when manager.UseLargeImage is set, otherwise to the second. The setting is read on
 * every access, so values read before and after a change can come from different children. Scale
 * from scalex and scaley defaults to 1 on each axis.
 */
using UnityEngine;
using System.Linq;
using System.Xml.Linq;
using Bravonex;
using Bravonex.Helper;
using Bravonex.Lib.Asset;

namespace ObjectModel
{
	public class Large : SingleSpriteBase,IMergeSprite
	{
		IImageManager manager;
		Vector2 scale;
		IMergeSprite[] graphics;

		public Large(XElement e,IImageManager manager) : base(e)
		{
			this.manager = manager;
			scale.x = e.AttributeFloat("scalex", 1);
			scale.y = e.AttributeFloat("scaley", 1);
			graphics = this.CreateGraphics(e.Elements(), manager).ToArray();
			// Children are limited to picture or webp by the merge-source switch, and the count
			// must be exactly two.
			if (graphics.Length != 2) throw new System.Exception();
		}

		/// <summary>
		/// 拡大用の画像は拡大用の倍率を使用する
		/// 通常の画像は通常の倍率で表示する
		/// </summary>
		public override Vector2 Scale
		{
			get
			{
				if (manager.UseLargeImage) return Vector2.one;
				return scale;
			}
		}

		public override IAssetStrategy<Sprite> Strategy
		{
			get
			{
				if (manager.UseLargeImage) return graphics[0].Strategy;
				return graphics[1].Strategy;
			}
		}

		public override AssetFactory<Sprite> SpriteFactory
		{
			get { if (manager.UseLargeImage) return graphics[0].SpriteFactory; return graphics[1].SpriteFactory; }
		}

		public IAssetStrategy<MergedTexture.IMergeMethod> MergeStrategy()
		{
			if (manager.UseLargeImage) return graphics[0].MergeStrategy();
			return graphics[1].MergeStrategy();
		}
	}
}
