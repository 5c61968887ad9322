// Part of the Unity engine stand-in: fonts and text layout types.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum FontStyle { Normal, Bold, Italic, BoldAndItalic }
    public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }
    public enum HorizontalWrapMode { Wrap, Overflow }
    public enum VerticalWrapMode { Truncate, Overflow }

    public struct CharacterInfo
    {
        public int index;
        public int size;
        public FontStyle style;
        public int advance { get; set; }
    }

    public struct UIVertex
    {
        public Vector3 position;
        public Vector3 normal;
        public Color32 color;
        public Vector2 uv0;
        public Vector2 uv1;
        public Vector4 tangent;
    }

    // No glyphs are rasterised: requested characters get an advance of the font size (half of it
    // for ASCII) and the font's texture stays blank.
    public sealed class Font : Object
    {
        readonly Dictionary<(char, int, FontStyle), CharacterInfo> glyphs = new Dictionary<(char, int, FontStyle), CharacterInfo>();

        public static event Action<Font> textureRebuilt;

        public Font() { }
        public Font(string name) { this.name = name; }

        public Material material { get; set; } = new Material(Shader.Find("UI/Default Font")) { mainTexture = new Texture2D(1, 1) };
        public string[] fontNames { get; set; } = new string[0];
        public CharacterInfo[] characterInfo { get { return glyphs.Values.ToArray(); } set { } }

        public void RequestCharactersInTexture(string characters, int size = 0, FontStyle style = FontStyle.Normal)
        {
            bool added = false;
            foreach (char c in characters ?? "")
            {
                var key = (c, size, style);
                if (glyphs.ContainsKey(key)) continue;
                int advance = c < 128 ? (size + 1) / 2 : size;
                glyphs[key] = new CharacterInfo { index = c, size = size, style = style, advance = advance };
                added = true;
            }
            if (added) textureRebuilt?.Invoke(this);
        }

        public bool GetCharacterInfo(char ch, out CharacterInfo info, int size = 0, FontStyle style = FontStyle.Normal)
        {
            return glyphs.TryGetValue((ch, size, style), out info);
        }
    }
}
