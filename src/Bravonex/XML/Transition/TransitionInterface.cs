/*
 * Transition contract: Start takes the NovelManager plus main and next BravonexLayers and returns
 * an IEventCounter, while Reserve and Load take only the manager.
 */
using System.Collections.Generic;
using Bravonex.Helper;
using Bravonex.Class;
using BinaryWord = System.Collections.Generic.KeyValuePair<string, byte[]>;
using StringWord = System.Collections.Generic.KeyValuePair<string, string>;

namespace Bravonex.XML.Transition {
    public interface TransitionInterface {
        IEventCounter Start(NovelManager manager, BravonexLayer main, BravonexLayer next);

        void Reserve(NovelManager manager);
        void Load(NovelManager manager);
    }
}
