/*
 * Builds a Sprite from a texture loaded through another Texture2D strategy. The local check and
 * the download are delegated to a factory for that strategy. Load creates a texture instance,
 * registers it as a dependency of the sprite instance, and turns the loaded texture into a sprite
 * using the optional crop, the pixel offset and pixelsToUnits.
 */
using System;
using Bravonex.Helper;
using UnityEngine;

namespace Bravonex.Lib.Asset
{
  public class TextureToSprite : IAssetStrategy<Sprite>
  {
    private Vector2 pixelOffset;
    private Rect? crop;
    private float pixelsToUnits;

    private AssetFactory<Texture2D> factory;

    private string id;

    public TextureToSprite(Vector2 pixelOffset, Rect? crop, float pixelsToUnits, IAssetStrategy<Texture2D> strategy)
    {
      this.pixelOffset = pixelOffset;
      this.crop = crop;
      this.pixelsToUnits = pixelsToUnits;

      factory = BravonexAssetCache.Instance.CreateFactoryByStrategy(strategy);
      // The Id combines the offset, the crop when one is set, and the texture factory's Id.
      // Different crops or offsets over the same texture therefore get distinct ids.
      id = "TextureToSprite:" + pixelOffset.ToString();
      if (crop.HasValue) {
        id += "-" + crop.Value.ToString();
      }
      id += ":" + factory.Id;
    }

    public string Id
    {
      get { return id; }
    }

    public void IsOnLocal(Action<bool> callback)
    {
      factory.IsOnLocal(callback);
    }

    public long LoadSize(Sprite asset)
    {
      return 1;
    }

    public void Download(bool beforeLoading, Action callback, Action onError)
    {
      factory.Download(beforeLoading, callback, onError);
    }

    public void Load(AssetInstance<Sprite> instance, Action<Sprite> callback)
    {
      AssetInstance<Texture2D> texInstance = factory.Create();
      instance.DependsOn(texInstance);
      texInstance.AddLoadCallback((tex) =>
      {
        // The texture instance is released as soon as its load callback runs, before the null
        // check. A null texture yields a null sprite.
        texInstance.Release();
        if (tex == null) {
          callback.Call(null);
          return;
        }

        Rect rect;
        if (crop.HasValue) {
          Rect crop_t = crop.Value;
          // The crop's y is measured from the top, and Unity's rect starts at the bottom. For a
          // texture of height 256 with crop y 16 and height 32, the rect's y is 256 - 32 - 16 =
          // 208.
          rect = new Rect(crop_t.x, tex.height - crop_t.height - crop_t.y, crop_t.width, crop_t.height);
        } else {
          rect = new Rect(0, 0, tex.width, tex.height);
        }
        // The pixel offset is expressed as a fraction of the rect and then subtracted from the
        // centre. With a rect 64 wide and offset.x 16, pivot.x is 0.5 - 0.25 = 0.25.
        Vector2 pivot = new Vector2(pixelOffset.x / rect.width, pixelOffset.y / rect.height);

        Sprite sp = Sprite.Create(tex, rect, Vector2.one * 0.5f - pivot, pixelsToUnits);

        callback.Call(sp);
      });
    }

    public void Unload(Sprite asset)
    {
      UnityEngine.Object.Destroy(asset);
    }
  }
}
