using Bravonex.Lib.Asset;
using System.IO;

namespace Bravonex.Asset
{
    public class CreateStreamXML
    {
        /// <summary>
        /// Create a new asset that downloads specified XML file.
        /// </summary>
        /// <param name="remoteRoot">the root directory of repository</param>
        /// <param name="path">Location has path. If remoteRoot="http://localhost/", and Location.path = "asset/s_002.xml", the asset will be downloaded from "http://localhost/asset/s_002.xml". </param>
        public static IAssetStrategy<IStreamXML> New(string remoteRoot, string path, bool encrypt)
        {
            var parsedPath = new ParsedPath(remoteRoot, path);
            // The encrypt flag is captured by the lambda and passed on to the XML builder.
            return parsedPath.Create(loc => Remote(loc, encrypt));
        }

        static IAssetStrategy<IStreamXML> Remote(Location loc, bool encrypt)
        {
            var builder = new StreamXMLBuilder(encrypt);
            return new DownloadAsset<IStreamXML>(builder, loc);
        }
    }
}
