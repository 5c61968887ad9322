/*
 * Builds an audio download strategy: ParsedPath wraps the root and path in a RemoteLocation and
 * hands it to Remote, which pairs an AudioClipBuilder with a WWWDownloadAsset.
 */
using Bravonex.Lib.Asset;
using UnityEngine;

namespace Bravonex.Asset
{
    public class CreateAudio
    {
        public static IAssetStrategy<AudioClip> New(string remoteRoot, string path)
        {
            var parsedPath = new ParsedPath(remoteRoot, path);
            return parsedPath.Create(Remote);
        }

        private static IAssetStrategy<AudioClip> Remote(Location loc)
        {
            var builder = new AudioClipBuilder();
            return new WWWDownloadAsset<AudioClip>(builder, loc);
        }
    }
}
