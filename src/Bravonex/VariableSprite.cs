/*
 * Creates a sprite from a rectangle the size of the given texture over a shared 1x1 dummy texture,
 * and keeps the texture beside it; Release destroys both the texture and the sprite.
 */
using UnityEngine;

namespace Bravonex
{
    public class VariableSprite
    {
        Sprite sprite;
        Texture texture;

        public VariableSprite(Texture texture, Vector2 pivot)
        {
            this.texture = texture;
            var rect = new Rect(0, 0, texture.width, texture.height);
            sprite = Sprite.Create(Dummy, rect, pivot, Utility.PixelsToUnits);
        }

        /// <summary>
        /// Shared by all instances, created on first use, and never destroyed by Release.
        /// </summary>
        static Texture2D dummy = null;

        public static Texture2D Dummy
        {
            get
            {
                if (dummy == null)
                {
                    dummy = new Texture2D(1, 1, TextureFormat.ARGB32, false);
                }

                return dummy;
            }
        }

        public Texture Texture { get { return texture; } }

        public Sprite Sprite { get { return sprite; } }
        
        /// <summary>
        /// Destroys the texture passed to the constructor, so callers must stop using it; Unity
        /// performs Object.Destroy at the end of the frame.
        /// </summary>
        public void Release()
        {
            Object.Destroy(texture);
            Object.Destroy(sprite);
        }
    }
}
