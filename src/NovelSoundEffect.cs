using UnityEngine;

/// <summary>
/// Plays interface sounds and voices; made on first use and kept across scene loads.
/// </summary>
[RequireComponent(typeof(AudioSource))]
public class NovelSoundEffect : MonoBehaviour
{
	private static NovelSoundEffect instance;

	public static NovelSoundEffect Instance
	{
		get
		{
			if (instance == null)
			{
				instance = new GameObject("NovelSoundEffect").AddComponent<NovelSoundEffect>();
				DontDestroyOnLoad(instance.gameObject);
			}
			return instance;
		}
	}

	public void Play(AudioClip clip)
	{
		var source = GetComponent<AudioSource>();
		source.clip = clip;
		source.Play();
	}
}
