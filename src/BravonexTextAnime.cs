/*
 * Animates a UI Image through a list of sprite frames, each held for its own duration, and loops
 * back to the first frame after the last. The Image draws only when frames are set, the image is
 * marked visible and the window is visible. The component stays disabled until frames are
 * assigned, so Update never runs without a frame list.
 */
using UnityEngine;
using UnityEngine.UI;


using Bravonex.Helper;
using Bravonex.Lib.Asset;

[RequireComponent(typeof(CanvasRenderer))]
[RequireComponent(typeof(Image))]
public class BravonexTextAnime : BravonexBehaviour , Bravonex.Prefabable {

    public struct SpriteFrame {
        public Sprite sprite;
        public float  duration;
    }

    private SpriteFrame[] spriteFrames;
    private int           spriteIndex;
    private float         count;

    public AssetInstance<Sprite[]> instance;
    private bool          imageReady;
    private bool          imageVisible;
    private bool          windowVisible;

    private Image image;
    private Image Image { get { if (image == null) image = GetComponent<Image>(); return image; } }

    private bool ImageReady {
        get { return imageReady; }
        set {
            imageReady    = value;
            Image.enabled = imageReady && imageVisible && windowVisible;
        }
    }

    public bool ImageVisible {
        get { return imageVisible; }
        set {
            imageVisible  = value;
            Image.enabled = imageReady && imageVisible && windowVisible;
        }
    }

    public bool WindowVisible {
        get { return windowVisible; }
        set {
            windowVisible = value;
            Image.enabled = imageReady && imageVisible && windowVisible;
        }
    }

    public SpriteFrame[] SpriteFrames {
        set {
            spriteFrames   = value;
            count          = 0;
            SpriteIndex    = 0;
            Image.SetNativeSize();
            ImageReady = true;
        }
    }
    
    private int SpriteIndex {
        set {
            // Wraps past the end, so index 4 of 4 frames becomes 0. It also enables the component
            // so Update starts.
            spriteIndex = value % spriteFrames.Length;
            Image.sprite = spriteFrames[spriteIndex].sprite;
            enabled = true;
        }
    }

    void Awake() {
        spriteIndex   = -1;
        count         = 0;
        enabled       = false;
        imageVisible  = false;
        imageReady    = false;
        windowVisible = true;

        Image.enabled = false;
    }

    public void OnCreate() {}

    void Update() {
        count += Time.deltaTime;
        // Carries the overshoot into the next frame and advances at most one frame per Update.
        // With a 0.1 s frame and 0.13 s accumulated, 0.03 s remains.
        if (count >= spriteFrames[spriteIndex].duration) {
            count -= spriteFrames[spriteIndex].duration;
            SpriteIndex = spriteIndex + 1;
        }
    }

    void OnDestroy() {
        // Releases the sprite asset assigned to instance.
        if (instance != null) instance.Release();
    }
}
