/*
 * Groups child components into one unit. Reserve and Load pass through to every child in document
 * order. The step content creates one child step each; Forward runs them in order and Backward
 * runs them in reverse. Play is sequential: PlayContent creates a child's play only after the
 * previous one has ended, and it reports the end through its callback's status. Children that
 * produce no play are passed over one update at a time.
 */
using System.Linq;
using System.Xml.Linq;
using Bravonex.Class;
using Bravonex.Helper;
using Bravonex.Scenario;
using Bravonex.XML.Scenario;
using System.Collections.Generic;

// {
// (BLOCK)
// }

namespace Bravonex.XML.Scenario
{
    public class Block : XComponentBase
    {
        private XComponent[]    components;


        public Block(XElement e)
            : base(e)
        {
            // Every child element is turned into a component by the factory, in document order.
            components              = Factory.CreateComponents(e.Elements()).ToArray();
        }

        public override IStepContent CreateStep(NovelManager manager, ConstantValueTable table)
        {
            return new StepContent(this, manager, table);
        }

        public override void Reserve(int nest, NovelManager manager, ConstantValueTable table)
        {
            foreach(var component in components)
            {
                // The nest value passes through unchanged, whereas Skip passes int.MaxValue to its
                // children.
                component.Reserve(nest, manager, table);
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
            private IStepContent[]             steps;


            public StepContent(Block block, NovelManager manager, ConstantValueTable table)
            {
                steps                   = block.components
                                                .Select(c => c.CreateStep(manager, table))
                                                .ToArray();
            }

            public override bool Forward(bool onPlaying, Record.State state)
            {
                foreach(var step in steps)
                {
                    // Each child's return value is ignored, so the block always reports that it
                    // moved forward.
                    step.ForwardWrapper(onPlaying, state);
                }
                return true;
            }

            /// <summary>
            /// Children are undone in reverse, as in Skip, so a later child's change is removed
            /// before an earlier one on the same data.
            /// </summary>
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
                return new PlayContent(state, steps);
            }


            /// <summary>
            /// Plays the child steps one after another. Each child's play is created from the
            /// shared state only when its turn comes, so it sees every change the earlier children
            /// made.
            /// </summary>
            public class PlayContent : ActionBehaviour
            {
                private Record.State                    state;

                private IEnumerator<IStepContent>       iterator;
                private ActionBehaviour                 current;
                private Callback                        callback;


                public PlayContent(Record.State state, IEnumerable<IStepContent> steps)
                {
                    this.state                          = state;
                    this.iterator                       = steps.GetEnumerator();
                    this.current                        = null;
                    this.callback                       = new Callback();

                    // Status true means the block has ended. With no children, the block ends
                    // inside the constructor and current stays null.
                    this.callback.Status                = !iterator.MoveNext();
                    if(this.callback.Status == false)
                    {
                        this.current                    = iterator.Current.CreatePlay(state);
                    }
                }

                public bool HasEnded
                {
                    get
                    {
                        return callback.Status;
                    }
                }

                public void Update()
                {
                    // A child that returned no play leaves current null, and the next update
                    // moves past it.
                    if(HasEnded == true)
                    {
                        return;
                    }

                    if(current != null)
                    {
                        current.Update();
                    }

                    // At most one child is advanced per Update call. If a child ends during its
                    // own Update, the next child's play is created in that same call.
                    if(current == null || current.HasEnded == true)
                    {
                        callback.Status         = !iterator.MoveNext();
                        if(callback.Status == false)
                        {
                            current             = iterator.Current.CreatePlay(state);
                        }
                        else
                        {
                            current             = null;
                        }
                    }
                }

                public void Skip()
                {
                }

                public void AddCallBack(System.Action action)
                {
                    callback.AddAction(action);
                }
            }
        }
    }
}
