/*
 * Loads an array of sprites for an animated image and, once they arrive, pairs each sprite with
 * the duration at the same position in the array. The pairs go to the required BravonexAnimeSprite
 * component, then variables are refreshed and readiness is signalled. The asset instance is
 * released when the component is destroyed.
 */
using System.Linq;
using UnityEngine;
using Bravonex;
using Bravonex.Lib.Asset;
using Bravonex.Helper;

[RequireComponent(typeof(BravonexAnimeSprite))]
public class BravonexAnimeSpriteImage : BravonexImage, IImageController {
	public ObjectModel.ImageInterface model;
	AssetInstance<Sprite[]> instance;

	public BravonexAnimeSprite Create(AssetFactory<Sprite[]> factory, float[] durations){
		BravonexAnimeSprite graphic = gameObject.GetComponent<BravonexAnimeSprite>();
		instance = factory.Create();
		instance.AddLoadCallback((sprites) => {
			graphic.Sprites = 
				sprites.Select((spr, i) => new BravonexAnimeSprite.SpriteDuration(){sprite = spr, duration = durations[i]});
			if(Variables != null)
				Variables.Refresh();
			imageReady.Call();
		});
		return graphic;
	}

	public void OnCreate ()
	{
		gameObject.layer = ImageManager.ImageLayer;
	}
	protected override void OnDestroy ()
	{
		if (instance != null)
			instance.Release ();
		base.OnDestroy ();
	}
}
