/*
 * Stores the language key in PlayerPrefs under "language"; SetPrefs saves at once, so the choice
 * persists across restarts.
 */
using UnityEngine;

public class LanguagePlayerPrefs : ILanguagePrefsStrategy
{
	public string ReadPrefs()
	{
        return PlayerPrefs.GetString("language");
	}
	public void SetPrefs(string key)
    {
        PlayerPrefs.SetString("language", key);
        PlayerPrefs.Save();
	}
}
