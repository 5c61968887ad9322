using System.Collections;
using UnityEngine;

/// <summary>
/// The title music, which ends when the story starts.
/// </summary>
public class NovelMultiSceneSound : MultiSceneSound
{
	/// <summary>
	/// Keeps playing across the next scene load until the fade ends.
	/// </summary>
	public void FadeOutAndDestroy(float duration)
	{
		StopAllCoroutines();
		StartCoroutine(FadeOut(duration));
	}

	IEnumerator FadeOut(float duration)
	{
		yield return StartCoroutine(Fade(0f, duration));
		Destroy(gameObject);
	}
}
