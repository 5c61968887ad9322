// Part of the Unity engine stand-in: textures, sprites, materials and the renderers. Nothing is
// drawn; textures keep their pixels and the rest keep their fields.
using System;
using System.Buffers.Binary;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using StbImageSharp;

namespace UnityEngine
{
    public enum FilterMode { Point, Bilinear, Trilinear }
    public enum TextureWrapMode { Repeat, Clamp }
    public enum TextureFormat { Alpha8 = 1, RGB24 = 3, RGBA32 = 4, ARGB32 = 5 }
    public enum RenderTextureFormat { ARGB32 = 0, Depth = 1, Default = 7 }
    public enum SpriteMeshType { FullRect, Tight }
    public enum CameraClearFlags { Skybox = 1, SolidColor = 2, Depth = 3, Nothing = 4 }

    public class Texture : Object
    {
        internal int widthField, heightField;
        public int width { get { return widthField; } }
        public int height { get { return heightField; } }
        public FilterMode filterMode { get; set; } = FilterMode.Bilinear;
        public TextureWrapMode wrapMode { get; set; }
        /// <summary>
        /// The pointer is only the instance ID wrapped in an IntPtr, not a graphics resource handle
        /// as in Unity, so native code cannot use it.
        /// </summary>
        public IntPtr GetNativeTexturePtr() { return new IntPtr(GetInstanceID()); }
    }

    // Pixels are kept bottom row first, as the engine numbers them.
    public class Texture2D : Texture
    {
        Color32[] pixels;

        public TextureFormat format { get; private set; }

        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }
        public Texture2D(int width, int height, TextureFormat format, bool mipmap) : this(width, height, format, mipmap, false) { }

        /// <summary>
        /// The mipmap and linear arguments are ignored here: no mip chain is kept and no colour
        /// space is recorded, unlike Unity.
        /// </summary>
        public Texture2D(int width, int height, TextureFormat format, bool mipmap, bool linear)
        {
            this.format = format;
            Resize(width, height);
        }

        void Resize(int w, int h)
        {
            widthField = Math.Max(0, w);
            heightField = Math.Max(0, h);
            pixels = new Color32[widthField * heightField];
        }

        public bool LoadImage(byte[] data)
        {
            ImageResult image;
            try { image = ImageResult.FromMemory(data, ColorComponents.RedGreenBlueAlpha); }
            catch (Exception) { return false; }
            Resize(image.Width, image.Height);
            for (int y = 0; y < heightField; y++)
            {
                int src = (heightField - 1 - y) * widthField * 4;
                for (int x = 0; x < widthField; x++, src += 4)
                    pixels[y * widthField + x] = new Color32(image.Data[src], image.Data[src + 1], image.Data[src + 2], image.Data[src + 3]);
            }
            if (format != TextureFormat.ARGB32) format = TextureFormat.RGBA32;
            return true;
        }

        public void LoadRawTextureData(byte[] data)
        {
            int bpp = format == TextureFormat.Alpha8 ? 1 : format == TextureFormat.RGB24 ? 3 : 4;
            if (data == null || data.Length < pixels.Length * bpp)
                throw new UnityException("LoadRawTextureData: not enough data provided (will result in overread).");
            for (int i = 0, p = 0; i < pixels.Length; i++, p += bpp)
            {
                switch (format)
                {
                    case TextureFormat.Alpha8: pixels[i] = new Color32(255, 255, 255, data[p]); break;
                    case TextureFormat.RGB24: pixels[i] = new Color32(data[p], data[p + 1], data[p + 2], 255); break;
                    case TextureFormat.ARGB32: pixels[i] = new Color32(data[p + 1], data[p + 2], data[p + 3], data[p]); break;
                    default: pixels[i] = new Color32(data[p], data[p + 1], data[p + 2], data[p + 3]); break;
                }
            }
        }

        internal override Object CloneAsset()
        {
            var copy = (Texture2D)ShallowCopy();
            copy.pixels = (Color32[])pixels.Clone();
            return copy;
        }

        public Color32[] GetPixels32() { return (Color32[])pixels.Clone(); }

        public void SetPixels(Color[] colors)
        {
            for (int i = 0; i < pixels.Length && i < colors.Length; i++) pixels[i] = colors[i];
        }


        // Nothing is rendered, so reading the active render target leaves the pixels clear.
        public void ReadPixels(Rect source, int destX, int destY) { }

        /// <summary>
        /// Does nothing, where Unity uploads the pixels to the GPU; here the loaders and SetPixels
        /// already write the array that GetPixels32 and EncodeToPNG read.
        /// </summary>
        public void Apply() { }
        // An 8-bit RGBA PNG, rows top first.
        public byte[] EncodeToPNG()
        {
            var rows = new MemoryStream();
            using (var z = new ZLibStream(rows, CompressionLevel.Fastest, true))
            {
                for (int y = heightField - 1; y >= 0; y--)
                {
                    z.WriteByte(0);
                    for (int x = 0; x < widthField; x++)
                    {
                        var c = pixels[y * widthField + x];
                        z.Write(new[] { c.r, c.g, c.b, c.a });
                    }
                }
            }
            var header = new byte[13];
            BinaryPrimitives.WriteInt32BigEndian(header, widthField);
            BinaryPrimitives.WriteInt32BigEndian(header.AsSpan(4), heightField);
            header[8] = 8;
            header[9] = 6;
            var png = new MemoryStream();
            png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 });
            WritePngChunk(png, "IHDR", header);
            WritePngChunk(png, "IDAT", rows.ToArray());
            WritePngChunk(png, "IEND", new byte[0]);
            return png.ToArray();
        }

        static void WritePngChunk(Stream png, string type, byte[] data)
        {
            var body = System.Text.Encoding.ASCII.GetBytes(type).Concat(data).ToArray();
            var number = new byte[4];
            BinaryPrimitives.WriteInt32BigEndian(number, data.Length);
            png.Write(number);
            png.Write(body);
            uint crc = 0xFFFFFFFF;
            foreach (var b in body)
            {
                crc ^= b;
                for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? 0xEDB88320 ^ (crc >> 1) : crc >> 1;
            }
            BinaryPrimitives.WriteUInt32BigEndian(number, ~crc);
            png.Write(number);
        }
    }

    public class RenderTexture : Texture
    {
        static readonly List<RenderTexture> temporaries = new List<RenderTexture>();

        public RenderTextureFormat format { get; set; }
        public int depth { get; set; }
        public static RenderTexture active { get; set; }

        public RenderTexture(int width, int height, int depth) : this(width, height, depth, RenderTextureFormat.Default) { }

        public RenderTexture(int width, int height, int depth, RenderTextureFormat format)
        {
            widthField = width;
            heightField = height;
            this.depth = depth;
            this.format = format;
        }

        /// <summary>
        /// Returns true without allocating anything, where Unity creates the GPU surface.
        /// </summary>
        public bool Create() { return true; }
        public void DiscardContents() { }
        public void DiscardContents(bool discardColor, bool discardDepth) { }

        public static RenderTexture GetTemporary(int width, int height, int depthBuffer)
        {
            return GetTemporary(width, height, depthBuffer, RenderTextureFormat.Default);
        }

        /// <summary>
        /// Always builds a new texture and never hands back one released earlier, whereas Unity
        /// reuses pooled temporaries of matching size and format.
        /// </summary>
        public static RenderTexture GetTemporary(int width, int height, int depthBuffer, RenderTextureFormat format)
        {
            var rt = new RenderTexture(width, height, depthBuffer, format);
            temporaries.Add(rt);
            return rt;
        }

        /// <summary>
        /// Only drops the texture from the list; nothing is kept for later GetTemporary calls,
        /// unlike Unity's pool.
        /// </summary>
        public static void ReleaseTemporary(RenderTexture temp) { temporaries.Remove(temp); }
    }

    public sealed class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        public Rect textureRect { get { return rect; } }
        // In pixels from the rect's bottom left corner.
        public Vector2 pivot { get; private set; }
        public float pixelsPerUnit { get; private set; }

        public Bounds bounds
        {
            get
            {
                Vector2 size = rect.size / pixelsPerUnit;
                Vector2 center = (rect.size * 0.5f - pivot) / pixelsPerUnit;
                return new Bounds(center, size);
            }
        }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) { return Create(texture, rect, pivot, 100f); }
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit) { return Create(texture, rect, pivot, pixelsPerUnit, 0, SpriteMeshType.Tight); }

        /// <summary>
        /// extrude and meshType are ignored here, unlike Unity, which uses them to build the sprite
        /// mesh.
        /// </summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit, uint extrude, SpriteMeshType meshType)
        {
            return new Sprite
            {
                texture = texture,
                rect = rect,
                pivot = Vector2.Scale(pivot, rect.size),
                pixelsPerUnit = pixelsPerUnit,
                name = texture != null ? texture.name : ""
            };
        }
    }

    public sealed class Shader : Object
    {
        /// <summary>
        /// Always true, whereas Unity reports whether the shader can run on the current hardware.
        /// </summary>
        public bool isSupported { get { return true; } }
        // Every name is found: no shader is compiled here.
        public static Shader Find(string name) { return new Shader { name = name }; }
    }

    public class Material : Object
    {
        readonly Dictionary<string, Texture> textures = new Dictionary<string, Texture>();
        readonly Dictionary<string, float> floats = new Dictionary<string, float>();
        readonly Dictionary<string, Vector4> vectors = new Dictionary<string, Vector4>();

        public Material(Shader shader) { this.shader = shader; name = shader != null ? shader.name : ""; }
        public Material(Material source) : this(source.shader)
        {
            foreach (var p in source.textures) textures[p.Key] = p.Value;
            foreach (var p in source.floats) floats[p.Key] = p.Value;
            foreach (var p in source.vectors) vectors[p.Key] = p.Value;
        }

        internal override Object CloneAsset() { return new Material(this); }

        public Shader shader { get; set; }
        public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
        public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }

        public Texture GetTexture(string propertyName) { return textures.TryGetValue(propertyName, out var t) ? t : null; }
        public void SetTexture(string propertyName, Texture texture) { textures[propertyName] = texture; }
        public float GetFloat(string propertyName) { return floats.TryGetValue(propertyName, out var f) ? f : 0f; }
        public void SetFloat(string propertyName, float value) { floats[propertyName] = value; }
        public void SetVector(string propertyName, Vector4 vector) { vectors[propertyName] = vector; }
        public void SetColor(string propertyName, Color color) { vectors[propertyName] = new Vector4(color.r, color.g, color.b, color.a); }

        public Color GetColor(string propertyName)
        {
            if (!vectors.TryGetValue(propertyName, out var v)) return Color.white;
            return new Color(v.x, v.y, v.z, v.w);
        }
    }

    public static class Graphics
    {
        /// <summary>
        /// The Blit overloads do nothing, so the destination keeps its contents; Unity draws the
        /// source into it.
        /// </summary>
        public static void Blit(Texture source, RenderTexture dest) { }
        public static void Blit(Texture source, RenderTexture dest, Material mat) { }
        public static void Blit(Texture source, RenderTexture dest, Material mat, int pass) { }
        public static void BlitMultiTap(Texture source, RenderTexture dest, Material mat, params Vector2[] offsets) { }
        public static void SetRenderTarget(RenderTexture rt) { RenderTexture.active = rt; }
    }

    public static class GL
    {
        public static void Clear(bool clearDepth, bool clearColor, Color backgroundColor) { }
        public static void IssuePluginEvent(int eventID) { }
    }

    public sealed class Camera : Behaviour
    {
        /// <summary>
        /// Unity returns only the first enabled camera tagged MainCamera, or null; this stub falls
        /// back to any enabled camera when none has that tag.
        /// </summary>
        public static Camera main
        {
            get
            {
                var cams = FindObjectsOfType<Camera>();
                return cams.FirstOrDefault(c => c.tag == "MainCamera" && c.enabled) ?? cams.FirstOrDefault(c => c.enabled);
            }
        }

        public RenderTexture targetTexture { get; set; }
        public bool orthographic { get; set; }
        public CameraClearFlags clearFlags { get; set; } = CameraClearFlags.Skybox;
        public Rect rect { get; set; } = new Rect(0f, 0f, 1f, 1f);
        public float depth { get; set; }
        public float orthographicSize { get; set; } = 5f;
        public void Render() { }
    }

    public class Renderer : Component
    {
        // A new renderer has a default material, as in Unity.
        Material[] materialsField = { new Material(Shader.Find("Standard")) };
        public bool enabled { get; set; } = true;
        public int sortingOrder { get; set; }
        /// <summary>
        /// Unity's getter gives the renderer its own copy of the material on first access; here the
        /// stored material is returned and changed directly, so one material set on two renderers
        /// changes for both.
        /// </summary>
        public Material material
        {
            get { return materialsField.Length > 0 ? materialsField[0] : null; }
            set { if (materialsField.Length == 0) materialsField = new Material[1]; materialsField[0] = value; }
        }
        public Material[] materials { get { return materialsField; } set { materialsField = value ?? new Material[0]; } }
    }

    public class MeshRenderer : Renderer
    {
        public Rendering.ShadowCastingMode shadowCastingMode { get; set; } = Rendering.ShadowCastingMode.On;
        public bool receiveShadows { get; set; } = true;
        public bool useLightProbes { get; set; } = true;
    }

    public sealed class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;
    }

    public sealed class SkinnedMeshRenderer : Renderer { }
    public sealed class Mesh : Object { }
    public struct BoneWeight { }
    public class Collider : Component { }
    public sealed class BoxCollider : Collider { }
    public sealed class CapsuleCollider : Collider { }
    public sealed class SphereCollider : Collider { }
    public sealed class MeshCollider : Collider { }

    public sealed class CanvasGroup : Behaviour
    {
        public float alpha { get; set; } = 1f;
        public bool blocksRaycasts { get; set; } = true;
    }

    public sealed class CanvasRenderer : Component { }

    public sealed class ParticleSystem : Component
    {
        public float emissionRate { get; set; } = 10f;
    }

    // No animation clips are played: a trigger or a bool set true enters the state of that name
    // at once, a bool set false leaves it.
    public sealed class Animator : Behaviour
    {
        string state = "";

        public void SetTrigger(string name) { state = name; }
        public void SetBool(string name, bool value)
        {
            if (value) state = name;
            else if (state == name) state = "";
        }
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) { return new AnimatorStateInfo(state); }
    }

    public struct AnimatorStateInfo
    {
        readonly string name;
        internal AnimatorStateInfo(string name) { this.name = name; }
        /// <summary>
        /// Compares only the plain state name; Unity also accepts the name prefixed with its layer
        /// name.
        /// </summary>
        public bool IsName(string name) { return this.name == name; }
    }
}

namespace UnityEngine.Rendering
{
    public enum ShadowCastingMode { Off, On, TwoSided, ShadowsOnly }
}
