/*
 * Shows textures on a mesh screen whose material can blend between the main texture and "_BackTex"
 * under "_TransitionTime". The renderer starts hidden and is enabled when a main texture is
 * assigned. OnEnd makes the back texture the main one, resets the time and restores the
 * "Bravonex/Sprite" shader and white colour. OnCreate turns off shadows and light probes and
 * removes the mesh collider.
 */
using UnityEngine;
using Bravonex;
using Bravonex.Helper;

[RequireComponent(typeof(MeshRenderer))]
public class BravonexMainScreen : BravonexBehaviour, Prefabable {
	public Material Material {
		get { return GetComponent<Renderer>().material; }
		set {
			// When the material is swapped, the current main texture is carried over to the new
			// material.
			var t = GetComponent<Renderer>().material.mainTexture;
			GetComponent<Renderer>().material = value;
			GetComponent<Renderer>().material.mainTexture = t;
		}
	}

	public void InitMainTexture(Texture tex, Vector2 size){
		MainTexture = tex;
		// World scale is the pixel size divided by pixels-to-units.
		transform.AssignScale(size / Utility.PixelsToUnits);
	}
	
	Texture MainTexture {
		set { Material.mainTexture = value; GetComponent<Renderer>().enabled = true; }
	}
	public Texture BackTexture{
		private get{return Material.GetTexture("_BackTex");}
		set{ Material.SetTexture("_BackTex", value);}
	}
	public float T{
		set{
			Material.SetFloat("_TransitionTime", value);
		}
	}
	public void OnEnd(){
		MainTexture = BackTexture;
		T = 0;
		Init ();
	}
	void Init() {
		GetComponent<Renderer>().material.shader = Shader.Find("Bravonex/Sprite");
		GetComponent<Renderer>().material.color = Color.white;
	}
	void Awake() {
		Init ();
		GetComponent<Renderer>().enabled = false;
	}
	public void OnCreate(){
		gameObject.layer = ImageManager.ImageLayer;

		var mr = GetComponent<MeshRenderer> ();
		mr.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
		mr.receiveShadows = false;
		mr.useLightProbes = false;
		Destroy (GetComponent<MeshCollider> ());
	}
}
