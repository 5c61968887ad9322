/*
 * Holds the placement read from an image element: key, pixel offset, scale and rotation.
 * SetProperty copies these onto an IImageController, and subclasses call it after creating their
 * controller.
 */
using Bravonex;
using Bravonex.Helper;
using System.Xml.Linq;
using UnityEngine;

namespace ObjectModel
{
    public class BaseImage
    {
        string key;
        Vector2 pixelOffset;
        Vector2 scale;
        Vector3 rotate;

        public BaseImage(XElement e)
        {
            this.key = e.AttributeStrictString("key");
            this.pixelOffset.x = e.AttributeInt("offsetx");
            // offsety is stored negated: offsety 10 becomes a pixel y of -10.
            this.pixelOffset.y = -e.AttributeInt("offsety");
            // Scale defaults to 1 on each axis when the attribute is absent.
            this.scale.x = e.AttributeFloat("scalex", 1f);
            this.scale.y = e.AttributeFloat("scaley", 1f);
            this.rotate.x = e.AttributeFloat("rotatex");
            this.rotate.y = e.AttributeFloat("rotatey");
            this.rotate.z = e.AttributeFloat("rotatez");
        }

        public string Key
        {
            get
            {
                return this.key;
            }
        }

        public Vector2 Offset
        {
            get
            {
                // Divides pixels by Utility.PixelsToUnits. With a factor of 100, a pixel offset of
                // (50, -20) gives (0.5, -0.2).
                return this.PixelOffset / Utility.PixelsToUnits;
            }
        }

        public Vector2 PixelOffset
        {
            get
            {
                return this.pixelOffset;
            }
        }

        public Vector2 Scale
        {
            get
            {
                return this.scale;
            }
        }

        public Vector3 Rotate
        {
            get
            {
                return this.rotate;
            }
        }

        /// <summary>
        /// Passes the unit-converted Offset to the controller, not PixelOffset.
        /// </summary>
        public virtual void SetProperty(IImageController image)
        {
            image.Offset = this.Offset;
            image.Scale = this.Scale;
            image.Rotate = this.rotate;
            return;
        }
    }
}
