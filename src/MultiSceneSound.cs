using System.Collections;
using UnityEngine;

/// <summary>
/// Music player that outlives scene loads: the first instance stays, and one that a reloaded scene
/// brings along removes itself.
/// </summary>
[RequireComponent(typeof(AudioSource))]
public class MultiSceneSound : MonoBehaviour
{
	public static MultiSceneSound Instance { get; private set; }

	protected AudioSource source;

	void Awake()
	{
		if (Instance != null)
		{
			Destroy(gameObject);
			return;
		}
		Instance = this;
		source = GetComponent<AudioSource>();
		DontDestroyOnLoad(gameObject);
	}

	/// <summary>
	/// Fades the playing clip out, then the given one in; the clip already playing goes on as it is.
	/// </summary>
	public void Play(AudioClip clip, float fadeOutDuration, float fadeInDuration, bool loop)
	{
		if (source.clip == clip && source.isPlaying)
		{
			return;
		}
		StopAllCoroutines();
		StartCoroutine(Change(clip, fadeOutDuration, fadeInDuration, loop));
	}

	IEnumerator Change(AudioClip clip, float fadeOutDuration, float fadeInDuration, bool loop)
	{
		if (source.isPlaying)
		{
			yield return StartCoroutine(Fade(0f, fadeOutDuration));
		}
		source.clip = clip;
		source.loop = loop;
		source.volume = 0f;
		source.Play();
		yield return StartCoroutine(Fade(1f, fadeInDuration));
	}

	protected IEnumerator Fade(float to, float duration)
	{
		float from = source.volume;
		for (float t = 0f; t < duration; t += Time.deltaTime)
		{
			source.volume = from + (to - from) * t / duration;
			yield return null;
		}
		source.volume = to;
	}
}
