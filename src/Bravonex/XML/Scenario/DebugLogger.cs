/*
 * Writes a fixed text attribute to Unity's log each time the step moves forward. Going back does
 * nothing and no play object is created.
 */
using Bravonex.Helper;
using UnityEngine;
using Bravonex.XML.Scenario;
using Bravonex.Scenario;


namespace Bravonex.XML.Scenario
{
    public class DebugLogger : XComponentBase
    {
        private string text;


        public DebugLogger(System.Xml.Linq.XElement e)
            : base(e)
        {
            text                = e.AttributeNNString("text");
        }

        public override IStepContent CreateStep(NovelManager manager, Class.ConstantValueTable table)
        {
            return new StepContent(this);
        }

        private class StepContent : StepContentBase, ITextStepContent
        {
            private DebugLogger     debug;

            public StepContent(DebugLogger debug)
            {
                this.debug          = debug;
            }

            public override bool Forward(bool onPlay, Record.State state)
            {
                // The onPlay flag is ignored, so the text is logged on every Forward, whether or
                // not the scene is playing.
                Debug.Log(debug.text);
                return true;
            }

            public override bool Backward(Record.State state)
            {
                return true;
            }

            public override ActionBehaviour CreatePlay(Record.State state)
            {
                return null;
            }
        }
    }
}
