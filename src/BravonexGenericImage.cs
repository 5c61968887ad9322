/*
 * Holds a public list of sprite asset instances and releases every one of them on destroy.
 * ImageReady exposes the readiness callback to outside code.
 */
using System.Collections.Generic;
using Bravonex;
using Bravonex.Helper;
using Bravonex.Lib.Asset;

public class BravonexGenericImage : BravonexImage, IImageController {
	public List<AssetInstance<UnityEngine.Sprite>> instances;

	public Callback ImageReady{
		get{
			return imageReady;
		}
	}

	protected override void Awake ()
	{
		base.Awake ();
		instances = new List<AssetInstance<UnityEngine.Sprite>> ();
	}

	public void OnCreate ()
	{
		gameObject.layer = ImageManager.ImageLayer;
	}
	protected override void OnDestroy ()
	{
		foreach (var instance in instances)
			instance.Release ();
		base.OnDestroy ();
	}
}
