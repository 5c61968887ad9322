using System;
using System.Xml.Linq;
using Bravonex.Helper;
using Bravonex.Record;
using UnityEngine;
using Random = UnityEngine.Random;

namespace Bravonex.XML.Action
{
    /// <summary>
    /// Quaking of the scenario image.
    /// </summary>
    public class Quake : BaseAction, ActionInterface
    {
        string key;
        float amplitude;
        float range;
        float frequency;

        /// <summary>
        /// Initializes a new instance of the <see cref="Bravonex.XML.Action.Quake"/> class.
        /// </summary>
        /// <param name="e">Element.</param>
        public Quake(XElement e) : base(e)
        {
            key = e.AttributeStrictString("key", "__quake__");
            // Amplitude is required and is given in pixels; range is in degrees and defaults to
            // 90.
            amplitude = e.AttributeFloat("amplitude") / Utility.PixelsToUnits;
            range = e.AttributeFloat("range", 90.0f) * Mathf.Deg2Rad;
            frequency = e.AttributeFloat("frequency");
        }

        /// <summary>
        /// Starts the specified layer.
        /// </summary>
        /// <param name="layer">Layer.</param>
        ICounter Start(SpriteInterface layer)
        {
            Vector2 s;
            var function = layer.Variables.AddPosition(key, out s);
            var counter = new UpdateCounter();
            var repeat = new RepeatCounter(counter);
            // Each swing lasts half a period, so a frequency of 2 gives swings of 0.25 seconds; a
            // frequency of zero gives an infinite duration.
            counter.Duration = 0.5f / frequency;
            float rad = Random.Range(-Mathf.PI, Mathf.PI);
            Vector2 startFrom = Vector2.zero;
            Vector2 goTo = Vector2.zero;
            counter.CallFront = () =>
            {
                startFrom = goTo;
                // Each swing turns about 180 degrees, with random spread within the range, so the
                // image jumps roughly to the far side each time.
                rad += Mathf.PI - range * (Random.value - 0.5f);
                goTo = amplitude * new Vector2(Mathf.Cos(rad), Mathf.Sin(rad));
            };
            counter.CallUpdate = t =>
            {
                function(Vector2.Lerp(startFrom, goTo, t));
            };
            repeat.AddCallBack(() =>
            {
                // Once the repeats end, the offset is reset so the quake leaves no displacement.
                function(Vector2.zero);
            });
            return repeat;
        }

        /// <summary>
        /// Eval the specified current, manager and table.
        /// </summary>
        /// <param name="current">Current.</param>
        /// <param name="manager">Manager.</param>
        /// <param name="table">Table.</param>
        public StepEval Eval(Record.Sprite current, IImageManager manager, Class.ConstantValueTable table)
        {
            return new StepEval()
            {
                play = Start,
                forward = layer => { }
            };
        }
    }
}
