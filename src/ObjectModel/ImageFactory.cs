/*
 * Turns an image definition element into its object model by local name. Null input and an element
 * named "#comment" give null, and any unlisted name throws. CreateSpriteImage accepts only
 * "single".
 */
using Bravonex;
using System;
using System.Xml.Linq;

namespace ObjectModel
{
    public class ImageFactory
    {
        public static ImageInterface Create(XElement e, Bravonex.IImageManager manager)
        {
            if (e == null)
            {
                return null;
            }

            switch (e.Name.LocalName)
            {
                // Each case hands the whole element to the matching constructor, which reads its
                // own children.
                case "image":
                    return new Image(e, manager);
                case "background":
                    return new Background(e, manager);
                case "single":
                    return new Single(e, manager);
                case "anime":
                    return new AnimeSprite(e, manager);
                case "screen":
                    return new ScreenImage(e, manager);
                case "movie":
                    return new Movie(e, manager);
                case "#comment":
                    return null;
                default:
                    throw new Exception("Undefined image:" + e.Name);
            }
        }

        /// <summary>
        /// Only Single implements SpriteImageInterface among the types created here.
        /// </summary>
        public static SpriteImageInterface CreateSpriteImage(XElement e, Bravonex.IImageManager manager)
        {
            if (e == null)
            {
                return null;
            }

            switch (e.Name.LocalName)
            {
                case "single":
                    return new Single(e, manager);
                case "#comment":
                    return null;
                default:
                    throw new Exception("Undefined image:" + e.Name);
            }
        }
    }
}
