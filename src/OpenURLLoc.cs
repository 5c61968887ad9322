/*
 * Opens url when the current language key is "en", and jpUrl for every other language.
 */
using UnityEngine;

public class OpenURLLoc : MonoBehaviour
{
	public string url;
	public string jpUrl;

	public void Open()
	{
		Application.OpenURL(Language.Current.Key == "en" ? url : jpUrl);
	}
}
