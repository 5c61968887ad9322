/*
 * Base for message components that carry a control signal instead of visible content. By default
 * it is ignored, has no preferred position, and throws on size, width-list, split and populate
 * requests, so subclasses override only what they need. MessageAllocator handles it by type: a
 * non-ignored instance is placed at the current position without advancing the pen.
 */
using Bravonex.Helper;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Bravonex.Class
{
    public class DummyMessage : IMessageAction, IMessageComponentArray
    {
        public virtual void ClearCache() { }

        public virtual bool Ignore { get { return true; } }

        public virtual bool ForceBreak { get { return false; } }

        public virtual bool IndentOpen { get { return false; } }

        public virtual bool IndentClose { get { return false; } }

        /// <summary>
        /// The setter discards its value, so a subclass that needs DisabledSplit true must override
        /// the getter.
        /// </summary>
        public virtual bool DisabledSplit { get { return false; } set { } }

        public virtual ITextPosition PreferencePosition { get { return null; } }

        /// <summary>
        /// Not virtual, so subclasses cannot override it and it reads 0.
        /// </summary>
        public float ShowDurationRatio { get { return 0; } }

        public IEnumerable<float> GetWidthList()
        {
            throw new Exception();
        }

        public virtual float GetWidth()
        {
            throw new Exception();
        }

        /// <summary>
        /// MessageAllocator calls this on every component in currentLine when the line wraps, so
        /// any subclass that joins a line, such as a forced break, must override it.
        /// </summary>
        public virtual float GetHeight()
        {
            throw new Exception();
        }

        public PairOfIMessageComponentArrays SplitArray(int index)
        {
            throw new Exception();
        }

        public virtual ActionBehaviour Populate(GameObject parent, Vector2 position, float duration, int groupId)
        {
            throw new NotSupportedException();
        }

        public virtual void PopulateImmediate(GameObject parent, Vector2 position, int groupId)
        {
            throw new NotSupportedException();
        }
    }
}
