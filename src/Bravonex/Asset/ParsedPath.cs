/*
 * Holds a root and a relative path until Create, which builds a RemoteLocation from them, passes
 * it to the caller's factory and returns that strategy.
 */
using Bravonex.Lib.Asset;
using System;
using UnityEngine;

namespace Bravonex.Asset
{
    public class ParsedPath
    {
        string path;
        string root;

        public ParsedPath(string root, string path)
        {
            this.root = root;
            this.path = path;
        }

        public IAssetStrategy<TAsset> Create<TAsset>(Func<Location, IAssetStrategy<TAsset>> remoteFactory) where TAsset : class
        {
            return remoteFactory(new RemoteLocation(root, path));
        }
    }
}
