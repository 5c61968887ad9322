/*
 * Builds a raw-bytes download strategy from a root and a path, returned as ILocalAsset.
 */
using Bravonex.Lib.Asset;

namespace Bravonex.Asset
{
    public class CreateRaw
    {
        public static ILocalAsset New(string remoteRoot, string path)
        {
            var parsedPath = new ParsedPath(remoteRoot, path);
            // The as cast yields null if the built strategy does not implement ILocalAsset.
            return parsedPath.Create(loc => Remote(loc)) as ILocalAsset;
        }

        static IAssetStrategy<byte[]> Remote(Location loc)
        {
            var builder = new RawBuilder();
            return new DownloadAsset<byte[]>(builder, loc);
        }
    }
}
