using UnityEngine;

/// <summary>
/// A low-resolution sprite with a laminate texture laid over it.
/// </summary>
public class BravonexLaminateGraphic : BravonexSpriteGraphic {
	public Texture LaminateTexture { get; set; }
}
