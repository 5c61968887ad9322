/*
 * Drives the title flow against a hosted test server. Each test either starts the Splash scene or
 * builds one screen, clicks UI objects found by name, and steps the player loop frame by frame. It
 * then checks saves, config, the host's recorded requests and the text of each dialog. The
 * constructor starts a new run of the save and config objects and points the API base URL at the
 * host, so each test sees only its own data. DialogBody and Answer work as a pair, so a test can
 * chain dialogs in order: one waits for a dialog and reads it, the other presses a localized
 * button and waits for that dialog to be destroyed.
 */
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

public class TitleTests : HostedTest
{
	/// <summary>
	/// The host's record of items, users, news and requests. Tests seed it before a screen asks for
	/// it, and read it afterwards to see what the game sent.
	/// </summary>
	readonly Api api;

	public TitleTests()
	{
		// Both runs are renewed before the API object exists, so nothing it starts can read the
		// previous test's user id, purchases or settings.
		SaveTests.NewRun<SaveManager>();
		SaveTests.NewRun<ConfigCenter>();
		api = host.Api;
		// The base URL is set before the API object is created; it is the host's root with "/api/"
		// appended.
		NovelConstants.Instance.APIBaseUrl = root + "/api/";
		new GameObject("API").AddComponent<APIInitForTest>();
	}

	// Runs frames until a dialog shows (its body is filled a frame after it appears), and gives
	// its body.
	static string DialogBody()
	{
		// Single throws if two dialogs are up at once, so a test that leaves one open fails here
		// rather than reading the wrong body.
		RunUntil(() => Object.FindObjectsOfType<ralviRenDialogView>().Any());
		PlayerLoop.Frame();
		return Object.FindObjectsOfType<ralviRenDialogView>().Single().transform.Find("Body").GetComponent<Text>().text;
	}

	static void Click(string name)
	{
		Commands.Click(Commands.Find(name));
	}

	// Answers the dialog shown with the button of that label (a localization key), and waits until
	// it has gone.
	static void Answer(string label)
	{
		// The dialog is taken before the click because the button's callback may build the next
		// dialog at once. Waiting on this reference (false once Unity destroys it) waits for this
		// dialog only, not for every dialog to vanish.
		var dialog = Object.FindObjectsOfType<ralviRenDialogView>().Single();
		// The label goes through the current language, so "OK" or "Cancel" finds the button
		// showing that translation; ButtonLabelled needs exactly one such button.
		Commands.Click(UiTests.ButtonLabelled(Language.Current.LocalizedText(label)));
		RunUntil(() => !dialog);
	}

	// A click on the fading screen ends the fade at once.
	static void SkipFade()
	{
		RunUntil(() => Object.FindObjectsOfType<ralviRenScreenFading>().Any());
		Commands.Click(Object.FindObjectsOfType<ralviRenScreenFading>().Single().gameObject);
	}

	static Transform Content(GameObject view)
	{
		// The content's children are the list's items, so callers enumerate it with
		// Cast<Transform>.
		return view.GetComponent<ScrollRect>().content;
	}

	[Fact]
	public void SplashRegistersAndTitleStartsUntilTheGenuineCheckSendsItBackToSplash()
	{
		// A cached index of another version, an alarm set, the shop closed and a discount on sale.
		var index = Path.Combine(folder, "cache/xml/android/index.xml");
		Directory.CreateDirectory(Path.GetDirectoryName(index));
		File.WriteAllBytes(index, new byte[400]);
		// The alarm is stored as DateTime.ToBinary under the alarm tag, an hour ahead, so it is
		// still pending when Title checks it.
		ES2.Save(DateTime.Now.AddHours(1).ToBinary(), AlarmPanel.AlarmSetFlagTag);
		api.ProgressLimit = 3;
		// The 33 discount on this item is what later makes the "Discount" object appear on the
		// title.
		api.Items.Add(new { product_id = "passport.amane", item_type = "persistent", discount = 33, status = true });

		Scenes.Start("Splash");
		// By the time Title loads, Splash has registered a user with the host and recorded
		// "registered" as an owned item.
		RunUntil(() => Application.loadedLevelName == "Title");
		Assert.Contains(SaveManager.Instance.User_ID, api.Users);
		Assert.Contains("registered", SaveManager.Instance.nonConsumableItems);

		// The title's canvas is kept over the reload that the genuine check asks for, and Splash is
		// not composed again, so that what Title's Start began can be followed to its end.
		Object.DontDestroyOnLoad(ralviRenRoot.Root);
		PlayerLoop.SceneLoader = null;
		PlayerLoop.Frame();
		// One frame is enough for the genuine check to load Splash again.
		Assert.Equal("Splash", Application.loadedLevelName);

		// The cached index was deleted, and the cache_delete dialog tells the player.
		Assert.False(File.Exists(index));
		Assert.Equal(Language.Current.LocalizedText("cache_delete"), DialogBody());
		Assert.NotNull(Commands.Find("AlarmIcon"));
		Assert.Equal("alarm_on", Commands.Find("AlarmButton").GetComponent<Image>().sprite?.name);
		var music = MultiSceneSound.Instance.GetComponent<AudioSource>();
		// A tuple compares the clip's name and its playing state in one assertion.
		Assert.Equal(("title", true), (music.clip.name, music.isPlaying));
		RunUntil(() => Commands.Find("Discount") != null);
		Assert.False(Commands.Find("ShopButton").GetComponent<Button>().interactable);
		// The background scrolls up; a press ends the scroll and the interface fades in.
		var background = Commands.Find("Background");
		Assert.NotNull(background.GetComponent<TweenPosition>());
		Commands.Press(Commands.Find("TapArea"));
		// The press ends the scroll at its target y of -720, compared to three decimals.
		Assert.Equal(-720f, background.GetComponent<RectTransform>().anchoredPosition.y, 3);
		RunUntil(() => Commands.Find("UI").GetComponent<CanvasGroup>().alpha == 1f);
		// Exactly one alpha tween on the interface shows the press did not start a second fade.
		Assert.Single(Commands.Find("UI").GetComponents<TweenAlpha>());
	}

	[Fact]
	public void NewGameAsksOverAnAutosaveContinueLoadsItAndLoadListsTheTenSlots()
	{
		Scenes.UiRoot();
		IMHModalPanelShower.Show(Scenes.NewGameOrContinuePanel(), "Start");
		// One frame lets the panel hide Continue and Load while nothing is saved.
		PlayerLoop.Frame();
		// With nothing saved there is nothing to continue or load, and a new game starts at once.
		Assert.Null(Commands.Find("Continue"));
		Assert.Null(Commands.Find("Load"));
		Click("NewGame");
		SkipFade();
		PlayerLoop.Frame();
		Assert.Equal("Novel", Application.loadedLevelName);

		// An autosave plus a saved slot at index 2; together they make Continue and Load appear
		// and turn NewGame into a question.
		SaveManager.Instance.AutoSave("auto");
		SaveManager.Instance.SaveIndividualData(2, "body", new NovelData.SaveStructure.IndividualSaveInformation("Kotori", "Hello", new Texture2D(4, 2)));
		Scenes.UiRoot();
		IMHModalPanelShower.Show(Scenes.NewGameOrContinuePanel(), "Start");
		PlayerLoop.Frame();
		Click("NewGame");
		Assert.Equal(Language.Current.LocalizedText("newgame_confirm_title"), DialogBody());
		// Cancel keeps the panel open, so Continue can still be clicked.
		Answer("Cancel");
		Click("Continue");
		Assert.True(NovelUI.BaseNovelController.Load);
		// Continue asks the novel to load slot -1, where the autosave sits.
		Assert.Equal(-1, NovelUI.BaseNovelController.SaveSlot);

		Click("Load");
		var slots = Content(Commands.Find("SaveLoadPanel(Clone)")).Cast<Transform>().ToList();
		// The list always has ten rows, saved or not; index 2 is shown with the title "03", so
		// titles count from one with two digits.
		Assert.Equal(10, slots.Count);
		var slot = slots[2];
		var date = SaveManager.Instance.IndividualSaveInformation(2).savedDate.ToString(Language.Current.LocalizedText("dateformat"));
		// The body joins the two saved texts with "\r\n".
		Assert.Equal(("03", date, "Kotori\r\nHello"), (slot.Find("Title").GetComponent<Text>().text, slot.Find("Date").GetComponent<Text>().text, slot.Find("Body").GetComponent<Text>().text));
		// Opening the load list closes the panel it came from.
		Assert.Null(Commands.Find("NewGameOrContinuePanel(Clone)"));
	}

	[Fact]
	public void PreDownloadFetchesEveryFileValidateChecksThemAndDeleteEmptiesTheCache()
	{
		// Language.Current is shared, so the old root is kept and restored in finally even if an
		// assertion fails.
		var remoteRoot = SetRemoteRoot(root + "/");
		try
		{
			Scenes.UiRoot();
			IMHModalPanelShower.Show(Scenes.NewGameOrContinuePanel(), "Start");
			PlayerLoop.Frame();
			// With no network, the no_network dialog comes up and nothing is fetched.
			Application.internetReachability = NetworkReachability.NotReachable;
			Click("PreDownload");
			Assert.Equal(Language.Current.LocalizedText("no_network"), DialogBody());
			Answer("OK");

			Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
			Click("PreDownload");
			Assert.Equal(Language.Current.LocalizedText("predownload_download_body"), DialogBody());
			Answer("OK");
			RunUntil(() => Commands.Find("Progress") != null);
			var progress = Commands.Find("Progress").GetComponent<Text>();
			// The download ends when "2.0-downloaded" is saved; the progress text then shows the
			// full count.
			RunUntil(() => SaveManager.Instance.nonConsumableItems.Contains("2.0-downloaded"));
			Assert.Equal("7,917 / 7,917", progress.text);
			Assert.Equal(84, File.ReadAllBytes(Path.Combine(folder, "cache/xml/android/index.xml"))[304]);
			PlayerLoop.Frame();
			// One more frame removes the PreDownload button once the download is recorded.
			Assert.Null(Commands.Find("PreDownload"));

			Click("Validate");
			Assert.Equal(Language.Current.LocalizedText("dialog_predownload_validated"), DialogBody());
			Answer("OK");
			// Removing one cached file makes the next check fail.
			File.Delete(Path.Combine(folder, "cache/image/ev_sakuya_01.png"));
			Click("Validate");
			Assert.Equal(Language.Current.LocalizedText("dialog_predownload_notvalidated"), DialogBody());
			Answer("Cancel");

			// Reset confirms, empties the whole cache folder and drops the downloaded flag, so
			// PreDownload can run again.
			Click("Reset");
			Assert.Equal(Language.Current.LocalizedText("cache_delete_confirm"), DialogBody());
			Answer("OK");
			Assert.Equal(Language.Current.LocalizedText("cache_delete"), DialogBody());
			Assert.Empty(Directory.GetFileSystemEntries(Path.Combine(folder, "cache")));
			Assert.DoesNotContain("2.0-downloaded", SaveManager.Instance.nonConsumableItems);
		}
		finally
		{
			SetRemoteRoot(remoteRoot);
		}
	}

	// The files' root is the localized "remoteroot"; the test points it at its own host and gives
	// back the one it replaced.
	static string SetRemoteRoot(string remoteRoot)
	{
		// The localized texts sit in a private field, so reflection is the only way in.
		var field = typeof(Language).GetField("localizationElements", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
		// First throws if no "remoteroot" key is loaded.
		var translation = ((System.Collections.Generic.IEnumerable<System.Xml.Linq.XElement>)field.GetValue(Language.Current)).First(t => (string)t.Attribute("key") == "remoteroot");
		// The first child's text is returned as the old root; every child is then overwritten, so
		// whichever language is current reads the host.
		string old = translation.Elements().First().Value;
		foreach (var text in translation.Elements()) text.Value = remoteRoot;
		return old;
	}

	[Fact]
	public void RoutesOpenAsProgressAllowsALockedOneOpensTheShopAndAnOpenOneJumpsToNovel()
	{
		Scenes.UiRoot();
		IMHProgressUtil.StepIn("co1_011");
		IMHProgressUtil.StepIn("co1_021_b");
		SaveManager.Instance.nonConsumableItems.Add("passport2");
		IMHModalPanelShower.Show(Scenes.RouteSelectPanel(), "Routes");
		PlayerLoop.Frame();
		// The two steps and "passport2" open the first two routes; the third stays locked.
		Assert.Equal(new[] { true, true, false }, new[] { "wh", "jc", "fc" }.Select(r => Commands.Find(r).GetComponent<Button>().interactable));

		Click("bravonex");
		// A locked route opens the shop; its "Items" object shows the shop is up.
		RunUntil(() => Commands.Find("Items") != null);

		Click("ageha");
		Assert.Equal(Language.Current.LocalizedText("newgame_confirm_title"), DialogBody());
		Answer("OK");
		SkipFade();
		PlayerLoop.Frame();
		Assert.Equal("Novel", Application.loadedLevelName);
		// An open route asks first, then fades to Novel with a jump to its first scenario and
		// saves the route number 2 in PlayerPrefs.
		Assert.True(NovelUI.BaseNovelController.Jump);
		Assert.Equal("co2_001", NovelUI.BaseNovelController.JumpScenarioName);
		Assert.Equal(2, PlayerPrefs.GetInt("selectedroute"));
	}

	[Fact]
	public void ShopShowsTheStorePricesAPurchaseAnswersUnpaidAndRestoreFindsNothing()
	{
		Scenes.UiRoot();
		foreach (var id in new[] { "passport.bravonex", "passport.amane", "passport.others", "passport.set" })
		{
			api.Items.Add(new { product_id = id, item_type = "persistent", discount = id == "passport.set" ? 33 : 0, status = true });
			// Each price is "$" plus the id's length, so a shown price tells which product it
			// belongs to. For example, "passport.bravonex" has 17 characters and shows "$17", and
			// "passport.set" shows "$12" on Item100.
			LanmeTia.Billing.StorePrices.ById[id] = "$" + id.Length;
		}
		IMHModalPanelShower.Show(Scenes.ShopPanel(), "Shop");
		RunUntil(() => Commands.Find("Items") != null);
		Assert.Equal(new[] { "$17", "$14", "$15", "$12" }, new[] { "Item0", "Item1", "Item2", "Item100" }.Select(i => Commands.Find(i).transform.Find("Price").GetComponent<Text>().text));
		// The set's discount of 33 picks the "discount33" badge sprite.
		Assert.Equal("discount33", Commands.Find("Item100").transform.Find("discountBadgeImage").GetComponent<Image>().sprite.name);

		Click("Item1");
		// The store answers the purchase as unpaid; the body is that raw word, not a localized
		// text.
		Assert.Equal("unpaid", DialogBody());
		Answer("OK");
		Click("Restore");
		// Three frames give Restore time to answer; with nothing bought it shows no dialog and
		// unlocks no passport.
		RunFrames(3);
		Assert.Empty(Object.FindObjectsOfType<ralviRenDialogView>());
		Assert.DoesNotContain(SaveManager.Instance.nonConsumableItems, i => i.StartsWith("passport"));
	}

	[Fact]
	public void SettingsFollowAndWriteTheConfigResetChangeTheLanguageAndSendThePushSetting()
	{
		// The volume is set before the panel opens, so the slider has to read it from the config.
		ConfigCenter.Instance.SetFloatField(ConfigCenter.BGMVolume, 0.25f);
		Scenes.UiRoot();
		// The title's menu loads the settings panel from Resources, as the Title scene has it.
		Resources.Register("Settings/SettingsPanel", Scenes.SettingsPanelToggle());
		IMHModalPanelShower.Show(Scenes.TitlePopupMenu(), "Menu");
		PlayerLoop.Frame();
		Click("Settings");
		var bgm = Commands.Find("bgmVolume").GetComponent<Slider>();
		Assert.Equal(0.25f, bgm.value);
		// Setting a slider's value writes the config at once, with no save step.
		Commands.Find("voiceVolume").GetComponent<Slider>().value = 0.5f;
		Assert.Equal(0.5f, ConfigCenter.Instance.GetFloatField(ConfigCenter.VoiceVolume));
		Click("pushEnable");
		Assert.False(ConfigCenter.Instance.GetBoolField(ConfigCenter.PushEnable));
		// The request carries the bool as the text "False".
		RunUntil(() => api.Requests.Any(r => r["call"] == "push_enable" && r["enable"] == "False"));

		Click("ResetSettings");
		Assert.Equal(Language.Current.LocalizedText("setting_reset"), DialogBody());
		Answer("OK");
		// Reset puts the sliders back at 1 and push back on, both in the open panel and in the
		// config.
		Assert.Equal((1f, true), (bgm.value, Commands.Find("pushEnable").GetComponent<Toggle>().isOn));
		Assert.Equal(1f, ConfigCenter.Instance.GetFloatField(ConfigCenter.VoiceVolume));

		// The language goes to the config, and the broadcast turns the pictures to it.
		Click("LanguageButton");
		Answer("한국어");
		Assert.Equal("ko", ConfigCenter.Instance.GetStringField(ConfigCenter.Language));
		// The language picture follows the config through the broadcast, not through a new panel.
		Assert.Equal("ko", Commands.Find("LanguagePicture").GetComponent<Image>().sprite.name);

		// The panel with on/off buttons in place of toggles binds them the same way, and resets
		// them without its auto play slider.
		var prefab = Scenes.SettingsPanel();
		// Clearing the private autoPlay field on the prefab makes the panel run without its auto
		// play slider.
		typeof(SettingsPanel).GetField("autoPlay", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).SetValue(prefab.GetComponent<SettingsPanel>(), null);
		var panel = IMHModalPanelShower.Show(prefab, "Settings");
		PlayerLoop.Frame();
		var movie = panel.GetComponentsInChildren<ralviRenButtonSet>().Single(s => s.name == "movieEnable");
		Commands.Click(movie.transform.Find("Off").gameObject);
		Assert.False(ConfigCenter.Instance.GetBoolField(ConfigCenter.MovieEnable));
		Commands.Click(panel.transform.Find("ResetSettings").gameObject);
		Assert.Equal(Language.Current.LocalizedText("setting_reset"), DialogBody());
		Answer("OK");
		// After pressing Off, reset brings the movie button set back to value 1.
		Assert.Equal(1, movie.Value);
	}

	[Fact]
	public void AlarmSetRegistersTheNextSuchTimeAndShowsTheIconAndResetCancelsIt()
	{
		var canvas = Scenes.UiRoot();
		// The controller's Start holds the genuine check; the alarm behind it is tried alone.
		Scenes.TitleController(canvas).enabled = false;
		var button = Scenes.AlarmButton(canvas);
		PlayerLoop.Frame();
		Commands.Click(button.gameObject);
		RunUntil(() => Commands.Find("SetAlarm") != null);
		// Three more frames let the panel settle before SetAlarm is pressed.
		RunFrames(3);

		// The pickers stand at 00:00, which is tomorrow's.
		var now = DateTime.Now;
		Click("SetAlarm");
		Assert.Equal(Language.Current.LocalizedText("alarm_set", "00:00"), DialogBody());
		Answer("OK");
		// The alarm is the next 00:00, which is today only when the clock reads exactly 00:00. At
		// 15:20, for example, it is tomorrow 00:00.
		var when = DateTime.Today.AddDays(now.Hour == 0 && now.Minute == 0 ? 0 : 1);
		Assert.Equal(when, DateTime.FromBinary(ES2.Load<long>(AlarmPanel.AlarmSetFlagTag)));
		var notification = AndroidNotificationManager.Instance.Scheduled.Single();
		Assert.Equal("IMH", notification.Title);
		// The delay may fall up to 5 seconds short of the span, to allow for time spent between
		// reading now and scheduling.
		Assert.InRange(notification.DelaySeconds, (when - now).TotalSeconds - 5, (when - now).TotalSeconds);
		Assert.NotNull(Commands.Find("AlarmIcon"));
		Assert.Equal("alarm_on", button.GetComponent<Image>().sprite.name);

		// A second press cancels: the notification, the saved tag and the icon are all gone.
		Click("SetAlarm");
		Assert.Empty(AndroidNotificationManager.Instance.Scheduled);
		Assert.False(ES2.Exists(AlarmPanel.AlarmSetFlagTag));
		Assert.Null(Commands.Find("AlarmIcon"));
	}

	[Fact]
	public void NewsListsEachEntrySupportChecksItsFormShareUnlocksAndLinksOpen()
	{
		var canvas = Scenes.UiRoot();
		long now = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
		// One entry is an hour old and the other thirty days old; only the recent one is marked
		// New.
		api.News.Add(new { published = now - 3600, name = "Update", message = "A new story", link = root + "/news", icon_link = root + "/image/ev_sakuya_01.png" });
		api.News.Add(new { published = now - 30 * 86400L, name = "Open", message = "Welcome", link = "", icon_link = root + "/image/ev_sakuya_01.png" });
		bool started = false;
		// The start call is sent and awaited before the news view is built.
		LanmeTia.Networking.NovelAPI.SendStart("key", s => started = true, null);
		RunUntil(() => started);
		var news = Content(Scenes.News(canvas).gameObject);
		RunUntil(() => news.Cast<Transform>().Count() == 2);
		var first = news.Cast<Transform>().First();
		// The date is shown in UTC with the localized "dateformat".
		var date = DateTimeOffset.FromUnixTimeSeconds(now - 3600).UtcDateTime.ToString(Language.Current.LocalizedText("dateformat"));
		Assert.Equal(("Update", "A new story", date), (first.Find("Title").GetComponent<Text>().text, first.Find("Body").GetComponent<Text>().text, first.Find("Date").GetComponent<Text>().text));
		Assert.Equal(new[] { true, false }, news.Cast<Transform>().Select(n => n.Find("New").gameObject.activeInHierarchy));
		Commands.Click(first.gameObject);
		Assert.Equal(root + "/news", Application.openedUrls.Last());

		var support = IMHModalPanelShower.Show(Scenes.SupportPanel(), "Support");
		var email = Commands.Find("Email").GetComponent<InputField>();
		// An incomplete address is refused before the empty inquiry is checked.
		email.text = "player@";
		Click("Send");
		Assert.Equal(Language.Current.LocalizedText("support_warning_email"), DialogBody());
		Answer("OK");
		email.text = "player@example.com";
		Click("Send");
		Assert.Equal(Language.Current.LocalizedText("support_waning_body"), DialogBody());
		Answer("OK");
		Commands.Find("Inquiry").GetComponent<InputField>().text = "Hello";
		Click("Send");
		Assert.Equal(Language.Current.LocalizedText("support_send_complete"), DialogBody());
		// The last request carries the address and the inquiry as sent.
		Assert.Equal(("player@example.com", "Hello"), (api.Requests.Last()["email"], api.Requests.Last()["body"]));
		Answer("OK");
		RunUntil(() => !support);

		// The controller's Start holds the genuine check; the share buttons behind it are tried
		// alone.
		Scenes.TitleController(canvas).enabled = false;
		Click("Twitter");
		Assert.Equal("Twitter: " + Language.Current.LocalizedText("sharetext_tw"), LanmeTiaShare.Shared.Last());
		Assert.Contains("share_unlock", SaveManager.Instance.nonConsumableItems);
		// Sharing records the service and localized text, unlocks "share_unlock" and removes the
		// Share object.
		Assert.Null(Commands.Find("Share"));

		Scenes.Links(canvas);
		Click("Homepage");
		Click("LocalPage");
		// Skip(1) drops the news link. The local page is LocalRoot plus "en/" in English and "jp/"
		// in every other language.
		Assert.Equal(new[] { Scenes.LocalRoot, Scenes.LocalRoot + (Language.Current.Key == "en" ? "en/" : "jp/") }, Application.openedUrls.Skip(1));
	}
}
