/*
 * Hands a merge method held in memory to the asset system. The strategy always reports the asset
 * as local and does nothing to download or unload it. Its load size is zero, and Load returns the
 * merge method given to the constructor. The nested classes are merge methods. BlendBase has no-op
 * pre- and post-process hooks and returns the rect unchanged. BlendAnother runs a callback that
 * draws the source into a new temporary render texture. BlendSelf runs a callback on the source
 * itself and returns that same texture.
 */
using System;
using Bravonex.Helper;

namespace Bravonex.Lib.Asset
{
  public class TextureBlending : IAssetStrategy<MergedTexture.IMergeMethod>
  {
    private string identifier;

    private MergedTexture.IMergeMethod method;

    public TextureBlending(string id, MergedTexture.IMergeMethod method)
    {
      identifier = id;
      this.method = method;
    }

    public string Id
    {
      get { return identifier; }
    }

    public void IsOnLocal(Action<bool> callback)
    {
      callback.Call(true);
    }

    public long LoadSize(MergedTexture.IMergeMethod asset)
    {
      return 0;
    }

    public void Download(bool beforeLoading, Action callback, Action onError)
    {
      callback.Call();
    }

    public void Load(AssetInstance<MergedTexture.IMergeMethod> instance, Action<MergedTexture.IMergeMethod> callback)
    {
      // The instance argument is ignored, and every Load hands back the same method object, so
      // Unload has nothing to free.
      callback.Call(method);
    }

    public void Unload(MergedTexture.IMergeMethod asset)
    {
      // Nothing to do.
    }


    public class BlendBase
    {
      public BlendBase()
      {
      }

      public void PreProcess()
      {
        // Nothing to do.
      }

      public MergedTexture.Vector22 UpdateRect(MergedTexture.Vector22 rect)
      {
        return rect;
      }

      public void PostProcess()
      {
        // Nothing to do.
      }
    }


    public class BlendAnother : BlendBase, MergedTexture.IMergeMethod
    {
      private Action<UnityEngine.Texture, UnityEngine.RenderTexture> blend;

      public BlendAnother(Action<UnityEngine.Texture, UnityEngine.RenderTexture> blend)
      {
        this.blend = blend;
      }

      public UnityEngine.RenderTexture Method(UnityEngine.RenderTexture source, UnityEngine.Vector2 leftTop, UnityEngine.Vector2 rightBottom)
      {
        // The new temporary texture copies the source's width, height, depth and format, so the
        // blend callback draws into a target of identical shape.
        UnityEngine.RenderTexture rt = UnityEngine.RenderTexture.GetTemporary(source.width, source.height, source.depth, source.format);
        blend.Call(source, rt);
        // The source goes back to the temporary pool once the blend has read it. The caller should
        // expect the source to come from GetTemporary and must use the returned texture from then
        // on.
        UnityEngine.RenderTexture.ReleaseTemporary(source);

        return rt;
      }
    }


    public class BlendSelf : BlendBase, MergedTexture.IMergeMethod
    {
      private Action<UnityEngine.RenderTexture> blend;

      public BlendSelf(Action<UnityEngine.RenderTexture> blend)
      {
        this.blend = blend;
      }

      public UnityEngine.RenderTexture Method(UnityEngine.RenderTexture source, UnityEngine.Vector2 leftTop, UnityEngine.Vector2 rightBottom)
      {
        // The callback changes the source in place, and the same texture is returned, so nothing
        // is allocated or released here.
        blend.Call(source);
        return source;
      }
    }


  }
}
