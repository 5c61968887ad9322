/*
 * Plays a movie on a child plane that uses the "Movie" material, through MMT.MobileMovieTexture
 * once the file is downloaded via the asset cache. The plane's graphic controller replaces the
 * base Graphic lookup, and SetScale maps the requested size onto the plane. Readiness is signalled
 * after the player is set up, and also from the download's second callback.
 */
using Bravonex;
using Bravonex.Helper;
using Bravonex.Lib.Asset;
using UnityEngine;

public class BravonexMMTMovieImage : BravonexImage, IImageController {
	IGraphicController graphic;
	public override IGraphicController Graphic {
		get {
			return graphic;
		}
	}
	Vector3 movieScale;
	GameObject quad;
	public void Create(ILocalAsset asset, bool loop){
		var materials = new Material[]{Resources.Load<Material>("Movie")};
		quad = GameObject.CreatePrimitive(PrimitiveType.Plane);
		quad.transform.SetParent (gameObject.transform);
		// The plane sits slightly offset in z, and the -90° X rotation turns the Plane primitive
		// out of the XZ plane into XY.
		quad.transform.localPosition = new Vector3 (0, 0, +0.001f);
		quad.transform.localEulerAngles = new Vector3 (-90, 0, 0);
		// The negative X and Z components mirror the plane on both axes.
		movieScale = new Vector3 (-1.024f, 1.0f, -0.576f);
		SetScale (Vector2.one);
		var mesh = quad.GetComponent<MeshRenderer> ();
		
		mesh.materials = materials;
		graphic = quad.AddComponent<BravonexMMTMobileMovieGraphic>();
		quad.layer = this.gameObject.layer;
		
		var factory = BravonexAssetCache.Instance.CreateFactoryByStrategy<byte[]> (asset as IAssetStrategy<byte[]>);
		factory.Download (true, () => {
			var moviePlayer = gameObject.AddComponent<MMT.MobileMovieTexture>();
			moviePlayer.Path = asset.Path;
			moviePlayer.AbsolutePath = true;
			// A loop count of -1 is used when looping, 0 otherwise.
			moviePlayer.LoopCount = loop ? -1 : 0;
			moviePlayer.PlayAutomatically = true;
			moviePlayer.MovieMaterial = mesh.materials;
			imageReady.Call ();
		}, () => imageReady.Call());
	}

	public override bool SetScale (Vector2 size)
	{
		var s = Vector2.Scale(size, this.Scale);
		// For example, size (1,1) with Scale (2,2) gives s = (2,2) and a local scale of (-2.048,
		// 1, -1.152).
		quad.transform.localScale = Vector3.Scale(movieScale, new Vector3 (s.x, 1, s.y));
		return false;
	}

	public void OnCreate ()
	{
		gameObject.layer = ImageManager.ImageLayer;
	}
	void Update(){
		Variables.InvokeUpdateEvent ();
	}
	protected override void OnDestroy ()
	{
		Resources.UnloadUnusedAssets ();
		base.OnDestroy ();
	}
}
