using Bravonex.Lib.Asset;
using System.Linq;
using UnityEngine;

namespace Bravonex.Asset
{
    public class CreateWebPTexture
    {
        /// <summary>
        /// Create a new asset that downloads specified webp texture.
        /// </summary>
        /// <param name="remoteRoot">the root directory of repository</param>
        /// <param name="path">Location has path. If you specify asset.remoteRoot="http://localhost/", and Location.path = "asset/s_002.webp", the asset will be downloaded from "http://localhost/asset/s_002.webp". </param>
        public static IAssetStrategy<Texture2D> New(string remoteRoot, string path, int? encryptSize)
        {
            var parsedPath = new ParsedPath(remoteRoot, path);
            // encryptSize may be null, and it is forwarded unchanged to the WebP builder so that
            // it decides how to decode.
            return parsedPath.Create(loc => Remote(loc, encryptSize));
        }

        private static IAssetStrategy<Texture2D> Remote(Location loc, int? encryptSize)
        {
            var builder = new WebPTextureBuilder(encryptSize);
            return new DownloadAsset<Texture2D>(builder, loc);
        }
    }
}
