/*
 * Applies a list of child actions to one named sprite in one named layer, both in the saved record
 * and in the live scene. Forward clones the sprite's starting state, evaluates every action
 * against that clone, and applies each result to the record. When playing, it also finds the live
 * layer. Backward puts the saved clone back into the record. CreatePlay turns each evaluated step
 * into a counter for the live sprite, and all counters share one duration. Backward and CreatePlay
 * read prevSprite, steps and targetLayer, so Forward must run first.
 */
using Bravonex.Scenario;
using System.Linq;
using System.Xml.Linq;
using Bravonex.XML.Action;
using Bravonex.Helper;

// フィールドのスプライトを操作するrecordを生成する。
namespace Bravonex.XML.Scenario
{
    using System;
    using System.Collections.Generic;
    using Bravonex.Class;
    using Record;


    public class Act : XComponentBase
    {
        private string target;
        private string layerName;
        private Evaluate<int> duration;

        private List<ActionInterface> actions;


        public Act(XElement e)
            : base(e)
        {
            target      = e.AttributeNNStrictString("target");
            layerName   = e.AttributeStrictString("layer");
            duration    = new EvaluateInt(e.AttributeString("duration"), 0);
            actions     = ActionFactory.Create(e.Elements()).ToList();
        }

        public override IStepContent CreateStep(NovelManager manager, ConstantValueTable table)
        {
            return new StepContent(this, manager, table);
        }

        public override void Reserve(int nest, NovelManager manager, ConstantValueTable table)
        {
            foreach(var action in actions)
            {
                action.Reserve(manager, table);
            }
        }

        /// <summary>
        /// During play this does nothing. Otherwise each action loads with the same arguments, in
        /// document order.
        /// </summary>
        public override void Load(bool isForward, bool isPlaying, NovelManager manager, ConstantValueTable table)
        {
            if(isPlaying == true)
            {
                return;
            }
            
            {
                foreach(var action in actions)
                {
                    action.Load(isForward, isPlaying, manager, table);
                }
            }
        }


        private class StepContent : StepContentBase, ITextStepContent
        {
            private Act                 act;

            private NovelManager        manager;
            private ConstantValueTable  table;

            private float               duration;

            private List<StepEval>      steps;

            private Bravonex.Record.Sprite  prevSprite;

            private BravonexLayer           targetLayer;


            public StepContent(Act act, NovelManager manager, ConstantValueTable table)
            {
                this.act            = act;
                this.manager        = manager;
                this.table          = table;

                // event.
                {
                    // The duration is evaluated once when the step content is built and converted
                    // from milliseconds to seconds, for example 500 to 0.5f.
                    duration        = act.duration.Eval() * 0.001f;
                }
            }

            private Record.Layer FindRecordLayer(Record.State state)
            {
                // A missing layer is an error rather than a skipped step, so a scenario naming an
                // absent layer stops here.
                var _layer          = state.MainSet.Find(act.layerName);

                if(_layer == null)
                {
                    throw new Exception("No record layer was found: " + act.layerName);
                }

                return _layer;
            }

            private Record.Sprite FindRecordSprite(Record.State state)
            {
                var _layer          = FindRecordLayer(state);
                var _sprite         = _layer.Find(act.target);

                if(_sprite == null)
                {
                    throw new Exception("No record sprite was found: " + act.target + " on " + _layer.Name);
                }

                return _sprite;
            }


            public override bool Forward(bool onPlaying, Record.State state)
            {
                var _prevSprite     = FindRecordSprite(state);

                if(_prevSprite != null)
                {
                    // The clone is taken before any step changes the sprite, so Backward can
                    // restore the state the sprite had before this Act.
                    prevSprite          = _prevSprite.Clone();
                }

                // Every action is evaluated against the untouched clone, not the record sprite.
                // Values read from the starting state therefore do not shift as earlier steps
                // modify the record.
                steps               = act.actions
                                            .Select(action => action.Eval(prevSprite, manager, table))
                                            .ToList();

                {
                    var _relativeSprite     = FindRecordSprite(state);
                    // Each step's forward runs on the record sprite, in action order.
                    foreach(var step in steps)
                    {
                        step.forward.Call(_relativeSprite);
                    }
                }

                // current.
                {
                    if(onPlaying == true)
                    {
                        // The live layer is resolved only while playing. Otherwise targetLayer
                        // keeps its earlier value, which is null if it was never set, and
                        // CreatePlay then returns null.
                        targetLayer     = manager.LayerSet.FindLayer(act.layerName);
                    }
                }

                return true;
            }

            public override bool Backward(Record.State state)
            {
                var _layer              = FindRecordLayer(state);
                // The saved clone is written back under the target name, and it is inserted if the
                // sprite is no longer there.
                _layer.ReplaceOrInsert(act.target, prevSprite);

                return true;
            }

            public override ActionBehaviour CreatePlay(Record.State state)
            {
                if(targetLayer == null)
                {
                    return null;
                }

                var targetSprite        = targetLayer.FindSprite(act.target);

                if(targetSprite == null)
                {
                    throw new Exception("No sprite was found: " + act.target + " on " + act.layerName);
                }

                // The Select is deferred, so each step's play is created when the MultiCounter
                // enumerates Counters. Steps with no play are dropped. A negative duration is
                // clamped, for example -200 ms gives -0.2f and then 0.
                return new MultiCounter()
                {
                    Counters = steps
                                .Select(step => step.play(targetSprite))
                                .Where(c => c != null)
                                .Select(c =>
                                {
                                    c.Duration      = Math.Max(duration, 0.0f);
                                    return c;
                                }),
                };
            }
        }
    }
}
