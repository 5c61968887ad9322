using UnityEngine;
using Bravonex;
using Bravonex.Helper;

/// <summary>
/// The drawing side of an image. The image pushes its colour, the fade of a transition and its
/// drawing order; what is drawn is the colour with its alpha times the opacity.
/// </summary>
public class BravonexGraphic : MonoBehaviour, IGraphicController {
	Color color = Color.white;
	float fadeOpacity = 1;
	float transProgress;

	public Renderer Renderer {
		get { return GetComponent<Renderer>(); }
	}

	public Vector2 Position {
		set { transform.AssignPosition(value); }
	}

	public Color Color {
		set { color = value; Apply(); }
	}

	public float FadeOpacity {
		set { fadeOpacity = value; Apply(); }
	}

	public float TransProgress {
		get { return transProgress; }
		set { transProgress = value; Apply(); }
	}

	public int Index {
		get { return Renderer.sortingOrder; }
		set { Renderer.sortingOrder = value; }
	}

	protected virtual float Opacity {
		get { return fadeOpacity; }
	}

	protected void Apply() {
		var c = color;
		c.a *= Opacity;
		Draw(c);
	}

	/// <summary>
	/// Hands the colour to the renderer; the base has nothing to draw with.
	/// </summary>
	protected virtual void Draw(Color color) {
	}
}
