/*
 * Sprite graphic contracts layered on IGraphic. ISpriteGraphic adds a factory typed to
 * UnityEngine.Sprite and a scale, and ISingleSprite adds an asset strategy and a nullable
 * duration.
 */
using System.Collections.Generic;

using UnityEngine;

using Bravonex.Lib.Asset;
using Bravonex.Record;
using Bravonex.Scenario;
using Bravonex.Class;
using Bravonex.XML.Scenario;
using BinaryWord = System.Collections.Generic.KeyValuePair<string, byte[]>;

namespace ObjectModel
{
    public interface ISingleSprite : IGraphic, ISpriteGraphic
    {
        IAssetStrategy<UnityEngine.Sprite> Strategy { get; }
        float? Duration { get; }
    }

    public interface ISpriteGraphic : IGraphic
    {
        AssetFactory<UnityEngine.Sprite> SpriteFactory { get; }
        Vector2 Scale { get; }
    }
}
