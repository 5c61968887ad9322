/*
 * Turns a texture gray through a shared shader, weighting each channel by an inverse gamma that
 * the XML sets or that defaults to preset values. It lends itself to texture merging under an
 * identifier built from those values.
 */
using UnityEngine;
using System.Xml.Linq;
using Bravonex;
using Bravonex.Helper;

using System;
namespace ObjectModel{
using Bravonex.Lib;
using Bravonex.Lib.Asset;

public class Grayscale:IMergeTexture{
    static Shader shader=null;
    Vector4 gamma;
    Material material;

    public Grayscale(){
	// Stores inverse gammas, so 1.3 becomes about 0.77.
	gamma.x = 1f/1.3f;
	gamma.y = 1f/1.1f;
	gamma.z = 1f/1.0f;
	gamma.w = 1f/1.0f;
    }
    public Grayscale(XElement e){
	gamma.x = 1f/e.AttributeFloat("rgamma",1f);
	gamma.y = 1f/e.AttributeFloat("ggamma",1f);
	gamma.z = 1f/e.AttributeFloat("bgamma",1f);
	gamma.w = 1f/1f;
    }
    static Shader GetShader(){
	if(shader == null){
	    shader = Shader.Find("Bravonex/Blend/Grayscale");
	}
	return shader;
    }
    /// <summary>
    /// The identifier includes each gamma value in full, so different gamma settings are kept apart.
    /// </summary>
    public string Identifier{get{return "Grayscale:"+gamma.x+":"+gamma.y+":"+gamma.z+":"+gamma.w;}}
    public Vector2 Scale{get{return Vector2.one;}}
    Material Material{get{
	if (material == null) {
	    material = new Material(GetShader());
	    // The gamma is set once, when the material is made, so it must be fixed before first use.
	    material.SetVector("_GammaInverse", gamma);
	}
	return material;
    }}

    /// <summary>
    /// Gives the same draw as MergeStrategy, as a bare delegate.
    /// </summary>
    public Action<Texture,RenderTexture> Blend(){
	return (Texture source,RenderTexture dest)=>{
	    Graphics.Blit(source,dest,Material);
	};
    }

    public IAssetStrategy<MergedTexture.IMergeMethod> MergeStrategy(){
	return new TextureBlending(Identifier, new TextureBlending.BlendAnother((Texture source, RenderTexture dest)=>{
	    Graphics.Blit(source,dest,Material);
	}));
    }
}
}
