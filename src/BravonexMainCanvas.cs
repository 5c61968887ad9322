using UnityEngine;
using UnityEngine.UI;
using Bravonex;
using Bravonex.Helper;

/// <summary>
/// What the player sees: a camera looking at this canvas, which holds the Screen showing the
/// layers' picture and, above it, the message window.
/// </summary>
[RequireComponent(typeof(RectTransform))]
public class BravonexMainCanvas : BravonexBehaviour, Prefabable {
	Camera canvasCamera;
	RawImage screen;
	BravonexWindow window;

	public Camera Camera {
		get { return canvasCamera; }
	}

	public RawImage Screen {
		get { return screen; }
	}

	public BravonexWindow Window {
		get { return window; }
	}

	public RectTransform RectTransform {
		get { return GetComponent<RectTransform>(); }
	}

	/// <summary>
	/// The canvas and the screen take the game's resolution, and the camera shows its whole height.
	/// </summary>
	public Vector2 Resolution {
		set {
			RectTransform.sizeDelta = value;
			screen.rectTransform.sizeDelta = value;
			canvasCamera.orthographicSize = value.y / 2;
		}
	}

	/// <summary>
	/// Puts the canvas and everything under it on that layer.
	/// </summary>
	public int LayerId {
		set {
			foreach (var t in GetComponentsInChildren<Transform>(true))
				t.gameObject.layer = value;
		}
	}

	/// <summary>
	/// The screen stays hidden until the novel starts.
	/// </summary>
	public void OnCreate() {
		canvasCamera = new GameObject("Camera").AddComponent<Camera>();
		canvasCamera.transform.SetParent(transform, false);
		canvasCamera.orthographic = true;

		screen = new GameObject("Screen").AddComponent<RawImage>();
		screen.transform.SetParent(transform, false);
		screen.enabled = false;

		window = Prefab<BravonexWindow>.Create("Window", gameObject);
	}
}
