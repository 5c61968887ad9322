using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A layer's camera. Besides the Camera it keeps the materials that work on its picture: effects
/// such as rain, by key, and the material of a running transition.
/// </summary>
[RequireComponent(typeof(Camera))]
public class BravonexCamera : MonoBehaviour {
	Dictionary<string, KeyValuePair<Material, Action<Material>>> effects = new Dictionary<string, KeyValuePair<Material, Action<Material>>>();
	int cullingMask;

	public Camera Camera {
		get { return GetComponent<Camera>(); }
	}

	public Material TransitionMaterial { get; set; }

	/// <summary>
	/// With no effect and no transition the picture does not change by itself, so the camera need
	/// not render every frame.
	/// </summary>
	public bool IsNeedless {
		get { return effects.Count == 0 && TransitionMaterial == null; }
	}

	/// <summary>
	/// The camera sees only the objects on this layer.
	/// </summary>
	public void AllowMask(int layer) {
		cullingMask = 1 << layer;
	}

	/// <summary>
	/// onRemove gets the material back when the effect is removed, to free what belongs to it.
	/// </summary>
	public void AddEffectMaterial(string key, Material material, Action<Material> onRemove) {
		effects.Add(key, new KeyValuePair<Material, Action<Material>>(material, onRemove));
	}

	public void RemoveEffectMaterial(string key) {
		KeyValuePair<Material, Action<Material>> effect;
		if (effects.TryGetValue(key, out effect)) {
			effects.Remove(key);
			effect.Value.Call(effect.Key);
		}
	}

	/// <summary>
	/// Renders the camera once into a new texture of the given size; the camera keeps its own
	/// target. The caller owns the texture.
	/// </summary>
	public RenderTexture RenderScreen(int width, int height) {
		var original = Camera.targetTexture;
		var texture = new RenderTexture(width, height, 0, RenderTextureFormat.ARGB32);
		Camera.targetTexture = texture;
		Camera.Render();
		Camera.targetTexture = original;
		return texture;
	}

	/// <summary>
	/// Like RenderScreen, read back into a Texture2D.
	/// </summary>
	public Texture2D SnapScreen(Vector2 size) {
		var rendered = RenderScreen((int)size.x, (int)size.y);
		var texture = new Texture2D(rendered.width, rendered.height, TextureFormat.ARGB32, false);
		var active = RenderTexture.active;
		RenderTexture.active = rendered;
		texture.ReadPixels(new Rect(0, 0, rendered.width, rendered.height), 0, 0);
		texture.Apply();
		RenderTexture.active = active;
		Destroy(rendered);
		return texture;
	}
}
