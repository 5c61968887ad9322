using UnityEngine;
using System.Collections.Generic;

namespace UnityEngine.UI
{
    /// <summary>
    /// Basic raycast target for use with CanvasRenderer's GUI.Graphics.
    /// </summary>
    public class GraphicCast : Graphic
    {
        /// <summary>
        /// Keeps the raycast target but emits no vertices, so it blocks touches while drawing
        /// nothing.
        /// </summary>
        protected override void OnFillVBO(List<UIVertex> vbo)
        {
            base.OnFillVBO(vbo);
            vbo.Clear();
        }
    }
}
