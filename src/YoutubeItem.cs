/*
 * Shows a movie entry's name, opens its link on click, and sets its icon from a static per-URL
 * texture cache, downloading the icon on a miss.
 */
using LanmeTia.Json;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class YoutubeItem : MonoBehaviour
{
	static Dictionary<string, Texture2D> cacheDict = new Dictionary<string, Texture2D>();

	public void Set(Special item)
	{
		GetComponentInChildren<Text>().text = item.name;
		GetComponentInChildren<Button>().onClick.AddListener(() =>
		{
			Application.OpenURL(item.link);
		});

		if (YoutubeItem.cacheDict.ContainsKey(item.icon))
		{
			GetComponentInChildren<RawImage>().texture = YoutubeItem.cacheDict[item.icon];
		}
		else
		{
			StartCoroutine(DownloadImage(item.icon));
		}
	}

	IEnumerator DownloadImage(string url)
	{
		var www = new WWW(url);
		yield return www;

		if (string.IsNullOrEmpty(www.error))
		{
			// Failed downloads are not cached, so a later Set tries again. Items set before a
			// download ends each fetch the same icon.
			YoutubeItem.cacheDict[url] = www.texture;
			GetComponentInChildren<RawImage>().texture = www.texture;
		}
	}
}
