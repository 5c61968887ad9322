/*
 * Merged texture contract: a merge strategy over IMergeMethod and a Vector2 scale.
 */
using UnityEngine;

using Bravonex.Lib.Asset;
using static Bravonex.Lib.Asset.MergedTexture;

namespace ObjectModel
{
    public interface IMergeTexture
    {
        IAssetStrategy<IMergeMethod> MergeStrategy();
        Vector2 Scale { get; }
    }
}
