/*
 * Wraps a scenario step as a message component that inherits DummyMessage's ignored, zero-size
 * layout behaviour and runs the step when populated.
 */
using Bravonex.Helper;
using Bravonex.Scenario;
using System.Linq;
using UnityEngine;

namespace Bravonex.Class
{
    public class ActionMessage : DummyMessage
    {
        IStepContent step;

        public ActionMessage(IStepContent step)
        {
            this.step = step;
        }

        public override ActionBehaviour Populate(GameObject parent, Vector2 position, float duration, int groupId)
        {
            // The step is played with a null argument; parent, position, duration and group are
            // not used.
            return step.CreatePlay(null);
        }

        public override void PopulateImmediate(GameObject parent, Vector2 position, int groupId)
        {
            // The immediate form creates the same play and skips it at once.
            step.CreatePlay(null).Skip();
        }
    }
}
