/*
 * Models a single-sprite image; it is the only type CreateSpriteImage returns. The element must
 * have exactly one graphic, whose sprite factory and scale are kept. Create makes an actor prefab,
 * sets Scale2 from the graphic, applies the placement, and then hands over the factory. Reserve
 * downloads the sprite, and Load creates and releases it.
 */
using Bravonex;
using Bravonex.Helper;
using Bravonex.Lib.Asset;
using System.Linq;
using System.Xml.Linq;
using UnityEngine;

namespace ObjectModel
{
    public class Single : BaseImage, ImageInterface, SpriteImageInterface
    {
        AssetFactory<Sprite> factory;
        /// <summary>
        /// Separate from the scalex/scaley scale in BaseImage: this one comes from the graphic and
        /// goes to Scale2.
        /// </summary>
        Vector2 scale;

        public Single(XElement e, Bravonex.IImageManager manager) : base(e)
        {
            var graphics = GraphicFactory.CreateGraphics(this, e.Elements(), manager);

            if (graphics.Count() == 1)
            {
                this.factory = graphics.First().SpriteFactory;
                this.scale = graphics.First().Scale;
            }
            else
            {
                // Zero graphics or more than one throws, naming the key.
                throw new UnityException("single:" + this.Key + " must has just only one graphic.");
            }
        }

        public IImageController Create(GameObject parent)
        {
            var image = Prefab<BravonexActorImage>.Create(this.Key, parent);
            // Scale2 is set before SetProperty and before the sprite factory is passed in.
            image.Scale2 = this.scale;
            this.SetProperty(image);
            image.Create(this.factory);
            return image;
        }

        public void Reserve()
        {
            this.factory.Download(false);
        }

        public void Load()
        {
            // Creates an instance and releases it at once, so the sprite is loaded but not held
            // here.
            this.factory.Create().Release();
        }

        /// <summary>
        /// Exposes the sprite factory to callers that use this as a SpriteImageInterface.
        /// </summary>
        public AssetFactory<Sprite> SpriteAsset { get { return this.factory; } }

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
