/*
 * Turns a select element into a list of options, each with an optional target script key, optional
 * invisible and disabled expression keys, and a text label. Reserve preloads each option's target
 * script one nesting level down. CreatePlay evaluates each option's expressions against the
 * manager's global state and the step's local values, then passes the visible options to
 * manager.OnSelectStart, each with a handler. Choosing an option moves the main thread to its
 * target script and records a return point. It then fires one shared callback, and the returned
 * PlayContent reports the step as ended from that callback.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using UnityEngine;

using Bravonex;
using Bravonex.Class;
using Bravonex.Helper;
using Bravonex.Scenario;
using Bravonex.Record;

namespace Bravonex.XML.Scenario {
    public class Select : XContentBase {
        private class Option {
            private string target;
            private string invisibleKey;
            private string disableKey;
            private string text;
            public Option(XElement e) {
                this.target = e.AttributeString("target");
                this.invisibleKey = e.AttributeStrictString("invisible");
                this.disableKey = e.AttributeStrictString("disabled");
                // Only the first direct text node is used as the label; an option with no text
                // child has no label.
                var label = e.Nodes().FirstOrDefault(node => node is XText) as XText;
                this.text = label != null ? label.Value : null;
            }
            public string Target {
                get {
                    return this.target;
                }
            }
            public string Text {
                get {
                    return this.text;
                }
            }
            /// <summary>
            /// A null key means the option is always shown. Otherwise the key is looked up in the
            /// table, and the expression it finds is parsed and evaluated as a bool. A missing key
            /// only logs a warning, and parsing still runs.
            /// </summary>
            public bool Invisible(global::Bravonex.Lib.Xkomachi.XSystem system, ConstantValueTable table) {
                if (this.invisibleKey == null) {
                    return false;
                }

                var expression = table.FindExpression(this.invisibleKey);
                if (expression == null) {
                    Debug.LogWarning("No expression key:" + this.invisibleKey + " was found.");
                }
                var token = system.Parse(expression);
                var variable = new global::Bravonex.Helper.VariableBool(token);
                return variable.Eval();
            }
            /// <summary>
            /// Works the same way as Invisible. CreatePlay negates the result to get the option's
            /// enabled flag.
            /// </summary>
            public bool Disabled(global::Bravonex.Lib.Xkomachi.XSystem system, ConstantValueTable table) {
                if (this.disableKey == null) {
                    return false;
                }
                var expression = table.FindExpression(this.disableKey);
                if (expression == null) {
                    Debug.LogWarning("No expression key:" + this.disableKey + " was found.");
                }
                var token = system.Parse(expression);
                var variable = new global::Bravonex.Helper.VariableBool(token);
                return variable.Eval();
            }
        }
        /// <summary>
        /// Options are kept in document order, taken only from direct option children (see the
        /// constructor).
        /// </summary>
        private List<Option> options;
        public Select(XElement e)
            : base(e) {
            this.options = e.Elements("option")
                .Select(e1 => new Option(e1))
                .ToList();
        }
        public override IStepContent CreateStep(NovelManager manager, ConstantValueTable table) {
            return new StepContent(this, manager, table);
        }
        /// <summary>
        /// nest counts how many script levels may still be preloaded. At nest 0 nothing loads. At
        /// nest 2, each target script loads with nest 1, so its own selects can preload one more
        /// level. Options without a target, or whose script cannot be found, are skipped.
        /// </summary>
        public override void Reserve(int nest, NovelManager manager, ConstantValueTable table) {
            if (nest >= 1) {
                foreach (var option in options) {
                    if (option.Target != null) {
                        var parser = table.FindScenarioScript(option.Target, manager);
                        if (parser != null) {
                            parser.Load(nest - 1, null);
                        }
                    }
                }
            }
        }
        public class StepContent : global::Bravonex.Scenario.StepContentBase, ITextStepContent,IStepContent {
            private Select select;
            private NovelManager manager;
            private ConstantValueTable table;
            /// <summary>
            /// This callback is shared by every option handler and by the PlayContent.
            /// PlayContent.HasEnded reads its Status, so the step ends when any option's handler
            /// calls it.
            /// </summary>
            private global::Bravonex.Helper.Callback callback;
            public StepContent(Select select, NovelManager manager, ConstantValueTable table) {
                this.select = select;
                this.manager = manager;
                this.table = table;
                this.callback = new global::Bravonex.Helper.Callback();
            }
            public override bool Forward(bool onPlaying, State state) {
                return false;
            }
            public override bool Backward(State state) {
                return true;
            }
            public override global::Bravonex.Helper.ActionBehaviour CreatePlay(State state) {
                // The same StepContent and callback are reused each time the step plays, so the
                // callback is cleared first.
                this.callback.Clear(false);
                // A new evaluator is built for every play, so conditions read the current global
                // values and this state's local values.
                var system = new global::Bravonex.Lib.Xkomachi.XSystem(this.manager.GlobalState, state.LocalValues);
                // LINQ Select and Where are lazy. Invisible and Disabled run whenever the receiver
                // of OnSelectStart enumerates the sequence, not here. Hidden options become null
                // and are dropped at the Where call.
                var options = this.select.options.Select(option => {
                    if (option.Invisible(system, this.table)) {
                        return null;
                    }

                    return new global::Bravonex.Scenario.Option(option.Text, !option.Disabled(system, this.table), () => {
                        if (option.Target != null) {
                            var p = this.table.FindScenarioScript(option.Target, manager);
                            if (p != null) {
                                var thread = this.manager.MainThread;
                                // The terminal point is built from the current scenario id, script
                                // id and this select's content id. It is read before SetScenario
                                // is called on the thread.
                                thread.Terminal = new Point(thread.Script.Scenario.Id, thread.Script.Id, this.select.ContentId);
                                thread.SetScenario(p);
                            }
                        }
                        // This runs even when the option has no target or its script is not found,
                        // so any choice ends the step.
                        this.callback.Call();
                    });
                });

                manager.OnSelectStart.Call(
                    options.Where(option => option != null)
                    );
                return new PlayContent(this.callback);
            }
            /// <summary>
            /// This does no per-frame work, and Skip does nothing. It only ends when an option
            /// handler calls the shared callback.
            /// </summary>
            public class PlayContent : global::Bravonex.Helper.ActionBehaviour {
                private global::Bravonex.Helper.Callback callback;
                public PlayContent(global::Bravonex.Helper.Callback callback) {
                    this.callback = callback;
                }
                public bool HasEnded {
                    get {
                        return this.callback.Status;
                    }
                }
                public void Update() {
                }
                public void Skip() {
                }
                public void AddCallBack(System.Action action) {
                    this.callback.AddAction(action);
                }
            }
        }
    }
}
