using System;
using System.IO;
using System.Linq;
using NovelData;
using Player;
using ralviRen;
using Server;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static AssetTests;
using Object = UnityEngine.Object;

public class TitleTests : IDisposable
{
	readonly string folder = Path.Combine(Path.GetTempPath(), "titletests-" + Guid.NewGuid().ToString("N"));
	readonly AssetHost host;
	readonly Api api;
	readonly string root;

	public TitleTests()
	{
		PlayerLoop.Reset();
		Application.persistentDataPath = folder;
		SaveTests.NewRun<SaveManager>();
		SaveTests.NewRun<ConfigCenter>();
		host = StartHost(Path.Combine(AppContext.BaseDirectory, "novel"), out root);
		api = host.Api;
		Scenes.Port = new Uri(root).Port;
		NovelConstants.Instance.APIBaseUrl = root + "/api/";
	}

	public void Dispose()
	{
		host.Stop();
		PlayerLoop.Reset();
		Directory.Delete(folder, true);
	}

	static string DialogBody()
	{
		RunUntil(() => Commands.Find("Body") != null);
		PlayerLoop.Frame();
		return UiTests.TextOf("Body");
	}

	static void Click(string name)
	{
		Commands.Click(Commands.Find(name));
	}

	[Fact]
	public void SplashRegistersAndTitleStartsUntilTheGenuineCheckSendsItBackToSplash()
	{
		// A cached index of another version, an alarm set, the shop closed and a discount on sale.
		var index = Path.Combine(folder, "cache/xml/android/index.xml");
		Directory.CreateDirectory(Path.GetDirectoryName(index));
		File.WriteAllBytes(index, new byte[400]);
		ES2.Save(DateTime.Now.AddHours(1).ToBinary(), AlarmPanel.AlarmSetFlagTag);
		api.ProgressLimit = 3;
		api.Items.Add(new { product_id = "passport.amane", item_type = "persistent", discount = 33, status = true });

		Scenes.Start("Splash");
		RunUntil(() => Application.loadedLevelName == "Title");
		Assert.Contains(SaveManager.Instance.User_ID, api.Users);
		Assert.Contains("registered", SaveManager.Instance.nonConsumableItems);

		// The title's canvas is kept over the reload that the genuine check asks for, and Splash is
		// not composed again, so that what Title's Start began can be followed to its end.
		Object.DontDestroyOnLoad(ralviRenRoot.Root);
		PlayerLoop.SceneLoader = null;
		PlayerLoop.Frame();
		Assert.Equal("Splash", Application.loadedLevelName);

		Assert.False(File.Exists(index));
		Assert.Equal(Language.Current.LocalizedText("cache_delete"), DialogBody());
		Assert.NotNull(Commands.Find("AlarmIcon"));
		var music = MultiSceneSound.Instance.GetComponent<AudioSource>();
		Assert.Equal(("title", true), (music.clip.name, music.isPlaying));
		RunUntil(() => Commands.Find("Discount") != null);
		Assert.False(Commands.Find("ShopButton").GetComponent<Button>().interactable);
		// The background scrolls up; a press ends the scroll and the interface fades in.
		var background = Commands.Find("Background");
		Assert.NotNull(background.GetComponent<TweenPosition>());
		Commands.Press(Commands.Find("TapArea"));
		Assert.Equal(-720f, background.GetComponent<RectTransform>().anchoredPosition.y, 3);
		RunUntil(() => Commands.Find("UI").GetComponent<CanvasGroup>().alpha == 1f);
	}
}
