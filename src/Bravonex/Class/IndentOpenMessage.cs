/*
 * Marks an indent start; MessageAllocator pushes the current x as an indent.
 */
using Bravonex.Helper;
using UnityEngine;

namespace Bravonex.Class
{
    public class IndentOpenMessage : DummyMessage
    {
        public override bool IndentOpen { get { return true; } }
    }
}
