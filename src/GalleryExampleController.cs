/*
 * On Start, creates an asset manager, then instantiates one named sprite and assigns it to this
 * GameObject's SpriteRenderer once it has loaded. OnDestroy releases that instance.
 */
using System.IO;
using Bravonex.Lib.Asset;
using UnityEngine;
using UnityEngine.UI;

public class GalleryExampleController : MonoBehaviour
{
	[SerializeField]
	private string remoteRoot = "http://localhost";

	[SerializeField]
	private string indexPath = "XML/index.xml";

	[SerializeField]
	private bool encrypted = false;

	private AssetInstance<Sprite> instance = null;

	void Start()
	{
		BravonexAssetManager.New(remoteRoot, indexPath, encrypted, manager => {
			// A component destroyed before the index arrived takes no asset it could not release.
			if(this == null) return;
			AssetFactory<Sprite> factory = manager.GetImage("ev_sakuya_01");

			instance = factory.Create();
			// A SpriteRenderer must be on the same GameObject by the time the sprite arrives.
			instance.AddLoadCallback(spr => GetComponent<SpriteRenderer>().sprite = spr);
		});
	}

	void OnDestroy()
	{
		if(instance != null) instance.Release();
	}
}
