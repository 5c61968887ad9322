/*
 * Novel controller that publishes itself as Instance in Awake. At Start it loads a
 * platform-specific index from a remote root taken from the current language's text, then begins
 * reading. It also swaps in a render-texture snapshot as NovelTexture. For a language change it
 * autosaves and reloads the "Novel" scene, marked to load that autosave.
 */
using Bravonex;
using NovelUI;
using UnityEngine;

public class MultiLanguageNovelController : BaseNovelController {
	private static MultiLanguageNovelController _instance = null;
	/// <summary>
	/// Set only in Awake, so it is null before then, and the last object to wake replaces any
	/// earlier one.
	/// </summary>
	public static MultiLanguageNovelController Instance {
		get { return _instance; }
	}
	
	private enum NovelPlatform {
		Editor,
		IOS,
		Android
	}

	[SerializeField] protected string IndexPath_jp = "xml/ja/index.xml";	
	[SerializeField] protected string IndexPath_en = "xml/en/index.xml";
	[SerializeField] protected string IndexPath_fr = "xml/fr/index.xml";
	[SerializeField] protected string IndexPath_ch = "xml/ch/index.xml";
	[SerializeField] protected string IndexPath_tw = "xml/tw/index.xml";
	[SerializeField] protected string IndexPath_ko = "xml/ko/index.xml";

	[SerializeField] private GameObject selectionPanelPrefab;

	[SerializeField] private NovelPlatform platform;
	
	private void Awake() {
		_instance = this;
	}
	
	private void Start() {
		// Android and the Windows and macOS editors use "android/", and every other runtime uses
		// "ios/"; on an iPhone the path becomes "xml/ios/index.xml".
		var platFormStr = (Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.WindowsEditor || Application.platform == RuntimePlatform.OSXEditor) ?  "android/" : "ios/";

		var indexPath = "xml/" + platFormStr + "index.xml";		
		Debug.Log(indexPath);
		// The remote root is read under the key "remoteroot" from the current language's text, and
		// reading starts only in the completion callback.
		LoadNovel(indexPath, Language.Current.LocalizedText("remoteroot"), () => {
			StartReading();
		});
	}
	
	public BacklogManager CallBacklog() {
		return Novel.CallBacklog();
	}
	
	public void SetTemporaryTexture(RenderTexture renderTexture) {
		// ReadPixels reads from the active render texture, so the texture is made active before
		// the copy and cleared after it.
		RenderTexture.active = renderTexture;
		// The copy becomes NovelTexture in place of the previous one.
		var tex = new Texture2D(renderTexture.width, renderTexture.height, TextureFormat.RGB24, false);
		tex.ReadPixels(new Rect(0, 0, renderTexture.width, renderTexture.height), 0, 0);
		tex.Apply();
		RenderTexture.active = null;
		if (NovelTexture != null) Destroy(NovelTexture);
		NovelTexture = tex;
		
		// The caller's render texture is destroyed here and must not be used afterwards.
		Destroy(renderTexture);
	}
	
	public void ChangeLanguageAndReload() {
		// The autosave must come before the scene load, because the static Load flag and SaveSlot
		// tell the reloaded "Novel" scene to restore from the autosave slot.
		NovelData.SaveManager.Instance.AutoSave(Novel.Save());
		NovelUI.BaseNovelController.Load = true;
		NovelUI.BaseNovelController.SaveSlot = NovelData.SaveManager.AutoSaveLoadNumber;
		Application.LoadLevel("Novel");
	}
}
