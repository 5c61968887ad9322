/*
 * Marks an indent end; MessageAllocator pops the innermost indent on it.
 */
using Bravonex.Helper;
using UnityEngine;

namespace Bravonex.Class
{
    public class IndentCloseMessage : DummyMessage
    {
        public override bool IndentClose { get { return true; } }
    }
}
