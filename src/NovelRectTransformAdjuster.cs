/*
 * Keeps the novel canvas aligned with this object's RectTransform. Once the novel exists, the
 * camera's orthographic size is set from the root height. Every frame the canvas then copies this
 * object's centre and local scale. The camera is pinned to the position captured on the first
 * frame.
 */
using System.Collections;
using UnityEngine;

public class NovelRectTransformAdjuster : MonoBehaviour {
	private static NovelRectTransformAdjuster _instance = null;
	public static NovelRectTransformAdjuster Instance {
		get { return _instance; }
	}
	
	[SerializeField] private NovelUI.BaseNovelController novelController;
	
	private bool initialized;
	
	private Camera novelCamera;
	private Vector3 cameraPosition;
	
	private void Awake() {
		_instance = this;
	}
	
	private IEnumerator Start() {
		while (novelController.Novel == null) yield return 0;
		
		// Orthographic size is half the visible height, so a root 1080 tall gives 540 and the root
		// fills the camera vertically.
		novelController.Novel.MainCanvas.Camera.orthographicSize = ralviRen.ralviRenRoot.Root.GetComponent<RectTransform>().rect.height / 2;
	}

	private void Update() {
		if (novelController.Novel == null) return;
		
		if (!initialized) {
			// Done once, on the first frame in which the novel exists; later frames reuse the
			// stored camera and position.
			novelCamera = novelController.Novel.MainCanvas.Camera;
			novelCamera.clearFlags = CameraClearFlags.Nothing;
			cameraPosition = novelCamera.transform.position;
			initialized = true;
		}
		
		novelController.Novel.CanvasTransform.anchoredPosition = GetComponent<RectTransform>().Center();
		novelCamera.transform.position = cameraPosition;		// 百ページ前くらいから位置がずれる不思議なバグを防ぐため
		novelController.Novel.CanvasTransform.localScale = GetComponent<RectTransform>().localScale;
	}
}
