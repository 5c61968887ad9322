/*
 * Serializes a Sprite as its texture, rect, normalized pivot, pixels per unit and name, and
 * rebuilds it with Sprite.Create from the same values in the same order.
 */
using UnityEngine;

/// <summary>
/// ES2 type for Sprite.
/// </summary>
[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
public sealed class ES2_Sprite : ES2Type
{
	public ES2_Sprite() : base(typeof(Sprite)){key = 31;}
	
	public override void Write(object data, ES2Writer writer)
	{
		var sprite = (Sprite) data;
		
		writer.Write(sprite.texture);
		writer.Write(sprite.rect);

		// Pivot as a 0 to 1 fraction from the bounds: center x -0.5 with extents x 1 gives
		// 0.5/1/2+0.5 = 0.75.
		var x = (-sprite.bounds.center.x / sprite.bounds.extents.x / 2 + .5f);
		var y = (-sprite.bounds.center.y / sprite.bounds.extents.y / 2 + .5f);
		writer.Write(new Vector2(x, y));
		// Pixels per unit: a texture rect 200 pixels wide over bounds 2 units wide gives 100.
		writer.Write(sprite.textureRect.width / sprite.bounds.size.x);
		writer.Write(sprite.name);
	}

	public override object Read(ES2Reader reader)
	{
		// C# evaluates arguments left to right, so these reads happen in the order Write stored
		// the values.
		var sprite = Sprite.Create(reader.Read<Texture2D>(), reader.Read<Rect>(), reader.Read<Vector2>(), reader.Read<float>());
		sprite.name = reader.Read<string>();
		return sprite;
	}
}
