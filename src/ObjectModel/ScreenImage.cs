/*
 * Holds any number of graphics, zero included, and only preloads them. Create throws
 * NotSupportedException, so callers read Graphics instead of creating a controller.
 */
using Bravonex;
using Bravonex.Helper;
using Bravonex.Lib.Asset;
using System;
using System.Linq;
using System.Xml.Linq;
using UnityEngine;

namespace ObjectModel
{
    public class ScreenImage : BaseImage, ImageInterface
    {
        ISpriteGraphic[] graphics;

        public ScreenImage(XElement e, Bravonex.IImageManager manager) : base(e)
        {
            // Unlike Image and Single, there is no count check here.
            this.graphics = GraphicFactory.CreateGraphics(this, e.Elements(), manager).ToArray();
        }

        public ISpriteGraphic[] Graphics { get { return this.graphics; } }

        public IImageController Create(GameObject parent)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Reserve starts every sprite download; Load creates each sprite asset and releases it at
        /// once.
        /// </summary>
        public void Reserve()
        {
            foreach (var graphic in this.graphics)
            {
                graphic.SpriteFactory.Download(false);
            }
        }

        public void Load()
        {
            foreach (var graphic in this.graphics)
            {
                // The instance is released right after creation, so nothing here keeps a reference
                // to the sprite.
                graphic.SpriteFactory.Create().Release();
            }
        }

        string ImageInterface.Key
        {
            get
            {
                return this.Key;
            }
        }

        Vector2 ImageInterface.Offset
        {
            get
            {
                return this.Offset;
            }
        }

        Vector2 ImageInterface.PixelOffset
        {
            get
            {
                return this.PixelOffset;
            }
        }

        Vector2 ImageInterface.Scale
        {
            get
            {
                return this.Scale;
            }
        }
    }
}
