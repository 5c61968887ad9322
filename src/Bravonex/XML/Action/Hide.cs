using UnityEngine;
using System.Xml.Linq;
using Bravonex.Helper;
using Bravonex.Record;
using System;

namespace Bravonex.XML.Action
{
    /// <summary>
    /// Disappearance of the scenario image.
    /// </summary>
    public class Hide : BaseAction, ActionInterface
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="Bravonex.XML.Action.Hide"/> class.
        /// </summary>
        /// <param name="e">Element.</param>
        public Hide(XElement e) : base(e)
        {

        }

        /// <summary>
        /// Eval the specified current, manager and table.
        /// </summary>
        /// <param name="current">Current.</param>
        /// <param name="manager">Manager.</param>
        /// <param name="table">Table.</param>
        public StepEval Eval(Record.Sprite current, IImageManager manager, Class.ConstantValueTable table)
        {
            // Playing fades the image; stepping forward removes it from its parent outright.
            return new StepEval() { play = layer => layer.Hide(), forward = layer => layer.Parent.Remove(layer) };
        }
    }
}
