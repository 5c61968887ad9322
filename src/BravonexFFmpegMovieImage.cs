/*
 * Downloads a movie file through the asset cache and then decodes it with an FFmpegMovieDecoder
 * into separate Y, Cr and Cb textures. The graphic receives these textures only when the decoder
 * raises OnReady, and readiness is signalled at that point too; on a decoder error the renderer is
 * hidden. The three textures are destroyed along with the component.
 */
using Bravonex;
using Bravonex.Helper;
using Bravonex.Lib.Asset;
using UnityEngine;

public class BravonexFFmpegMovieImage : BravonexImage, IImageController {
	FFmpegMovieDecoder ffmpeg;
	
	Texture2D Y;
	Texture2D Cr;
	Texture2D Cb;
	public void Create(ILocalAsset asset, bool loop){
		var graphic = gameObject.AddComponent<BravonexFFmpegMovieGraphic>();
		var factory = BravonexAssetCache.Instance.CreateFactoryByStrategy<byte[]> (asset as IAssetStrategy<byte[]>);
		factory.Download (false, () => {
			ffmpeg = gameObject.AddComponent<FFmpegMovieDecoder>();
			ffmpeg.Init(asset.Path, out Y, out Cr, out Cb);
			ffmpeg.Loop = loop;
			ffmpeg.Play();
			// The sprite covers the whole Y plane with a centred pivot, at the project's
			// pixels-to-units scale.
			var sp = Sprite.Create(Y, new Rect(0, 0, Y.width, Y.height), Vector2.one * 0.5f, Utility.PixelsToUnits);
			ffmpeg.OnReady += () => {
				graphic.SetTexture(sp, Cr, Cb, new Vector2(ffmpeg.Width, ffmpeg.Height));
				if(Variables != null)
					Variables.Refresh();
				imageReady.Call();
			};
			ffmpeg.OnError += () => {
				graphic.Renderer.enabled = false;
			};
		}, () => {});
	}

	public void OnCreate ()
	{
		gameObject.layer = ImageManager.ImageLayer;
	}
	void Update(){
		// Raises the variables' update event every frame while a variables set is attached.
		if(Variables != null)
			Variables.InvokeUpdateEvent ();
	}
	protected override void OnDestroy ()
	{
		GameObject.Destroy(Y);
		GameObject.Destroy(Cr);
		GameObject.Destroy(Cb);
		base.OnDestroy ();
	}
}
