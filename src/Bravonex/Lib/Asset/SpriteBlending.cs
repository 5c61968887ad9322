/*
 * Makes a new sprite from a base sprite by running a chain of blend actions over its texture on
 * the GPU. Each blend reads one texture and writes a temporary render texture. The last result is
 * copied into a new Texture2D, and a sprite is built from it using the base sprite's rect, pivot
 * and pixels-per-unit value. Downloads and local checks go to the base sprite's factory.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;
using Bravonex.Helper;

namespace Bravonex.Lib.Asset
{
    public class SpriteBlending : IAssetStrategy<Sprite>
    {
        /// <summary>
        /// id names the step within the strategy Id, and blend receives the source texture and the
        /// target render texture.
        /// </summary>
        public struct Blend
        {
            public string id;
            public Action<UnityEngine.Texture, UnityEngine.RenderTexture> blend;
        }

        string identifier;

        AssetFactory<Sprite> baseSpriteFactory;
        Action<UnityEngine.Texture, UnityEngine.RenderTexture>[] blends;

        public SpriteBlending(IAssetStrategy<Sprite> baseSprite, IEnumerable<Blend> blends)
        {
            this.baseSpriteFactory = BravonexAssetCache.Instance.CreateFactoryByStrategy(baseSprite);

            var blendArray = blends.ToArray();

            // Blend ids are appended to the base factory's Id with "<", e.g. base "S" with blends
            // "a" and "b" gives "SpriteBlending:S<a<b".
            identifier = "SpriteBlending:" + blendArray.Select(b => b.id).Aggregate(baseSpriteFactory.Id, (a, b) => a + "<" + b);

            this.blends = blendArray.Select(b => b.blend).ToArray();
        }

        public string Id
        {
            get
            {
                return identifier;
            }
        }

        public void IsOnLocal(Action<bool> callback)
        {
            baseSpriteFactory.IsOnLocal(callback);
        }

        public long LoadSize(Sprite asset)
        {
            return asset.texture.LoadSize();
        }

        public void Download(bool beforeLoading, Action callback, Action onError)
        {
            baseSpriteFactory.Download(beforeLoading, callback, onError);
        }

        public void Load(AssetInstance<Sprite> instance, Action<Sprite> callback)
        {
            var baseInstance = baseSpriteFactory.Create();
            instance.DependsOn(baseInstance);
            baseInstance.AddLoadCallback((baseSprite) =>
            {
                baseInstance.Release();
                if (baseSprite == null)
                {
                    callback.Call(null);
                    return;
                }

                int width = baseSprite.texture.width;
                int height = baseSprite.texture.height;

                var temp = RenderTexture.GetTemporary(width, height, 0, RenderTextureFormat.ARGB32);
                // With no blend the base texture is copied as it is.
                if (blends.Length == 0)
                {
                    Graphics.Blit(baseSprite.texture, temp);
                }
                // The first blend reads the base texture directly. Each later blend reads the
                // previous result into a new temporary texture, and the previous one is released
                // after use.
                foreach (var action in blends.Take(1))
                {
                    action.Call(baseSprite.texture, temp);
                }
                foreach (var action in blends.Skip(1))
                {
                    var previous = temp;
                    temp = RenderTexture.GetTemporary(width, height, 0, RenderTextureFormat.ARGB32);
                    action.Call(previous, temp);

                    RenderTexture.ReleaseTemporary(previous);
                }

                Texture2D texture = new Texture2D(width, height, TextureFormat.ARGB32, false);

                // ReadPixels reads from the active render texture. Afterwards the active texture
                // is set to null rather than restored to its earlier value.
                RenderTexture.active = temp;
                texture.ReadPixels(new Rect(0, 0, width, height), 0, 0);
                texture.Apply();
                RenderTexture.active = null;

                RenderTexture.ReleaseTemporary(temp);

                // Turns the bounds center into a fraction of the sprite size to rebuild the pivot.
                // Example: a bottom-center pivot puts the center at (0, h/2), which becomes (0,
                // 0.5) and gives pivot (0.5, 0).
                var center = baseSprite.bounds.center;
                center.x /= baseSprite.bounds.size.x;
                center.y /= baseSprite.bounds.size.y;

                callback.Call(Sprite.Create(texture, baseSprite.rect, Vector2.one * 0.5f - (Vector2)center, baseSprite.PixelsToUnits(), 0, SpriteMeshType.FullRect));
            });
        }

        /// <summary>
        /// Load created both the sprite and its texture, so both are destroyed.
        /// </summary>
        public void Unload(Sprite asset)
        {
            GameObject.Destroy(asset.texture);
            GameObject.Destroy(asset);
        }


    }
}
