/*
 * A merge effect that blends a texture with a fixed colour through the Softlight shader, using
 * brightness and contrast that default to 0. The shader is found once and kept in a static field
 * for all instances, while each instance builds its own material the first time a blit needs it.
 * Identifier joins the effect name, colour code and both numbers, so different settings give
 * different keys.
 */
using UnityEngine;
using System.Xml.Linq;
using Bravonex.Helper;
using Bravonex.Lib.Asset;

namespace ObjectModel
{
	public class Softlight : IMergeTexture
	{
		static Shader shader;

		Color color;
		float brightness;
		float contrast;
		Material material;

		public Softlight(XElement e)
		{
			var colorCode = e.AttributeNNString("color");
			if (!colorCode.TryParse(out color)) throw new System.Exception("Invalid color:" + colorCode);
			brightness = e.AttributeFloat("brightness", 0);
			contrast = e.AttributeFloat("contrast", 0);
		}

		protected virtual Shader GetShader()
		{
			if(shader == null)
			{
				shader = Shader.Find("Bravonex/Blend/Softlight");
			}
			return shader;
		}

		/// <summary>
		/// Subclasses can override this name together with GetShader to reuse the same parameters
		/// with another shader.
		/// </summary>
		protected virtual string _Identifier { get { return "Softlight"; } }
		public string Identifier { get { return _Identifier + ":" + color.ToCode() + ":" + brightness.ToString() + ":" + contrast.ToString(); } }
		public Vector2 Scale { get { return Vector2.one; } }
		Material Material
		{
			get
			{
				if (material == null)
				{
					material = new Material(GetShader());
					material.SetColor("_Blend", color);
					material.SetFloat("_Brightness", brightness);
					material.SetFloat("_Contrast", contrast);
				}
				return material;
			}
		}

		public IAssetStrategy<MergedTexture.IMergeMethod> MergeStrategy()
		{
			return new TextureBlending(
				Identifier,
				new TextureBlending.BlendAnother((source, dest) =>
				{
					// The material is built on first use here, so its parameters are fixed from
					// the values read in the constructor.
					Graphics.Blit(source, dest, Material);
				})
			);
		}
	}
}
