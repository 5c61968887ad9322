using UnityEngine;

/// <summary>
/// A camera effect that blurs the picture along its motion while a quake runs; shader is the
/// blur shader it draws with.
/// </summary>
public class BravonexMotionBlur : MonoBehaviour {
	public Shader shader;
}
