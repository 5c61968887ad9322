/*
 * Contract for an effect that yields a StepEval when evaluated.
 */
using Bravonex.Record;

namespace Bravonex.XML.Effect {
    public interface EffectInterface {
        StepEval Eval(); // eval: 評価する
    }
}
