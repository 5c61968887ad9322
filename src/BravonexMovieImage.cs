/*
 * Adds an FFmpeg movie graphic and reports itself ready at once, without loading anything.
 */
using Bravonex;
using Bravonex.Lib.Asset;

public class BravonexMovieImage : BravonexImage, IImageController {
	public void Create(ILocalAsset asset, bool loop){
		gameObject.AddComponent<BravonexFFmpegMovieGraphic>();
		imageReady.Call();
	}

	public void OnCreate ()
	{
		gameObject.layer = ImageManager.ImageLayer;
	}
}
