using UnityEngine;

/// <summary>
/// Draws a sprite with the SpriteRenderer on its object.
/// </summary>
[RequireComponent(typeof(SpriteRenderer))]
public class BravonexSpriteGraphic : BravonexGraphic {
	SpriteRenderer SpriteRenderer {
		get { return GetComponent<SpriteRenderer>(); }
	}

	public Sprite Sprite {
		get { return SpriteRenderer.sprite; }
		set { SpriteRenderer.sprite = value; }
	}

	protected override void Draw(Color color) {
		SpriteRenderer.color = color;
	}
}
