/*
 * Builds one texture by drawing several source textures onto a shared canvas. MergedTexture wraps
 * a list of merge-method strategies in cached factories and forwards local checks and downloads to
 * all of them. On Load it waits for every merge method before calling Create. Create runs each
 * method's PreProcess, folds their UpdateRect results into one bounding rectangle, and clears a
 * temporary render texture of that size. It then lets each method draw into that texture in list
 * order, copies the result into a new Texture2D and runs PostProcess. MergingTexture supplies such
 * a method for one texture placed at a pixel coordinate, and its MergeMethod draws with a separate
 * merge shader.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

using Bravonex.Helper;

namespace Bravonex.Lib.Asset
{
    public class MergedTexture : IAssetStrategy<UnityEngine.Texture2D>
    {
        /// <summary>
        /// Create calls these hooks in a fixed order: PreProcess on every method, then UpdateRect
        /// on every method, then Method on every method, then PostProcess on every method.
        /// </summary>
        public interface IMergeMethod
        {
            void PreProcess();
            /// <summary>
            /// Receives the rectangle gathered so far and returns it grown to cover this method's
            /// own area.
            /// </summary>
            Vector22 UpdateRect(Vector22 rect);
            /// <summary>
            /// The returned render texture is passed to the next method, and the last one returned
            /// is the texture that is read back and released.
            /// </summary>
            UnityEngine.RenderTexture Method(UnityEngine.RenderTexture source, Vector2 leftTop, Vector2 rightBottom);
            void PostProcess();
        }

        AssetFactory<IMergeMethod>[] factories;
        string identifier;

        /// <summary>
        /// An empty sequence throws. Otherwise each strategy becomes a factory from the shared
        /// asset cache, and the Id joins their Ids with "&lt;" in the given order, e.g.
        /// "MergedTexture:A&lt;B".
        /// </summary>
        public MergedTexture(IEnumerable<IAssetStrategy<IMergeMethod>> strategies)
        {
            if (strategies.Count() == 0)
            {
                throw new Exception();
            }

            factories = strategies.Select(s => BravonexAssetCache.Instance.CreateFactoryByStrategy(s)).ToArray();
            identifier = "MergedTexture:" + string.Join("<", factories.Select(f => f.Id).ToArray());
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
            // Starts true and is and-ed with each answer, so one part that is not local makes the
            // whole merged texture count as not local.
            bool result = true;

            Synchronize sync = new Synchronize();
            using (Synchronize.Members sy = sync.Start())
            {
                foreach (var factory in factories)
                {
                    Action onFinish = sy.Add();
                    factory.IsOnLocal((exist) =>
                    {
                        result = result && exist;
                        onFinish.Call();
                    });
                }
            }

            // Registered after the using block, so the member list is complete before the final
            // answer is wired up.
            sync.AddCallback(() =>
            {
                callback.Call(result);
            });
            
        }

        public long LoadSize(Texture2D asset)
        {
            return asset.LoadSize();
        }

        public void Download(bool beforeLoading, Action callback, Action onError)
        {
            // A failure from any part is routed into this one Callback holding onError, while the
            // success callback is tied to the synchronizer.
            Callback errorCallback = new Callback();
            errorCallback.AddAction(onError);
            Synchronize sync = new Synchronize();
            using (Synchronize.Members sy = sync.Start())
            {
                foreach(var factory in factories)
                {
                    factory.Download(beforeLoading, sy.Add(), () => 
                    {
                        errorCallback.Call();
                    });
                }
            }

            sync.AddCallback(callback);
        }

        public void Load(AssetInstance<Texture2D> instance, Action<Texture2D> callback)
        {
            var list = new List<AssetInstance<IMergeMethod>>();

            Synchronize sync = new Synchronize();
            using (Synchronize.Members sy = sync.Start())
            {
                foreach (var factory in factories)
                {
                    // Each part gets its own instance, and its load completion is one member of
                    // the synchronizer.
                    var methodInstance = factory.Create();
                    methodInstance.AddLoadCallback(sy.Add());

                    list.Add(methodInstance);
                }
            }

            sync.AddCallback(() =>
            {
                // If any part failed to load, the caller gets null instead of a partial merge.
                if (list.Any(m => m.Asset == null))
                {
                    callback.Call(null);
                }
                else
                {
                    callback.Call(MergedTexture.Create(list));
                }
                
                // The part instances are released after Create has copied the pixels into a new
                // texture.
                foreach(var m in list)
                {
                    m.Release();
                }
            });

            
        }

        public void Unload(Texture2D asset)
        {
            UnityEngine.GameObject.Destroy(asset);
        }



        /// <summary>
        /// Material for the clear shader, created on the first Create and shared by all instances.
        /// </summary>
        static Material clearMaterial = null;

        /// <summary>
        /// A shader missing from the project throws. An unsupported shader is instead remembered in
        /// isNotSupported, so later calls return at once.
        /// </summary>
        static void LoadShader()
        {
            if (clearMaterial != null || isNotSupported)
            {
                return;
            }

            var shader = Shader.Find("Bravonex/Lib/Asset/Clear");
            if (shader == null)
            {
                throw new Exception("No shader: Bravonex/Lib/Asset/Clear");
            }

            if (shader.isSupported)
            {
                clearMaterial = new Material(shader);
            }
            else
            {
                isNotSupported = true;
            }
            
        }
        
        public struct Vector22
        {
            public Vector2 leftTop;
            public Vector2 rightBottom;
        }

        /// <summary>
        /// Set when the clear shader is unsupported, in which case Create returns an empty 0x0
        /// texture.
        /// </summary>
        static bool isNotSupported = false;

        static UnityEngine.Texture2D Create(List<AssetInstance<IMergeMethod>> methods)
        {
            LoadShader();

            if (isNotSupported)
            {
                return new Texture2D(0, 0);
            }

            foreach(var m in methods)
            {
                m.Asset.PreProcess();
            }


            // The bounding rectangle starts at (0,0)-(0,0), so the origin is always inside it.
            // Example: a 64x32 texture at (10,20) gives (0,0)-(74,52); adding a 16x16 texture at
            // (-8,4) gives (-8,0)-(74,52), which is an 82x52 canvas.
            var leftTop = new Vector2();
            var rightBottom = new Vector2();
            foreach (var m in methods)
            {
                var rect = new Vector22();
                rect.leftTop = leftTop;
                rect.rightBottom = rightBottom;

                var newRect = m.Asset.UpdateRect(rect);

                leftTop = newRect.leftTop;
                rightBottom = newRect.rightBottom;
            }

            var size = rightBottom - leftTop;

            // The int casts truncate fractional sizes.
            var source = UnityEngine.RenderTexture.GetTemporary((int)(size.x), (int)(size.y), 0, RenderTextureFormat.ARGB32);

            var current = UnityEngine.RenderTexture.active;
            // The new temporary texture's old contents are discarded and it is cleared to
            // transparent, then the previous render target is restored.
            source.DiscardContents(true, true);
            UnityEngine.Graphics.SetRenderTarget(source);
            UnityEngine.GL.Clear(true, true, UnityEngine.Color.clear);
            UnityEngine.Graphics.SetRenderTarget(current);


            // Each method receives the render texture returned by the previous one.
            foreach (var m in methods)
            {
                source = m.Asset.Method(source, leftTop, rightBottom);
            }

            var texture = new Texture2D(source.width, source.height, TextureFormat.ARGB32, false, false);

            // ReadPixels reads from the active render texture, so source is made active for the
            // copy and the earlier target is put back afterwards.
            RenderTexture currentActiveRT = RenderTexture.active;
            RenderTexture.active = source;
            texture.ReadPixels(new Rect(0, 0, texture.width, texture.height), 0, 0);
            texture.Apply();
            RenderTexture.active = currentActiveRT;
            RenderTexture.ReleaseTemporary(source);

            // Runs only after the read-back, so settings changed in PreProcess stay in force
            // throughout the drawing.
            foreach (var m in methods)
            {
                m.Asset.PostProcess();
            }
            return texture;
        }
    }

    public class MergingTexture : IAssetStrategy<MergedTexture.IMergeMethod>
    {
        AssetFactory<Texture2D> textureFactory;
        Vector2 coord;
        string id;

        /// <summary>
        /// The Id records the truncated integer coordinate and the texture factory's Id, e.g. coord
        /// (10.7, 20) with factory "T" gives "MergingTexture:(10,20)-T".
        /// </summary>
        public MergingTexture(IAssetStrategy<Texture2D> strategy, Vector2 coord)
        {
            textureFactory = BravonexAssetCache.Instance.CreateFactoryByStrategy(strategy);
            this.coord = coord;
            id = string.Format("MergingTexture:({0:d},{1:d})-{2:s}", (int)coord.x, (int)coord.y, textureFactory.Id);
        }

        public string Id
        {
            get
            {
                return id;
            }
        }

        public void IsOnLocal(Action<bool> callback)
        {
            textureFactory.IsOnLocal(callback);
        }

        public long LoadSize(MergedTexture.IMergeMethod asset)
        {
            return 0;
        }

        public void Download(bool beforeLoading, Action callback, Action onError)
        {
            textureFactory.Download(beforeLoading, callback, onError);
        }

        public void Load(AssetInstance<MergedTexture.IMergeMethod> instance, Action<MergedTexture.IMergeMethod> callback)
        {
            // The texture instance is tied to the caller's instance through DependsOn, and this
            // local reference is released once the load callback has run.
            var textureInstance = textureFactory.Create();
            instance.DependsOn(textureInstance);
            textureInstance.AddLoadCallback((tex) =>
            {
                if(tex == null)
                {
                    callback.Call(null);
                }
                else
                {
                    callback.Call(new MergeMethod(tex, coord));
                }

                textureInstance.Release();
            });
        }

        public void Unload(MergedTexture.IMergeMethod asset)
        {

        }

        public class MergeMethod : MergedTexture.IMergeMethod
        {

            UnityEngine.Texture2D texture;
            UnityEngine.Vector2 coord;
            UnityEngine.Vector2 size;
            UnityEngine.FilterMode filterMode;

            /// <summary>
            /// Set when the merge shader is unsupported, in which case Method returns the render
            /// texture untouched.
            /// </summary>
            static bool isNotSupported = false;

            /// <summary>
            /// Stores the texture's size and its current filter mode, so PostProcess can restore
            /// the filter that PreProcess overrides.
            /// </summary>
            public MergeMethod(Texture2D texture, Vector2 coord)
            {
                this.texture = texture;
                this.coord = coord;

                size = new Vector2(texture.width, texture.height);
                filterMode = texture.filterMode;
            }

            static Material material = null;

            /// <summary>
            /// Point filtering makes the blit copy texels without blending neighbouring ones.
            /// </summary>
            public void PreProcess()
            {
                texture.filterMode = UnityEngine.FilterMode.Point;
            }
            public MergedTexture.Vector22 UpdateRect(MergedTexture.Vector22 rect)
            {
                // This texture covers the area from coord to coord + size, in pixels.
                var leftTop = coord;
                var rightBottom = size + coord;

                rect.leftTop.x = Mathf.Min(rect.leftTop.x, leftTop.x);
                rect.leftTop.y = Mathf.Min(rect.leftTop.y, leftTop.y);
                rect.rightBottom.x = Mathf.Max(rect.rightBottom.x, rightBottom.x);
                rect.rightBottom.y = Mathf.Max(rect.rightBottom.y, rightBottom.y);

                return rect;
            }
            public UnityEngine.RenderTexture Method(UnityEngine.RenderTexture source, Vector2 leftTop, Vector2 rightBottom)
            {
                LoadShader();

                if (isNotSupported)
                {
                    return source;
                }

                var size = rightBottom - leftTop;
                // Gives the center of this texture relative to the canvas's left-top corner.
                // Example: a 64x32 texture at (10,20) on a canvas starting at (-8,0) with size
                // 82x52 has center (50,36), so _Rect becomes (50/82, 36/52, 64/82, 32/52).
                var coord = this.coord + this.size * 0.5f - leftTop;

                var rect = new Vector4(coord.x / size.x, coord.y / size.y, this.size.x / size.x, this.size.y / size.y);

                material.SetVector("_Rect", rect);


                // Draws into the given render texture and returns that same texture as the next
                // method's input.
                UnityEngine.Graphics.Blit(texture, source, material);

                return source;
            }
            public void PostProcess()
            {
                texture.filterMode = filterMode;
            }


            /// <summary>
            /// Loads lazily in the same way as MergedTexture.LoadShader, but for the merge shader
            /// and its own static material.
            /// </summary>
            static void LoadShader()
            {
                if (material != null || isNotSupported)
                {
                    return;
                }

                var shader = Shader.Find("Bravonex/Lib/Asset/Merge");
                if (shader == null)
                {
                    throw new Exception("No shader: Bravonex/Lib/Asset/Merge");
                }

                if (shader.isSupported)
                {
                    material = new Material(shader);
                }
                else
                {
                    isNotSupported = true;
                }

            }
        }
    }
}
