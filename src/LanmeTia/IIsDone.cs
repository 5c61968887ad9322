/*
 * Contract for anything that reports completion through IsDone.
 */
using UnityEngine;

namespace LanmeTia
{
    public interface IIsDone
    {
        bool IsDone { get; }
    }
}
