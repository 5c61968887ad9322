/*
 * Places a fixed-size image inside message text. It is not ignored and reports no per-character
 * widths, so MessageAllocator keeps it whole: it fits on the current line or, with an empty width
 * list, stays on that line even when it overflows, and the next component wraps. A preferred
 * position, when given, replaces line flow.
 */
using Bravonex.Helper;
using ObjectModel;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Bravonex.Class
{
    public class ImageMessage : IMessageAction, IMessageComponentArray
    {
        float width, height;
        ITextPosition position;

        public ImageMessage(ImageInterface image, float width, float height, ITextPosition position)
        {
            this.width = width;
            this.height = height;
            this.position = position;
            DisabledSplit = false;
        }

        public void ClearCache() { }

        public bool Ignore { get { return false; } }

        public bool ForceBreak { get { return false; } }

        public bool IndentOpen { get { return false; } }

        public bool IndentClose { get { return false; } }

        public bool DisabledSplit { get; set; }

        public ITextPosition PreferencePosition { get { return position; } }

        public float ShowDurationRatio { get { return 1; } }

        public IEnumerable<float> GetWidthList()
        {
            // An empty list lets the split loop end with overCount 0, equal to the length, so the
            // image is never split.
            return Enumerable.Empty<float>();
        }

        public float GetWidth()
        {
            return width;
        }

        public float GetHeight()
        {
            return height;
        }

        public PairOfIMessageComponentArrays SplitArray(int index)
        {
            throw new Exception();
        }

        /// <summary>
        /// Creates an img prefab at the given position, sizes it, and returns the behaviour of
        /// showing it over the given duration.
        /// </summary>
        public ActionBehaviour Populate(GameObject parent, Vector2 position, float duration, int groupId)
        {
            var img = Prefab<BravonexTextImage>.Create("img", parent, position);
            img.SetImage(width, height);
            return img.Show(duration);
        }

        public void PopulateImmediate(GameObject parent, Vector2 position, int groupId)
        {
            // Shows with zero duration and discards the returned behaviour.
            Populate(parent, position, 0, groupId);
        }
    }
}
