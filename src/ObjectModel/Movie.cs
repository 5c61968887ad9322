/*
 * Models a movie image element. The constructor reads a loop flag, an "alt" child whose one
 * graphic supplies a sprite factory, and a "webm" child whose src becomes a raw asset under the
 * manager's RemoteRoot; any other child throws. Create starts a movie prefab with the webm asset.
 * Reserve downloads the alt sprite and each movie, and Load does nothing.
 */
using Bravonex;
using Bravonex.Helper;
using Bravonex.Lib.Asset;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using UnityEngine;

namespace ObjectModel
{
    public class Movie : BaseImage, ImageInterface
    {
        bool loop;
        AssetFactory<Sprite> altFactory;
        /// <summary>
        /// Keyed by format; only "webm" is ever added, and a second webm child makes Add throw.
        /// </summary>
        Dictionary<string, ILocalAsset> movies;

        public Movie(XElement e, Bravonex.IImageManager manager) : base(e)
        {
            this.loop = e.AttributeBool("loop", false);
            this.movies = new Dictionary<string, ILocalAsset>();
            foreach (var xe in e.Elements())
            {
                switch (xe.Name.LocalName)
                {
                    case "alt":
                        // A later alt child replaces the factory from an earlier one.
                        var graphics = GraphicFactory.CreateGraphics(this, xe.Elements(), manager);

                        if (graphics.Count() == 1)
                        {
                            this.altFactory = graphics.First().SpriteFactory;
                        }
                        else
                        {
                            throw new UnityException("alt image must has just only one graphic.");
                        }
                        break;
                    case "webm":
                        {
                            var file = xe.AttributeNNString("src");

                            var asset = Bravonex.Asset.CreateRaw.New(manager.RemoteRoot, file);
                            this.movies.Add("webm", asset);
                            break;
                        }
                    default:
                        throw new System.Exception();
                }
            }
        }

        public Bravonex.IImageController Create(GameObject parent)
        {
            var image = Prefab<BravonexFFmpegMovieImage>.Create(this.Key, parent);
            this.SetProperty(image);
            // Without a webm child this lookup throws KeyNotFoundException.
            image.Create(this.movies["webm"], loop);
            return image;
        }


        public void Reserve()
        {
            // The alt image is optional, so its download is skipped when none was given.
            if (this.altFactory != null)
            {
                this.altFactory.Download(false);
            }

            foreach (var movie in this.movies.Values)
            {
                {
                    // Each movie is downloaded through the shared asset cache as a byte asset.
                    var factory = BravonexAssetCache.Instance.CreateFactoryByStrategy(movie as IAssetStrategy<byte[]>);
                    factory.Download(false);
                }
            }
        }

        public void Load()
        {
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
