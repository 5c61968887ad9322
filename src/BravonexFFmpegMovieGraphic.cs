using UnityEngine;

/// <summary>
/// Draws a decoded movie: the sprite carries the Y plane, the other two textures the Cr and Cb
/// planes, and Size is the movie's size in pixels.
/// </summary>
public class BravonexFFmpegMovieGraphic : BravonexSpriteGraphic {
	public Texture Cr { get; private set; }
	public Texture Cb { get; private set; }
	public Vector2 Size { get; private set; }

	public void SetTexture(Sprite y, Texture cr, Texture cb, Vector2 size) {
		Sprite = y;
		Cr = cr;
		Cb = cb;
		Size = size;
	}
}
