/*
 * Singleton novel controller that loads the novel at Start from a serialized index path and remote
 * root. CallBacklog forwards to the novel. SetTemporaryTexture replaces NovelTexture with a copy
 * of a render texture.
 */
using Bravonex;
using NovelUI;
using UnityEngine;

public class NovelController : BaseNovelController {
	private static NovelController _instance = null;
	public static NovelController Instance {
		get {
			// Resolved lazily through Singleton and cached after the first non-null result.
			if (_instance == null) _instance = Singleton<NovelController>.Instance;
			return _instance;
		}
	}
	
	[SerializeField] private GameObject selectionPanelPrefab;

	[SerializeField] protected string IndexPath = "XML/index.xml";
	[SerializeField] protected string RemoteRoot = "http://assets.example/novel_resource";
	
	private void Start() {
		// The completion callback is empty, so nothing further runs here when loading ends.
		LoadNovel(IndexPath, RemoteRoot, () => {
		});
	}

	public BacklogManager CallBacklog() {
		return Novel.CallBacklog();
	}
	
	public void SetTemporaryTexture(RenderTexture renderTexture) {
		// ReadPixels reads from the active render texture, which is why it is set here and cleared
		// after the copy.
		RenderTexture.active = renderTexture;
		// The copy becomes NovelTexture in place of the previous one; the render texture passed in
		// is destroyed.
		var tex = new Texture2D(renderTexture.width, renderTexture.height, TextureFormat.RGB24, false);
		tex.ReadPixels(new Rect(0, 0, renderTexture.width, renderTexture.height), 0, 0);
		tex.Apply();
		RenderTexture.active = null;
		if (NovelTexture != null) Destroy(NovelTexture);
		NovelTexture = tex;

		Destroy(renderTexture);
	}
	
	public void ClearTemporaryTexture() {
	}
	
	public void RemoveTemporaryTexture() {
	}
}
