/*
 * Runs a group of child components on a named secondary thread instead of the main one. Every
 * child element becomes a component. Reserve and Load pass through to each component, and Reserve
 * ignores the incoming nest. The StepContent lets each component prepare its step when it is
 * constructed. It steps components forward in order and backward in reverse. On play it wraps all
 * components in a StepProcedure and NonStepPlay, and installs that as the named thread's play
 * action.
 */
using System;
using System.Linq;
using System.Xml.Linq;
using UnityEngine;
using Bravonex;
using Bravonex.Class;
using Bravonex.Helper;
using Bravonex.Lib;
using Bravonex.Record;
using Bravonex.Scenario;

namespace Bravonex.XML.Scenario {
    public class Thread : XContentBase {
        private string name;
        private XComponent[] components;
        public Thread(XElement e)
            : base(e) {
                this.name = e.AttributeNNStrictString("name");
                this.components = Factory.CreateComponents(e.Elements()).ToArray();
        }
        public override IStepContent CreateStep(NovelManager manager, ConstantValueTable table) {
            return new StepContent(this, manager, table);
        }
        public override void Reserve(int nest, NovelManager manager, ConstantValueTable table) {
            foreach (var component in this.components) {
                // Children reserve with int.MaxValue, so the parent's nest never limits how deeply
                // they preload.
                component.Reserve(int.MaxValue, manager, table);
            }
        }
        public override void Load(bool isForward, bool isPlaying, NovelManager manager, ConstantValueTable table) {
            foreach (var component in this.components) {
                component.Load(isForward, isPlaying,manager, table);
            }
        }
        public class StepContent : StepContentBase, ITextStepContent, IStepContent {
            private Thread thread;
            private NovelManager manager;
            private ConstantValueTable table;
            public StepContent(Thread thread, NovelManager manager, ConstantValueTable table) {
                this.thread = thread;
                this.manager = manager;
                this.table = table;
                // Each component prepares its step here. Forward and Backward later go through
                // component.Step.
                foreach (var component in thread.components) {
                    component.OnStep(manager, table);
                }
            }
            public override bool Forward(bool onPlaying, State state) {
                foreach (var component in this.thread.components) {
                    component.Step.ForwardWrapper(onPlaying, state);
                }
                return true;
            }
            public override bool Backward(State state) {
                // Components are undone in reverse, so a later component's changes are reverted
                // before earlier ones.
                foreach (var component in this.thread.components.Reverse()) {
                    component.Step.BackwardWrapper(state);
                }
                return true;
            }
            public override ActionBehaviour CreatePlay(State state) {
                var procedure = new StepProcedure(state, this.manager,table);
                foreach (var component in this.thread.components) {
                    procedure.Push(component);
                }
                // The procedure is marked completed only after every component has been pushed.
                procedure.IsCompleted = true;

                var stepper = new NonStepPlay(procedure);
                var mainThread = this.manager.MainThread;
                // A thread with this name is reused if it exists, and its play action is replaced.
                // Otherwise a new thread is added under the main thread.
                var thread = mainThread.FindThread(this.thread.name);
                if (thread == null) {
                    thread = mainThread.AddThread(this.thread.name);
                }
                thread.PlayAction = stepper;
                // Returns null, so the main thread gets no action from this step; the children
                // play on the named thread.
                return null;
            }
        }
    }
}
