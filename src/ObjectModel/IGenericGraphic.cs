/*
 * Generic graphic contract: CreateGraphic takes a BravonexGenericImage, and Reserve and Load,
 * unlike their scenario counterparts, take no arguments.
 */
using System.Collections.Generic;

using UnityEngine;
using Bravonex.Record;
using Bravonex.Scenario;
using Bravonex.Class;
using Bravonex.XML.Scenario;
using Bravonex.Lib.Asset;
using BinaryWord = System.Collections.Generic.KeyValuePair<string, byte[]>;

namespace ObjectModel
{
    public interface IGenericGraphic
    {
        void CreateGraphic(BravonexGenericImage image);
        void Reserve();
        void Load();
    }
}
