/*
 * Sets a sprite graphic's sprite and passes the variable sprite's texture to the material as
 * "_AltTex", with its pixel width and height as "_Size".
 */
using UnityEngine;


[RequireComponent(typeof(SpriteRenderer))]
public class BravonexVariableSpriteGraphic : BravonexSpriteGraphic {
	public Bravonex.VariableSprite VariableSprite{
		set{
			Sprite = value.Sprite;
			this.GetComponent<Renderer> ().material.SetTexture("_AltTex", value.Texture);
			this.GetComponent<Renderer> ().material.SetVector ("_Size", new Vector2(value.Texture.width, value.Texture.height));
		}
	}
}
