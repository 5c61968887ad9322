/*
 * Holds what an effect gives back: a delegate that starts its counter, plus forward and backward
 * steps.
 */
using System;
namespace Bravonex.XML.Effect{
using Helper;
public class StepEval{
    public Func<NovelManager, ICounter> play;
    public System.Action forward;
    public System.Action backward;
}
}
