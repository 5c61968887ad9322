/*
 * Drives the Gallery, chapter-select and example scenes through the Player against the hosted
 * sample novel, clicking objects and running frames until the UI reaches the expected state. Each
 * test starts from a new SaveManager run with the movie list cache cleared, and any scene load the
 * Player asks for is recorded in levels instead of happening. The CG test writes unlock flags into
 * the global data before the gallery opens, the movie test seeds the host's list of specials, and
 * the chapter test checks the static jump fields, which Dispose clears afterwards.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Bravonex.Helper;
using Bravonex.Lib.Xkomachi;
using LanmeTia.Json;
using LanmeTia.Networking;
using NovelData;
using NovelUI;
using Player;
using ralviRen;
using Server;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static AssetTests;
using Object = UnityEngine.Object;

public class GalleryTests : HostedTest
{
	/// <summary>
	/// Scenes the Player was asked to load, in order, filled through PlayerLoop.SceneLoader.
	/// </summary>
	readonly List<string> levels = new List<string>();

	public GalleryTests()
	{
		SaveTests.NewRun<SaveManager>();
		// A new run of the app: the movie list is asked for anew.
		typeof(IMHMovieGalleryPanel).GetField("specialDataCache", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
	}

	public override void Dispose()
	{
		base.Dispose();
		// Jump is static and the chapter test sets it; clearing it here means the next test sees
		// it false.
		BaseNovelController.Jump = false;
	}

	// The Gallery scene from the Player; a level it loads is recorded.
	void StartGallery()
	{
		Scenes.Start("Gallery");
		// The loader is set after Scenes.Start and before the first frame, so every load requested
		// from then on lands in levels.
		PlayerLoop.SceneLoader = levels.Add;
		PlayerLoop.Frame();
	}

	static float PanelRootHeight()
	{
		// Height of the panel root, which the gallery snaps to fit the open panel.
		return Commands.Find("PanelRoot").GetComponent<RectTransform>().sizeDelta.y;
	}

	static T[] All<T>() where T : Component
	{
		// Active objects of the type in the loaded scenes, as an array.
		return Object.FindObjectsOfType<T>().ToArray();
	}

	[Fact]
	public void EachTabSwapsItsPanelInAndSnapsTheHeightAndTheTitleButtonFadesToTitle()
	{
		StartGallery();
		// Heights 400, 300 and 200 snap to (floor(h/65)+1)*65+360.
		RunUntil(() => PanelRootHeight() == 815f);
		// Worked through the rule: 300 gives (4+1)*65+360 = 685, 200 gives (3+1)*65+360 = 620, and
		// 400 gives (6+1)*65+360 = 815, the height the gallery opens at.
		foreach (var (tab, panel, height) in new[] { ("CGButton", "CGPanel", 685f), ("MovieButton", "MoviePanel", 620f), ("CharacterButton", "CharacterPanel", 815f) })
		{
			Commands.Click(Commands.Find(tab));
			RunUntil(() => PanelRootHeight() == height);
			// Exactly one panel exists after each switch, so the previous one was removed; the
			// clicked tab stays disabled while its panel is open.
			Assert.Equal(new[] { panel }, All<GalleryPanelBase>().Select(p => p.name.Replace("(Clone)", "")));
			Assert.False(Commands.Find(tab).GetComponent<Button>().interactable);
		}

		Commands.Click(Commands.Find("TitleButton"));
		// The click alone loads nothing: Title is asked for only after the fades finish.
		Assert.Empty(levels);
		// Each fade skips on a click.
		foreach (var fading in All<ralviRenScreenFading>()) Commands.Click(fading.gameObject);
		Assert.Equal(new[] { "Title" }, levels);
	}

	[Fact]
	public void CGGalleryListsTheUnlockedVariantsAndTheViewerStepsThroughThem()
	{
		var flags = new VarTable();
		// cg_01a, cg_01c and cg_01d are unlocked and cg_01b is not; the table is saved as general
		// data before the scene starts, so the gallery sees it.
		foreach (var key in new[] { "cg_01a", "cg_01c", "cg_01d" }) flags[key] = new BoolType(true);
		SaveManager.Instance.GlobalVarTableGenerator = flags.ToBytes;
		SaveManager.Instance.SaveGeneralData();
		StartGallery();
		Assert.Null(Commands.Find("OfflineWarning"));
		Commands.Click(Commands.Find("CGButton"));
		RunUntil(() => All<CGItem>().Length == 2 && All<CGItem>()[0].GetComponent<Button>().interactable);
		var items = All<CGItem>();
		// Unlocked variants over total: three of the four.
		Assert.Equal("3/4", items[0].GetComponentInChildren<Text>().text);
		// The second CG has no unlocked flag, so its button stays disabled.
		Assert.False(items[1].GetComponent<Button>().interactable);

		Commands.Click(items[0].gameObject);
		RunUntil(() => Commands.Find("FixedCGView(Clone)")?.GetComponent<Image>().sprite != null);
		// The viewer opens on variant 1; a click on the panel moves to the next unlocked one,
		// passing over the locked 2 and landing on 3.
		Assert.Equal("1\r\n/4", UiTests.TextOf("Index"));
		Commands.Click(Commands.Find("CGViewPanel(Clone)"));
		RunUntil(() => Commands.Find("ScrollableCGView(Clone)")?.GetComponentInChildren<Image>().sprite != null);
		Assert.Equal("3\r\n/4", UiTests.TextOf("Index"));
		Assert.True(Commands.Find("ScrollableCGView(Clone)").GetComponent<ScrollRect>().vertical);
		Commands.Click(Commands.Find("CGViewPanel(Clone)"));
		// Going on to variant 4 raises the download error dialog while the index still advances to
		// 4.
		Assert.Equal(Language.Current.LocalizedText("gallery_download_error"), ApiTests.DialogBody());
		Assert.Equal("4\r\n/4", UiTests.TextOf("Index"));

		// With the network unreachable, reopening the CG tab shows the offline warning yet still
		// lists both items.
		Application.internetReachability = NetworkReachability.NotReachable;
		Commands.Click(Commands.Find("CharacterButton"));
		Commands.Click(Commands.Find("CGButton"));
		Assert.NotNull(Commands.Find("OfflineWarning"));
		RunUntil(() => All<CGItem>().Length == 2);
	}

	[Fact]
	public void MovieGalleryShowsOneItemPerSpecialWithItsIconAndOpensItsLink()
	{
		string icon = root + "/image/ev_sakuya_01.png";
		host.Api.Specials.Add(new { name = "Opening", link = "https://movies.test/opening", icon });
		host.Api.Specials.Add(new { name = "Ending", link = "https://movies.test/ending", icon });
		StartGallery();
		Commands.Click(Commands.Find("MovieButton"));
		// Waits until each special has its own RawImage with a loaded texture.
		RunUntil(() => All<RawImage>().Length == 2 && All<RawImage>().All(i => i.texture != null));

		var items = All<YoutubeItem>();
		Assert.Equal(new[] { "Opening", "Ending" }, items.Select(i => i.GetComponentInChildren<Text>().text));
		Assert.Equal(48, items[1].GetComponentInChildren<RawImage>().texture.height);
		Commands.Click(items[1].gameObject);
		// Clicking the second item opens that special's link and no other.
		Assert.Equal(new[] { "https://movies.test/ending" }, Application.openedUrls);
	}

	[Fact]
	public void AChapterButtonJumpsToItsScenarioInTheNovelScene()
	{
		var selector = Scenes.ChapterSelect(null);
		PlayerLoop.SceneLoader = levels.Add;
		PlayerLoop.Frame();
		// The twins button, followed by a frame, brings up the chapter button labelled asa_003.
		selector.OnTwinsButton();
		PlayerLoop.Frame();

		Commands.Click(UiTests.ButtonLabelled("asa_003"));
		// A jump rather than a load: the scenario name is set and Novel is the only scene asked
		// for.
		Assert.True(BaseNovelController.Jump);
		Assert.False(BaseNovelController.Load);
		Assert.Equal("asa_003", BaseNovelController.JumpScenarioName);
		Assert.Equal(new[] { "Novel" }, levels);
	}

	[Fact]
	public void TheExampleScenesShowTheImageDownloadAllAndInitialiseTheAPI()
	{
		var output = new StringWriter();
		var console = Console.Out;
		// The download example reports progress on the console, so it is captured here and
		// restored in finally even if a wait fails.
		Console.SetOut(output);
		try
		{
			Scenes.Start("GalleryExampleController");
			RunUntil(() => All<SpriteRenderer>().Single().sprite != null);
			Assert.Equal(64, All<SpriteRenderer>().Single().sprite.rect.width);

			Scenes.Start("DownloadAllExample");
			RunUntil(() => output.ToString().Contains("Download finish."));
			// The progress line reports every counted file done, and s_001.xml lands in the cache
			// under the data folder.
			Assert.Contains("Download:7917/7917", output.ToString());
			Assert.True(File.Exists(Path.Combine(folder, "cache/xml/android/s_001.xml")));
		}
		finally
		{
			Console.SetOut(console);
		}

		Scenes.Start("APIInitForTest");
		DataSpecial special = null;
		// The reply arrives through the callback; the host records the single request so its
		// fields can be checked.
		NovelAPI.SendCheckGallery(s => special = s, null);
		RunUntil(() => special != null);
		var request = host.Api.Requests.Single();
		Assert.Equal((SaveManager.Instance.User_ID, "1", "1.0"), (request["user_id"], request["novel_id"], request["version"]));
	}
}
