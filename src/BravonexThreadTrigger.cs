using UnityEngine;
using Bravonex.Lib.Asset;
using Bravonex.Lib.Thread;

/// <summary>
/// The one object that pumps the main-thread queue and the download queue each frame. It lives
/// across scenes.
/// </summary>
public class BravonexThreadTrigger : MonoBehaviour
{
	static BravonexThreadTrigger instance;

	public static void CreateUnlessExist()
	{
		if (instance == null)
		{
			var go = new GameObject(typeof(BravonexThreadTrigger).Name);
			DontDestroyOnLoad(go);
			instance = go.AddComponent<BravonexThreadTrigger>();
		}
	}

	void Update()
	{
		MainThreadQueue.Instance.Update(this);
		BravonexAssetDownloadQueue.Instance.Update();
	}
}
