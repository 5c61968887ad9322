/*
 * On Start, creates an asset manager from the serialized remote root, index path and encryption
 * flag, logs download progress and completion to the console, and starts downloading all assets.
 */
using Bravonex.Lib.Asset;
using Bravonex.Lib.Thread;
using UnityEngine;
using UnityEngine.UI;

public class DownloadAllExample : MonoBehaviour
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
		BravonexAssetManager.New(remoteRoot, indexPath, encrypted, _manager => {
			_manager.UpdateDownload += (i, s) => Debug.Log("Download:" + i + "/" + s);
			_manager.FinishDownload += () => Debug.Log("Download finish.");
			_manager.DownloadAll();
		});
	}
}
