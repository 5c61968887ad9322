/*
 * Loads a list of sprites as one array asset. Each sprite strategy becomes a cached factory, and
 * local checks and downloads fan out to all of them. Load creates one instance per sprite, waits
 * for all of them through a synchronizer, and returns the sprites in the order the strategies were
 * given. The array counts as local only if every sprite is local.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

using Bravonex.Helper;

namespace Bravonex.Lib.Asset
{
    public class SpriteSet : IAssetStrategy<Sprite[]>
    {
        AssetFactory<Sprite>[] sprites;
        string identifier;

        public SpriteSet(IEnumerable<IAssetStrategy<Sprite>> sprites)
        {
            this.sprites = sprites.Select(s => BravonexAssetCache.Instance.CreateFactoryByStrategy(s)).ToArray();
            // The Id joins the sprite strategies' own Ids with "+", e.g. "SpriteSet:a+b".
            identifier = "SpriteSet:" + sprites.Select(spr => spr.Id).Aggregate((a, b) => a + "+" + b);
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
            bool result = true;

            Synchronize sync = new Synchronize();
            using (Synchronize.Members sy = sync.Start())
            {
                foreach (var factory in sprites)
                {
                    Action onFinish = sy.Add();
                    factory.IsOnLocal((exist) =>
                    {
                        // A single false answer makes the result false, whatever order the answers
                        // arrive in.
                        result = result && exist;
                        onFinish.Call();
                    });
                }
            }

            sync.AddCallback(() =>
            {
                callback.Call(result);
            });

        }

        public long LoadSize(Sprite[] asset)
        {
            // The size reported is the number of sprites in the array.
            return asset.Length;
        }

        public void Download(bool beforeLoading, Action callback, Action onError)
        {
            // A failure from any sprite goes to this Callback holding onError, while success waits
            // on the synchronizer.
            Callback errorCallback = new Callback();
            errorCallback.AddAction(onError);
            Synchronize sync = new Synchronize();
            using (Synchronize.Members sy = sync.Start())
            {
                foreach (var factory in sprites)
                {
                    factory.Download(beforeLoading, sy.Add(), () =>
                    {
                        errorCallback.Call();
                    });
                }
            }

            sync.AddCallback(callback);
        }

        public void Load(AssetInstance<Sprite[]> instance, Action<Sprite[]> callback)
        {
            var list = new List<AssetInstance<Sprite>>();

            Synchronize sync = new Synchronize();
            using (Synchronize.Members sy = sync.Start())
            {
                foreach (var factory in sprites)
                {
                    var methodInstance = factory.Create();
                    methodInstance.AddLoadCallback(sy.Add());

                    // Each sprite instance is tied to the array's instance through DependsOn.
                    instance.DependsOn(methodInstance);

                    list.Add(methodInstance);
                }
            }

            sync.AddCallback(() =>
            {
                // If any sprite failed to load, the caller gets null rather than a shorter array.
                if (list.Any(s => s.Asset == null))
                {
                    callback.Call(null);
                }
                else
                {
                    callback.Call(list.Select(i => i.Asset).ToArray());
                }

                // The local references are released after the array has been handed to the caller.
                foreach (var s in list)
                {
                    s.Release();
                }
            });


        }

        public void Unload(Sprite[] asset)
        {
        }
    }
}
