/*
 * Contract for a scenario text step: text and speaker, forward and backward moves against a State,
 * and message arrays built from WordParams.
 */
using System.Collections.Generic;
using Bravonex.Class;
using Bravonex.Record;

namespace Bravonex.Scenario {
    public interface ITextStepContent {
        string Text { get; }
        string Speaker { get; }

        bool ForwardWrapper(bool onPlay, State state);
        bool BackwardWrapper(State state);

        IEnumerable<IMessageComponentArray> Message(WordParams parent);
    }
}
