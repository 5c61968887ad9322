/*
 * Wraps a native movie decoder addressed by an integer handle. Init creates the decoder, reads the
 * frame size, and requires a power-of-two width no smaller than the height. It then builds square
 * Alpha8 textures, one luma at full width and two chroma at half width, and hands their native
 * pointers to the decoder. Each Update polls the start and end flags to raise OnReady and OnEnd
 * once, passes the frame's delta time, and issues a plugin render event. Any failure disables the
 * component, raises any missing ready and end events, then raises the error event. Destroying the
 * component releases the handle.
 */
using System;
using System.Runtime.InteropServices;
using UnityEngine;

public class FFmpegMovieDecoder : MonoBehaviour
{
  /// <summary>
  /// Every native call returns an int. Most return 0 on success, and the rendering flag queries
  /// return a negative value on error and a positive value for true.
  /// </summary>
  [DllImport("ffmpegmoviedecoder")]
  private static extern int _DecoderCreate(string filepath);

  [DllImport("ffmpegmoviedecoder")]
  private static extern int _DecoderRelease(int id);

  [DllImport("ffmpegmoviedecoder")]
  private static extern int _Play(int id);

  [DllImport("ffmpegmoviedecoder")]
  private static extern int _Pause(int id);

  [DllImport("ffmpegmoviedecoder")]
  private static extern int _GetVideoInfo(int id, out int width, out int height);

  [DllImport("ffmpegmoviedecoder")]
  private static extern int _GetStartRendering(int id);

  [DllImport("ffmpegmoviedecoder")]
  private static extern int _GetEndRendering(int id);

  [DllImport("ffmpegmoviedecoder")]
  private static extern int _SetTexture(int id,
    System.IntPtr yTexture, System.IntPtr uTexture, System.IntPtr vTexture);

  [DllImport("ffmpegmoviedecoder")]
  private static extern int _SetLoop(int id, int loop);

  [DllImport("ffmpegmoviedecoder")]
  private static extern int _SetDeltaTime(int id, float dt);

  private event Action onReady;
  private event Action onEnd;
  private event Action onError;
  public event Action OnReady
  {
    add
    {
      // Once playback has started, a newly added OnReady handler runs at once instead of being
      // stored, so late subscribers are not missed. OnEnd works the same way, while OnError
      // handlers are always stored.
      if (prevOnReady) {
        value();
      } else {
        onReady += value;
      }
    }
    remove
    {
      onReady -= value;
    }
  }
  public event Action OnEnd
  {
    add
    {
      if (prevOnEnd) {
        value();
      } else {
        onEnd += value;
      }
    }
    remove
    {
      onEnd -= value;
    }
  }
  public event Action OnError
  {
    add
    {
      onError += value;
    }
    remove
    {
      onError -= value;
    }
  }

  private void DecoderCreate(string filepath)
  {
    // One decoder per component: creating a second throws, and -1 marks that no decoder exists.
    if (id >= 0) {
      throw new Exception();
    }

    id = _DecoderCreate(filepath);
    if (id < 0) {
      throw new Exception();
    }
  }

  private void DecoderRelease()
  {
    if (id < 0) {
      return;
    }

    int val = _DecoderRelease(id);
    if (val != 0) {
      throw new Exception();
    }
    // The handle is cleared only after a successful release, so a failed release leaves it set.
    id = -1;
  }

  private void GetVideoInfo(out int width, out int height)
  {
    int val = _GetVideoInfo(id, out width, out height);
    if (val != 0) {
      throw new Exception();
    }
  }

  private bool StartRendering
  {
    get
    {
      int val = _GetStartRendering(id);
      if (val < 0) {
        throw new Exception();
      }
      return val > 0;
    }
  }

  private bool EndRendering
  {
    get
    {
      int val = _GetEndRendering(id);
      if (val < 0) {
        throw new Exception();
      }
      return val > 0;
    }
  }

  private void SetTexture(Texture2D y, Texture2D u, Texture2D v)
  {
    int val = _SetTexture(id, y.GetNativeTexturePtr(), u.GetNativeTexturePtr(), v.GetNativeTexturePtr());
    if (val != 0) {
      throw new Exception();
    }
  }

  private void SetLoop(bool l)
  {
    int val = _SetLoop(id, l ? 1 : 0);
    if (val != 0) {
      throw new Exception();
    }
  }

  private void SetDeltaTime()
  {
    int val = _SetDeltaTime(id, Time.deltaTime);
    if (val != 0) {
      throw new Exception();
    }
  }

  public int Width
  {
    get
    {
      return width;
    }
  }

  public int Height
  {
    get
    {
      return height;
    }
  }

  public bool Loop
  {
    get
    {
      return loop;
    }
    set
    {
      // The field is updated before the native call, and the call uses whatever handle is current.
      SetLoop(loop = value);
    }
  }

  public void Play()
  {
    int val = _Play(id);
    if (val != 0) {
      throw new Exception();
    }
  }

  public void Pause()
  {
    int val = _Pause(id);
    if (val != 0) {
      throw new Exception();
    }
  }

  public void Init(string filepath, out Texture2D Y, out Texture2D Cr, out Texture2D Cb)
  {
    DecoderCreate(filepath);
    GetVideoInfo(out width, out height);
    // For example, 512x288 passes, 640x360 fails because 640 is not a power of two, and 256x512
    // fails because the height exceeds the width.
    if (!Mathf.IsPowerOfTwo(width) || height > width) {
      throw new Exception();
    }

    // The textures are square at the width, so a 512x288 movie gets a 512x512 luma texture and two
    // 256x256 chroma textures.
    Y = new Texture2D(width, width, TextureFormat.Alpha8, false);
    Y.wrapMode = TextureWrapMode.Clamp;
    Y.Apply();
    Cr = new Texture2D(width / 2, width / 2, TextureFormat.Alpha8, false);
    Cr.wrapMode = TextureWrapMode.Clamp;
    Cr.Apply();
    Cb = new Texture2D(width / 2, width / 2, TextureFormat.Alpha8, false);
    Cb.wrapMode = TextureWrapMode.Clamp;
    Cb.Apply();

    // The argument order puts Cb in the decoder's u slot and Cr in its v slot.
    SetTexture(Y, Cb, Cr);
  }

  private void Awake()
  {
    // Awake runs when the component is added, which sets the handle to none and gives each event
    // an empty handler before Init is called.
    id = -1;
    width = 0;
    height = 0;
    loop = false;
    prevOnReady = false;
    prevOnEnd = false;

    onReady = () => {};
    onEnd = () => {};
    onError = () => {};
  }

  private void Update()
  {
    try {
      if (id >= 0) {
        // The flags are never reset after Awake, so each event fires at most once in the
        // component's life.
        if (!prevOnReady && StartRendering) {
          onReady();
          prevOnReady = true;
        }
        if (!prevOnEnd && EndRendering) {
          onEnd();
          prevOnEnd = true;
        }
        SetDeltaTime();
        // This is sent every frame while a decoder exists, with an event code made of a fixed base
        // plus the handle.
        GL.IssuePluginEvent(12345 + id);
      }
    } catch (Exception e) {
      // Disabling stops further polling. Missing ready and end events are raised first so waiters
      // are not left hanging, and then the error event follows.
      enabled = false;
      if (!prevOnReady) {
        onReady();
      }
      if (!prevOnEnd) {
        onEnd();
      }
      onError();
      Debug.LogException(e);
    }
  }

  private void OnDestroy()
  {
    try {
      // A release failure is logged rather than thrown out of OnDestroy.
      DecoderRelease();
    } catch (Exception e) {
      Debug.LogException(e);
    }
  }

  private int id;
  private int width;
  private int height;
  private bool loop;
  private bool prevOnReady;
  private bool prevOnEnd;
}
