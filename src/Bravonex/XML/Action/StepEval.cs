using System;
using Bravonex.Record;
using Bravonex.Helper;

namespace Bravonex.XML.Action
{
  /// <summary>
  /// Lightweight list of the operation on an scenario image, which is suitable for stepping in and out.
  /// </summary>
  public class StepEval
  {
    /// <summary>
    /// Method for animación.
    /// </summary>
    public Func<SpriteInterface, ICounter> play;

    /// <summary>
    /// Method for backward and forward step.
    /// </summary>
    public Action<Sprite> forward;
  }
}
