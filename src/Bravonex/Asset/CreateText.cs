/*
 * Builds a text download strategy: ParsedPath supplies a RemoteLocation for the root and path, and
 * Remote pairs it with a TextBuilder in a DownloadAsset.
 */
using Bravonex.Lib.Asset;

namespace Bravonex.Asset
{
    public class CreateText
    {
        public static IAssetStrategy<string> New(string remoteRoot, string path)
        {
            var parsedPath = new ParsedPath(remoteRoot, path);
            return parsedPath.Create(loc => Remote(loc));
        }

        private static IAssetStrategy<string> Remote(Location loc)
        {
            var builder = new TextBuilder();
            return new DownloadAsset<string>(builder, loc);
        }
    }
}
