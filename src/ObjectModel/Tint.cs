/*
 * A self-blend merge effect that tints a texture in place with one colour. The material is static
 * and shared by every Tint, so the colour is set again before each blit. If the shader is found
 * but unsupported, a static flag is set and every later tint returns early, leaving the texture
 * unchanged.
 */
using UnityEngine;
using System.Xml.Linq;
using Bravonex.Helper;
using Bravonex.Lib.Asset;

namespace ObjectModel
{
	public class Tint : IMergeTexture
	{
		private Color color;
		private static bool isNotSupported;
		public Tint(XElement e )
		{
			var colorCode = e.AttributeNNString("color");
			if (!colorCode.TryParse(out color)) throw new System.Exception("Invalid color:" + colorCode);
		}

		static Material material = null;
		public string Identifier { get { return "Tint:" + color.ToCode(); } }
		public Vector2 Scale { get { return Vector2.one; } }
		public IAssetStrategy<MergedTexture.IMergeMethod> MergeStrategy()
		{
			return new TextureBlending(
				Identifier,
				new TextureBlending.BlendSelf(source =>
				{
					LoadShader();
					// A missing shader throws in LoadShader and leaves both statics unset, so the
					// next tint throws again.
					if (isNotSupported) return;
					material.SetColor("_Color",color);
					Graphics.Blit(null,source,material);
				})
			);
		}
		protected virtual void LoadShader()
		{
			if (material != null || isNotSupported)
			{
				return;
			}
			var shader = Shader.Find("Bravonex/BlendSelf/Tint");
			if (shader == null)
			{
				throw new System.Exception("No shader: Bravonex/BlendSelf/Tint");
			}
			if (shader.isSupported)
			{
				material = new Material(shader);
			}
			else
			{
				isNotSupported = true;
			}
		}
	}
}
