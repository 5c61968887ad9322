using Bravonex.Helper;
using System.Xml.Linq;
using UnityEngine;

namespace ObjectModel
{
    /// <summary>
    /// Background differs from Image only in the prefab it instantiates, BravonexBackImage instead of
    /// BravonexGenericImage.
    /// </summary>
    public class Background : Image
    {
        public Background(XElement e, Bravonex.IImageManager manager) : base(e, manager) { }

        public override Bravonex.IImageController Create(GameObject parent)
        {
            var image = Prefab<BravonexBackImage>.Create(this.Key, parent);
            // Offset, scale and rotation are applied before the graphic is created on the new
            // image.
            this.SetProperty(image);

            this.graphic.CreateGraphic(image);

            return image;
        }
    }
}
