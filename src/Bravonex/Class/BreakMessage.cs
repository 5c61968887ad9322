/*
 * Forces a line break in MessageAllocator, and its height counts toward the tallest component of
 * the line it ends.
 */
using Bravonex.Helper;
using UnityEngine;

namespace Bravonex.Class
{
    public class BreakMessage : DummyMessage
    {
        float height;

        public BreakMessage(float height)
        {
            this.height = height;
        }

        public override bool ForceBreak { get { return true; } }

        public override float GetHeight()
        {
            return height;
        }
    }
}
