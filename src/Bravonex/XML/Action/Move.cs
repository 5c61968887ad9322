using UnityEngine;
using System;
using System.Xml.Linq;
using Bravonex.Record;
using Bravonex.Helper;

namespace Bravonex.XML.Action
{
    /// <summary>
    /// Move of the image on the scenario.
    /// </summary>
    public class Move : BaseAction, ActionInterface
    {
        string key;
        Vector2 pos;

        /// <summary>
        /// Initializes a new instance of the <see cref="Bravonex.XML.Action.Move"/> class.
        /// </summary>
        /// <param name="e">Element.</param>
        public Move(XElement e) : base(e)
        {
            key = e.AttributeStrictString("key", ActionVariables.DefaultName);
            pos.x = e.AttributeFloat("x", 0);
            // Y is negated and divided by PixelsToUnits, so a y of 100 pixels becomes -1 world
            // unit at the default scale.
            pos.y = -e.AttributeFloat("y", 0);
            pos /= Utility.PixelsToUnits;
        }

        /// <summary>
        /// Starts the specified layer.
        /// </summary>
        /// <param name="layer">Layer.</param>
        IEventCounter Start(SpriteInterface layer)
        {
            Vector2 original;
            var function = layer.Variables.AddPosition(key, out original);
            return new UpdateCounter()
            {
                Easing = Easing,
                CallUpdate = t =>
                {
                    function(original * (1.0f - t) + pos * t);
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
            var p = current.Position(key);
            // The end position is worked out for stepping; a missing current position counts as
            // zero.
            var terminalPosition = (p.HasValue ? p.Value : Vector2.zero) * (1f - Easing(1f)) + pos * Easing(1f);
            var step = new StepEval();
            step.play = Start;
            // An easing that ends at 0 returns to the start, so no forward step is set.
            if (!Mathf.Approximately(Easing(1f), 0f))
            {
                step.forward = layer =>
                {
                    layer.AddPosition(key, terminalPosition);
                };
            }
            return step;
        }
    }
}
