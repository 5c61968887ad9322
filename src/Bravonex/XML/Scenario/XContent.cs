/*
 * Scenario content contracts. IContent exposes its id, its XContent, a word flag and its step,
 * plus awake, step, forward, backward and error-message hooks that take a NovelManager, table or
 * State. XAssetContent covers asset Reserve with a nesting depth, CullReserve and Load. XContent
 * joins both and builds steps, while XWordComponent builds text steps instead.
 */
using System.Collections.Generic;
using Bravonex.Helper;
using Bravonex.Class;
using Bravonex.Scenario;
using Bravonex.Lib.Asset;
using Bravonex.XML.Action;

using BinaryWord = System.Collections.Generic.KeyValuePair<string, byte[]>;
using StringWord = System.Collections.Generic.KeyValuePair<string, string>;
using UnityEngine;
using Bravonex.Record;

namespace Bravonex.XML.Scenario {
    public interface IContent {
        int ContentId { get; }
        XContent Content { get; }
        bool IsWord { get; }
        IStepContent Step { get; }

        ActionBehaviour OnAwake(NovelManager manager, State state);
        void OnStep(NovelManager manager, ConstantValueTable table);
        void OnForward(bool onPlay, State state);
        void OnBackward(State state);
        string ErrorMessage();
    }

    public interface XAssetContent {
        void Reserve(int nest, NovelManager manager, ConstantValueTable table);
        bool CullReserve();
        void Load(bool isForward, bool isPlaying, NovelManager manager, ConstantValueTable table);
    }

    public interface XContent : IContent, XAssetContent {
        /// <summary>
        /// Redeclared with a setter through new, hiding IContent's read-only ContentId, so code
        /// holding an XContent can assign the id.
        /// </summary>
        new int ContentId { get; set; }

        IStepContent CreateStep(NovelManager manager, ConstantValueTable table);
    }

    public interface XWordComponent : XAssetContent {
        ITextStepContent CreateWordStep(NovelManager manager, ConstantValueTable table);
    }
}
