/*
 * Base graphic contract whose only member is the AssetFactory that ISpriteGraphic and
 * ISingleSprite build on.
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
    public interface IGraphic
    {
        AssetFactory Factory { get; }
    }
}
