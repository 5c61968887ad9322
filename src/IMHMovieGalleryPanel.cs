/*
 * Fills the movie gallery with one item per special entry from the gallery check API. The response
 * is cached statically, so later panels skip the network call. On failure it shows a localized
 * error dialog and builds nothing.
 */
using LanmeTia.Json;
using LanmeTia.Networking;
using NovelData;
using ralviRen;
using UnityEngine;
using UnityEngine.UI;

public class IMHMovieGalleryPanel : GalleryPanelBase
{
	/// <summary>
	/// Static, so it outlives panel instances; nothing here clears it.
	/// </summary>
	private static DataSpecial specialDataCache;

	[SerializeField] private GameObject youtubeItemPrefab;
	[SerializeField] private GameObject youtubeRoot;

	void Start()
	{
		if (IMHMovieGalleryPanel.specialDataCache != null)
		{
			SetUpWithCachedData();
			return;
		}

		NovelAPI.SendCheckGallery(s =>
		{
			specialDataCache = s;
			SetUpWithCachedData();
		},
		e =>
		{
			new ralviRenDialogBuilder()
				.SetTitle(Language.Current.LocalizedText("error_title"))
				.SetBody(Language.Current.LocalizedText("networkerror_body_gallery"))
				.AddCancelButton(Language.Current.LocalizedText("OK"))
				.Build();
		});
	}

	private void SetUpWithCachedData()
	{
		foreach (var movie in specialDataCache.special)
		{
			var movieItem = youtubeRoot.AddChild(youtubeItemPrefab);
			movieItem.GetComponent<YoutubeItem>().Set(movie);
		}
		FixSize();
	}
}
