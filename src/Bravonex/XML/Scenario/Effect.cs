/*
 * Wraps one effect built from the child elements, together with a duration in milliseconds.
 * Forward fixes the duration and evaluates the effect into a step, then runs its forward. Backward
 * runs that same step's backward. CreatePlay asks that step for a live play and gives it the
 * duration. Backward and CreatePlay both use the step stored by the last Forward.
 */
using Bravonex.Scenario;
using Bravonex.XML.Effect;
using System.Xml.Linq;
using Bravonex.Helper;

namespace Bravonex.XML.Scenario
{
    public class Effect : XComponentBase
    {
        private Evaluate<int>           duration;
        private EffectInterface         effect;


        public Effect(XElement e)
            : base(e)
        {
            duration            = new EvaluateInt(e.AttributeString("duration"), -1);
            effect              = EffectFactory.Create(e.Elements());
        }

        public override IStepContent CreateStep(NovelManager manager, Class.ConstantValueTable table)
        {
            return new StepContent(this, manager);
        }

        private class StepContent : StepContentBase, ITextStepContent
        {
            private Effect          effect;
            private NovelManager    manager;
            private float           duration;

            private XML.Effect.StepEval    step;

            public StepContent(Effect effect, NovelManager manager)
            {
                this.effect         = effect;
                this.manager        = manager;
            }

            public override bool Forward(bool onPlaying, Record.State state)
            {
                // event.
                {
                    int d           = effect.duration.Eval();

                    // Zero or more milliseconds are converted to seconds, for example 1500 to
                    // 1.5f. A negative value such as the -1 default becomes float.MaxValue.
                    if(d >= 0)
                    {
                        duration    = effect.duration.Eval() * 0.001f;
                    }

                    else
                    {
                        duration    = float.MaxValue;
                    }
                }

                step                = effect.effect.Eval();
                step.forward();

                return true;
            }

            public override bool Backward(Record.State state)
            {
                // This undoes the step from the most recent Forward, so Forward must have run
                // first.
                step.backward();
                return true;
            }

            public override ActionBehaviour CreatePlay(Record.State state)
            {
                var play        = step.play(manager);

                // The effect may have no play, and then null is returned with no duration set.
                if(play != null)
                {
                    play.Duration   = duration;
                }

                return play;
            }
        }
    }
}
