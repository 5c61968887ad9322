using UnityEngine;
using System;
using System.Xml.Linq;
using Bravonex.Record;
using Bravonex.Helper;

namespace Bravonex.XML.Action
{
    /// <summary>
    /// Enlargement or reduction of the image on the scenario.
    /// </summary>
    public class Enlarge : BaseAction, ActionInterface
    {
        string key;
        Vector2 size;

        /// <summary>
        /// Initializes a new instance of the <see cref="Bravonex.XML.Action.Enlarge"/> class.
        /// </summary>
        /// <param name="e">Element.</param>
        public Enlarge(XElement e) : base(e)
        {
            key = e.AttributeStrictString("key", ActionVariables.DefaultName);
            size.x = e.AttributeFloat("x", 1);
            size.y = e.AttributeFloat("y", 1);
        }

        /// <summary>
        /// Starts the specified layer.
        /// </summary>
        /// <param name="layer">Layer.</param>
        IEventCounter Start(SpriteInterface layer)
        {
            Vector2 original;
            var function = layer.Variables.AddScale(key, out original);
            return new UpdateCounter()
            {
                Easing = Easing,
                CallUpdate = t =>
                {
                    // Blends from the scale held when the action started toward the target, with t
                    // taken from the easing.
                    function(original * (1.0f - t) + size * t);
                }
            };
        }

        /// <summary>
        /// Eval the specified current, manager and table.
        /// </summary>
        /// <param name="current">Current.</param>
        /// <param name="manager">Manager.</param>
        /// <param name="table">Table.</param>
        public StepEval Eval(Record.Sprite current, IImageManager manager, Class.ConstantValueTable table)
        {
            var s = current.Scale(key);
            // Computes the end scale directly for stepping; for upward_convex Easing(1) is 0, so
            // there is nothing to apply and forward stays null.
            var terminalSize = (s.HasValue ? s.Value : Vector2.one) * (1f - Easing(1f)) + size * Easing(1f);
            var step = new StepEval();
            step.play = Start;
            if (!Mathf.Approximately(Easing(1f), 0f))
            {
                step.forward = layer =>
                {
                    layer.AddScale(key, terminalSize);
                };
            }
            return step;
        }
    }
}
