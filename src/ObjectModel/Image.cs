/*
 * Models an image element that must have exactly one graphic child. The constructor builds the
 * graphics through GraphicFactory and throws unless there is exactly one. Create makes a prefab
 * named by the key, applies the placement, and then lets the graphic fill it. Reserve and Load go
 * straight to the graphic.
 */
using Bravonex;
using Bravonex.Helper;
using System;
using System.Linq;
using System.Xml.Linq;
using UnityEngine;

namespace ObjectModel
{
    public class Image : BaseImage, ImageInterface
    {
        protected IGenericGraphic graphic;

        public Image(XElement e, Bravonex.IImageManager manager) : base(e)
        {
            var graphics = GraphicFactory.CreateGraphics(this, e.Elements(), manager);

            // Zero graphics or more than one throws UnityException.
            if (graphics.Count() == 1)
            {
                this.graphic = graphics.First();
            }
            else
            {
                throw new UnityException("image:" + this.Key + " must has just only one graphic.");
            }
        }

        /// <summary>
        /// Virtual so Background can swap in a different prefab. SetProperty runs before the
        /// graphic is created.
        /// </summary>
        public virtual Bravonex.IImageController Create(GameObject parent)
        {
            var image = Prefab<BravonexGenericImage>.Create(this.Key, parent);
            this.SetProperty(image);

            this.graphic.CreateGraphic(image);

            return image;
        }

        public void Reserve()
        {
            this.graphic.Reserve();
        }

        public void Load()
        {
            this.graphic.Load();
        }

        /// <summary>
        /// The explicit interface members forward to the BaseImage properties.
        /// </summary>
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
