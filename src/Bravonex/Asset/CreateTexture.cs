using Bravonex.Lib.Asset;
using System.Linq;
using UnityEngine;

namespace Bravonex.Asset
{
    public class CreateTexture
    {
        /// <summary>
        /// Create a new asset that downloads specified texture.
        /// </summary>
        /// <param name="remoteRoot">the root directory of repository</param>
        /// <param name="path">Location has path. If you specify asset.remoteRoot="http://localhost/", and Location.path = "asset/s_002.png", the asset will be downloaded from "http://localhost/asset/s_002.png". </param>
        public static IAssetStrategy<Texture2D> New(string remoteRoot, string path)
        {
            var parsedPath = new ParsedPath(remoteRoot, path);
            // The factory is handed a RemoteLocation made from remoteRoot and path, so textures
            // are never read from a local source.
            return parsedPath.Create(loc => Remote(loc));
        }

        private static IAssetStrategy<Texture2D> Remote(Location loc)
        {
            var builder = new Texture2DBuilder();
            return new DownloadAsset<Texture2D>(builder, loc);
        }
    }
}
