/*
 * Blurs a texture for texture merging: it shrinks the source to a quarter, then blurs it over a
 * number of four-tap passes, reusing one shader and one material for every draw.
 */
using UnityEngine;
using System.Xml.Linq;
using Bravonex;
using Bravonex.Helper;

namespace ObjectModel{
using Bravonex.Lib;
using Bravonex.Lib.Asset;

public class Blur:IMergeTexture{
    static Shader shader = null;
    int iterations;
    float blurSpread;
    Material material;
    public Blur(XElement e){
	iterations = e.AttributeInt("value",3);
	blurSpread = 0.5f;
    }
    static Shader GetShader(){
	if(shader == null){
	    shader = Shader.Find("Bravonex/BlurEffectConeTap");
	}
	return shader;
    }
    /// <summary>
    /// The identifier carries the pass count, so blurs with different counts are kept apart.
    /// </summary>
    public string Identifier{get{return "Blur:"+iterations;}}
    public Vector2 Scale{get{return Vector2.one;}}
    protected Material Material{get{
	if (material == null) {
	    material = new Material(GetShader());
	}
	return material;
    }}


    void Draw(Texture source,RenderTexture dest,float off){
	Graphics.BlitMultiTap(source, dest, Material,
		  new Vector2(-off, -off),
		  new Vector2(-off,  off),
		  new Vector2( off,  off),
		  new Vector2( off, -off)
		  );
    }
    void FourTapCone(Texture source, RenderTexture dest, int iteration){
	Draw(source,dest, 0.5f + iteration*blurSpread);
    }
    void DownSample4x(Texture source, RenderTexture dest) {
	Draw(source,dest, 1);
    }
    /// <summary>
    /// Each pass draws into a fresh temporary buffer and frees the one before, so only one is held;
    /// with 3 passes the offsets are 0.5, 1.0 and 1.5.
    /// </summary>
    void OnRenderImage (Texture source, RenderTexture destination){
	int rtW = source.width/4;
	int rtH = source.height/4;

	RenderTexture buffer = RenderTexture.GetTemporary(rtW, rtH, 0);
	DownSample4x (source, buffer);

	for(int iteration=0; iteration < this.iterations; iteration++ ){
	    RenderTexture buffer2 = RenderTexture.GetTemporary(rtW, rtH, 0);
	    FourTapCone(buffer, buffer2, iteration);
	    RenderTexture.ReleaseTemporary(buffer);
	    buffer = buffer2;
	}

	// With zero passes the downsampled copy is copied out as it is.
	Graphics.Blit(buffer, destination);
	RenderTexture.ReleaseTemporary(buffer);
    }

    public IAssetStrategy<MergedTexture.IMergeMethod> MergeStrategy(){
	return new TextureBlending(Identifier, new TextureBlending.BlendAnother(OnRenderImage));
    }
}
}
