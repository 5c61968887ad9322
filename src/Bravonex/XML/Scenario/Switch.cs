/*
 * Requests a scene switch. The required scene attribute is stored, and Forward and Backward change
 * no record state. Playing interrupts the main thread's current play action, then raises
 * manager.OnSwitchScene with the scene id, and returns no action.
 */
using System.Xml.Linq;
using UnityEngine;

using Bravonex;
using Bravonex.Helper;
using Bravonex.Lib.Asset;
using Bravonex.Class;
using Bravonex.Lib.Xkomachi;
using Bravonex.Record;
using Bravonex.Scenario;
using Bravonex.Asset;
namespace Bravonex.XML.Scenario {
    public class Switch : XContentBase {
        private string sceneId;
        public Switch(XElement e)
            : base(e) {
            this.sceneId = e.AttributeNNStrictString("scene");
        }
        public override IStepContent CreateStep(NovelManager manager, ConstantValueTable table) {
            return new StepContent(this, manager);
        }
        public class StepContent : StepContentBase, ITextStepContent, IStepContent {
            private Switch sw;
            private NovelManager manager;
            public StepContent(Switch sw, NovelManager manager) {
                this.sw = sw;
                this.manager = manager;
            }

            public override bool Forward(bool onPlaying, State state) {
                return true;
            }

            public override bool Backward(State state) {
                return true;
            }

            public override ActionBehaviour CreatePlay(State state) {
                // The running action is interrupted before OnSwitchScene is raised, so scene
                // handlers run after it has stopped.
                this.manager.MainThread.PlayAction.Interrupt();
                manager.OnSwitchScene.Call(this.sw.sceneId);
                return null;
            }
        }
    }
}
