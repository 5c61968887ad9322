/*
 * Groups child components like Block, with two differences. Reserve gives every child int.MaxValue
 * as its nest value. CreatePlay builds a SkipCounter with one factory per child and skips it
 * before returning it. Forward runs the children in order, and Backward runs them in reverse.
 */
using System.Linq;
using System.Collections.Generic;
using System.Xml.Linq;
using Bravonex.Class;
using Bravonex.Helper;
using Bravonex.Scenario;

namespace Bravonex.XML.Scenario
{
    public class Skip : XComponentBase
    {
        private List<XComponent>        components;


        public Skip(XElement e)
            : base(e)
        {
            components                  = Factory.CreateComponents(e.Elements())
                                                .ToList();
        }

        public override IStepContent CreateStep(NovelManager manager, ConstantValueTable table)
        {
            return new StepContent(this, manager, table);
        }

        public override void Reserve(int nest, NovelManager manager, ConstantValueTable table)
        {
            foreach(var component in components)
            {
                // Every child receives int.MaxValue, whatever nest this Skip was given.
                component.Reserve(int.MaxValue, manager, table);
            }
        }

        public override void Load(bool isForward, bool isPlaying, NovelManager manager, ConstantValueTable table)
        {
            foreach(var component in components)
            {
                component.Load(isForward, isPlaying, manager, table);
            }
        }



        public class StepContent : StepContentBase, ITextStepContent
        {
            private IStepContent[]        steps;


            public StepContent(Skip skip, NovelManager manager, ConstantValueTable table)
            {
                steps                       = skip.components
                                                .Select(c => c.CreateStep(manager, table))
                                                .ToArray();
            }

            public override bool Forward(bool onPlaying, Record.State state)
            {
                foreach(var step in steps)
                {
                    step.ForwardWrapper(onPlaying, state);
                }
                return true;
            }

            public override bool Backward(Record.State state)
            {
                foreach(var step in steps.Reverse())
                {
                    step.BackwardWrapper(state);
                }
                return true;
            }

            public override ActionBehaviour CreatePlay(Record.State state)
            {
                var _counter            = new SkipCounter();

                foreach(var step in steps)
                {
                    // The copy gives each lambda its own step to capture.
                    var _step               = step;

                    // Each child's play is created only when the counter calls the factory, using
                    // the state at that moment. The one-element array may hold null when a child
                    // has no play.
                    _counter.Add(() => new ActionBehaviour[]{ _step.CreatePlay(state) });
                }

                // The counter is already skipped when the caller receives it.
                _counter.Skip();

                return _counter;
            }
        }
    }
}
