using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Bravonex.Helper;
using Bravonex.Lib.Xkomachi;
using LanmeTia.GameObjects;
using NovelData;
using NovelData.SaveStructure;
using NovelUI;
using Player;
using ralviRen;
using Server;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static AssetTests;
using Object = UnityEngine.Object;

public class NovelSceneTests : HostedTest
{
	readonly List<string> loaded = new List<string>();

	public NovelSceneTests()
	{
		SaveTests.NewRun<SaveManager>();
		SaveTests.NewRun<ConfigCenter>();
		// Words show whole at once.
		ConfigCenter.Instance.SetFloatField(ConfigCenter.MessageSpeed, 1f);
		BaseNovelController.Load = false;
		BaseNovelController.Jump = false;
	}

	static NovelManager Novel { get { return MultiLanguageNovelController.Instance.Novel; } }

	// Composes the scene and runs it to that text; later scene loads are recorded, and a reloaded
	// Novel is composed again.
	void Start(string text = "Good morning.", string scene = "Novel")
	{
		Scenes.Start(scene);
		PlayerLoop.SceneLoader = name =>
		{
			loaded.Add(name);
			if (name == "Novel") Scenes.Compose(name);
		};
		if (scene == "Novel") WaitFor(text);
	}

	static void WaitFor(string text)
	{
		RunUntil(() => MultiLanguageNovelController.Instance.Novel != null && Novel.Text == text);
	}

	// A tap on the story, then frames until that text shows.
	static void Next(string text)
	{
		Tap();
		WaitFor(text);
	}

	static void Tap()
	{
		Commands.Press(Commands.Find("Tap"));
	}

	static void Click(string name)
	{
		Commands.Click(Commands.Find(name));
	}

	// Frames until a button of that label shows (a dialog's comes a frame after it), then a click.
	static void Answer(string label)
	{
		RunUntil(() => Commands.Labelled(label) != null);
		Commands.Click(Commands.Labelled(label));
	}

	// A click on the newest fading screen ends its fade at once.
	static void SkipFade()
	{
		RunUntil(() => Object.FindObjectsOfType<ralviRenScreenFading>().Any());
		Commands.Click(Object.FindObjectsOfType<ralviRenScreenFading>().Last().gameObject);
	}

	static void WaitUntilShown(string name)
	{
		RunUntil(() => Commands.Find(name) != null);
		PlayerLoop.Frame();
	}

	// Loads Novel again; at the end of the frame the scene is composed anew.
	static void Reload()
	{
		Application.LoadLevel("Novel");
		PlayerLoop.Frame();
	}

	static bool AutoSaved { get { return SaveManager.Instance.IsIndividualDataExist(SaveManager.AutoSaveLoadNumber); } }

	void DeleteAutoSave()
	{
		File.Delete(Path.Combine(folder, SaveManager.AutoSaveFileName));
	}

	[Fact]
	public void ANewGamePlaysFromTheFirstWordLoadResumesASlotAndJumpStartsTheNamedScenarioWithTheUserName()
	{
		Start();
		Assert.Equal("Morning", Novel.Label);
		Assert.Equal(1, Novel.WordId);
		Assert.Equal("Sakuya", Novel.Speaker);

		Next("Shall we go out?");
		SaveManager.Instance.SaveIndividualData(4, Novel.Save(), new IndividualSaveInformation(Novel.Speaker, Novel.Text, new Texture2D(4, 2)));
		BaseNovelController.Load = true;
		BaseNovelController.SaveSlot = 4;
		Reload();
		WaitFor("Shall we go out?");
		Assert.False(BaseNovelController.Load);

		ConfigCenter.Instance.SetStringField(ConfigCenter.UserName, "Mika");
		BaseNovelController.Jump = true;
		BaseNovelController.JumpScenarioName = "s_010";
		Reload();
		WaitFor("A letter for Mika.");
		Assert.Equal("Letter", Novel.Label);
	}

	[Fact]
	public void APressAdvancesSkipAutoAndHideWindowFollowTheGatekeeperAndTheMenuAutosavesClosesAndAsksBeforeTitle()
	{
		Start();
		Next("Shall we go out?");

		// In a new game, skip runs to the choice, which stops it.
		Reload();
		WaitFor("Good morning.");
		Click("Skip");
		WaitUntilShown("SelectionPanel(Clone)");
		Assert.False(Novel.IsSkipping);
		Assert.Equal("Shall we go out?", Novel.Text);
		Answer("To the park");
		WaitFor("The park is quiet today.");

		// Auto plays on until a tap, which only stops it.
		Novel.AutoDuration = 0.2f;
		Click("Auto");
		Assert.NotNull(Commands.Find("AutoPlaying"));
		WaitFor("Ducks swim on the pond.");
		Tap();
		Assert.Null(Commands.Find("AutoPlaying"));
		Assert.False(Novel.IsAutoPlaying);

		// The window hides until a tap, which shows it again.
		Click("HideWindow");
		Assert.False(Novel.WindowVisible);
		Tap();
		Assert.True(Novel.WindowVisible);
		RunFrames(20);
		Assert.Equal("Ducks swim on the pond.", Novel.Text);

		// The menu autosaves as it opens (once the sidebar has slid out after the last button);
		// the next tap closes it.
		RunUntil(() => !Object.FindObjectsOfType<TweenPosition>().Any(t => t.enabled));
		DeleteAutoSave();
		Click("MenuButton");
		Assert.True(AutoSaved);
		var sidebar = Commands.Find("Sidebar").GetComponent<RectTransform>();
		RunUntil(() => sidebar.anchoredPosition == new Vector2(490f, 0f));
		Tap();
		RunUntil(() => sidebar.anchoredPosition == new Vector2(800f, 0f));
		Assert.Equal("Ducks swim on the pond.", Novel.Text);

		Click("Title");
		Assert.DoesNotContain("Title", loaded);
		Answer("OK");
		SkipFade();
		RunUntil(() => loaded.Contains("Title"));
	}

	[Fact]
	public void TheChoicesOfferTheVisibleOptionsTheDisabledOneNotClickableAndFollowTheClickedOne()
	{
		Start();
		Next("Shall we go out?");
		Tap();
		WaitUntilShown("SelectionPanel(Clone)");

		var items = Commands.Find("SelectionPanel(Clone)").GetComponentsInChildren<SelectionItem>();
		Assert.Equal(new[] { "To the park", "Back to bed" }, items.Select(i => i.text.text));
		Assert.Equal(new[] { true, false }, items.Select(i => i.button.interactable));
		Commands.Click(items[1].gameObject);
		Assert.NotNull(Commands.Find("SelectionPanel(Clone)"));
		Commands.Click(items[0].gameObject);
		WaitFor("The park is quiet today.");
		Assert.Null(Commands.Find("SelectionPanel(Clone)"));
	}

	[Fact]
	public void AutosavesOnTheTimerOnPauseOnTheMemoryWarningAndAtEachScenarioStartAndContinueResumesThere()
	{
		Start();
		Next("Shall we go out?");

		// 300 seconds of play pass in a moment.
		DeleteAutoSave();
		Time.timeScale = 10000f;
		RunUntil(() => AutoSaved);
		Time.timeScale = 1f;

		DeleteAutoSave();
		Commands.Run("pause", null);
		Assert.True(AutoSaved);
		Commands.Run("resume", null);

		DeleteAutoSave();
		Commands.Run("send", "MemoryWarningReceiver DidReceiveMemoryWarning low");
		Assert.True(AutoSaved);
		Answer("OK");

		DeleteAutoSave();
		Tap();
		Answer("To the park");
		WaitFor("The park is quiet today.");
		Assert.True(AutoSaved);

		BaseNovelController.Load = true;
		BaseNovelController.SaveSlot = SaveManager.AutoSaveLoadNumber;
		Reload();
		WaitFor("The park is quiet today.");
	}

	[Fact]
	public void APauseAndResumeWhileTheNovelStillLoadsLeaveItToPlay()
	{
		Assert.DoesNotContain("Exception", Output(() =>
		{
			Scenes.Start("Novel");
			Assert.Null(Novel);
			Commands.Run("pause", null);
			Commands.Run("resume", null);
			WaitFor("Good morning.");
		}));
	}

	[Fact]
	public void TheTemporaryTextureKeepsTheNewestCopyAndLetsTheOlderGo()
	{
		// The older controller, kept from starting its own novel.
		var holder = new GameObject("NovelController");
		holder.SetActive(false);
		var controller = holder.AddComponent<NovelController>();
		controller.SetTemporaryTexture(new RenderTexture(8, 4, 0));
		var first = controller.NovelTexture;
		controller.SetTemporaryTexture(new RenderTexture(6, 2, 0));
		PlayerLoop.Frame();
		Assert.True(first == null);
		Assert.Equal(new Vector2(6, 2), new Vector2(controller.NovelTexture.width, controller.NovelTexture.height));
	}

	[Fact]
	public void WordsReadGoToTheReadLogTheScenarioStartIsSentAndAGatedScenarioShowsTheWaitPanelWithTheTextOfThePassportsAndFlags()
	{
		Start();
		Next("Shall we go out?");
		Assert.True(SaveManager.Instance.IsRead("s_001", 1));
		Assert.True(SaveManager.Instance.IsRead("s_001", 2));
		Assert.False(SaveManager.Instance.IsRead("s_002", 1));
		RunUntil(() => host.Api.Requests.Any(r => r["call"] == "read" && r["scenario_id"] == "s_001"));

		// Nothing bought: the store is offered.
		BaseNovelController.Jump = true;
		BaseNovelController.JumpScenarioName = "s_011";
		Reload();
		WaitUntilShown("WaitForUpdatePanel(Clone)");
		Assert.StartsWith("Thank you for playing!\r\n\r\nAdditional heroines", UiTests.TextOf("Message"));
		Assert.NotNull(Commands.Find("RouteSelect"));
		Assert.Null(Commands.Find("Shop"));
		Answer("OK");

		// Something bought and every route cleared: thanks.
		SaveManager.Instance.nonConsumableItems.Add("registered");
		var flags = new VarTable(SaveManager.Instance.GlobalVarTable);
		foreach (var flag in new[] { "小鳥", "あげは", "天音", "亜紗", "夜瑠" }) flags[flag + "ルートクリアフラグ"] = new IntType(1);
		SaveManager.Instance.GlobalVarTableGenerator = () => flags.ToBytes();
		SaveManager.Instance.SaveGeneralData();
		BaseNovelController.Jump = true;
		Reload();
		WaitUntilShown("WaitForUpdatePanel(Clone)");
		Assert.Contains("May your heart never lose its", UiTests.TextOf("Message"));
	}

	[Fact]
	public void SavesToASlotWithItsThumbnailAndLoadsIt()
	{
		Start();
		Click("Save");
		WaitUntilShown("SaveLoadPanel(Clone)");
		var slot = Object.FindObjectsOfType<Button>().Where(b => b.name == "Slot(Clone)").ElementAt(2).gameObject;
		Commands.Click(slot);
		Answer("OK");
		RunUntil(() => SaveManager.Instance.IsIndividualDataExist(2));
		PlayerLoop.Frame();
		Assert.Equal("Sakuya\r\nGood morning.", slot.GetComponentInChildren<Text>("Body").text);
		Assert.Equal((240, 135), (slot.GetComponentInChildren<Image>("Image").sprite.texture.width, slot.GetComponentInChildren<Image>("Image").sprite.texture.height));
		Assert.True(File.Exists(Path.Combine(folder, "SaveSS002.png")));
		Click("Close");
		RunUntil(() => Commands.Find("SaveLoadPanel(Clone)") == null);

		Next("Shall we go out?");
		Click("Load");
		WaitUntilShown("SaveLoadPanel(Clone)");
		Commands.Click(Object.FindObjectsOfType<Button>().Where(b => b.name == "Slot(Clone)").ElementAt(2).gameObject);
		Answer("OK");
		SkipFade();
		RunUntil(() => loaded.Contains("Novel"));
		WaitFor("Good morning.");
	}

	[Fact]
	public void TheBacklogListsTheLinesReadNewestLastAndTheOlderViewJumpsBackToOne()
	{
		Start();
		Next("Shall we go out?");
		Click("Backlog");
		// The newest line is taller than the others; the bottom padding lines it up as one of
		// them, 80 high.
		RunUntil(() => Commands.Find("BacklogItem(Clone)") != null);
		var lines = Commands.Find("Backlog(Clone)").GetComponentsInChildren<Text>();
		lines.Last().GetComponent<RectTransform>().sizeDelta = new Vector2(1000f, 120f);
		PlayerLoop.Frame();
		Assert.Equal(new[] { "Sakuya\r\nGood morning.", "Sakuya\r\nShall we go out?" }, lines.Select(t => t.text));
		Assert.Equal(-40, Commands.Find("Backlog(Clone)").GetComponent<ScrollRect>().content.GetComponent<VerticalLayoutGroup>().padding.bottom);

		JumpBackInTheOlderView(1f);
	}

	// The backlog's preview of a line leaves the live message in place, so the jump can finish the
	// word that is still being typed out.
	[Fact]
	public void TheOlderViewJumpsBackWhileTheWordIsStillTypedOut()
	{
		JumpBackInTheOlderView(0f);
	}

	// The NovelController scene reads to the second line at that message speed; a tap on the first
	// line of the endless backlog jumps back to it.
	void JumpBackInTheOlderView(float messageSpeed)
	{
		Start(scene: "NovelController");
		var controller = Object.FindObjectsOfType<NovelController>().Single();
		RunUntil(() => controller.Novel != null && controller.Novel.Text == "Good morning.");
		ConfigCenter.Instance.SetFloatField(ConfigCenter.MessageSpeed, messageSpeed);
		Tap();
		RunUntil(() => controller.Novel.Text == "Shall we go out?");
		Click("Backlog");
		RunUntil(() => Object.FindObjectsOfType<Button>().Count(b => b.name == "BackLogItem(Clone)") == 2);
		Commands.Click(Object.FindObjectsOfType<Button>().Single(b => b.GetComponent<Text>()?.text == "Sakuya\r\nGood morning.").gameObject);
		RunUntil(() => controller.Novel.Text == "Good morning." && Commands.Find("BackLog(Clone)") == null);
	}

	// A morning that opens with its choice has no line before it: the endless backlog opens empty
	// and closes without a jump, and the choice then goes on.
	[Fact]
	public void TheEndlessBacklogOpensAndClosesOnAPartWithoutALine()
	{
		var copy = CopySample(Path.Combine(folder, "novel"));
		File.WriteAllText(Path.Combine(copy, "xml/android/s_001.xml"), @"<scenario>
	<select><option target=""s_002"">To the park</option></select>
</scenario>");
		var own = StartHost(copy, out var at);
		Scenes.Port = new Uri(at).Port;
		try
		{
			Assert.DoesNotContain("Exception", Output(() =>
			{
				Start(scene: "NovelController");
				WaitUntilShown("SelectionPanel(Clone)");
				Click("Backlog");
				WaitUntilShown("BackLog(Clone)");
				Click("Close");
				Answer("To the park");
				var controller = Object.FindObjectsOfType<NovelController>().Single();
				RunUntil(() => controller.Novel.Text == "The park is quiet today.");
			}));
		}
		finally
		{
			own.Stop();
		}
	}

	// Loads Novel at the start of that script, then frames until its comments have been asked for.
	void JumpTo(string script, string text)
	{
		int asked = host.Api.Requests.Count(r => r["call"] == "comment");
		BaseNovelController.Jump = true;
		BaseNovelController.JumpScenarioName = script;
		Reload();
		WaitFor(text);
		RunUntil(() => host.Api.Requests.Count(r => r["call"] == "comment") > asked);
		RunFrames(10);
	}

	static bool CommentShown(string body)
	{
		return Object.FindObjectsOfType<CommentText>().Any(c => c.GetComponent<Text>().text == body);
	}

	[Fact]
	public void CommentsShowOverTheirWordTheToggleHidesThemAPostComesBackInItsOwnScriptAloneAndAReportMutesOne()
	{
		// The first scenario has started when the controller asks for its comments, by the scenario's id.
		host.Api.Comments.Add(new Api.Comment { comment_id = 1, scenario_id = "s_002", word_id = 2, body = "Hello!", style = "0,1,1" });
		BaseNovelController.Jump = true;
		BaseNovelController.JumpScenarioName = "s_002";
		Start("The park is quiet today.");
		RunUntil(() => host.Api.Requests.Any(r => r["call"] == "comment"));
		RunFrames(10);
		Next("Welcome back to the park.");
		RunUntil(() => CommentShown("Hello!"));

		Click("CommentEnable");
		Assert.False(CommentShown("Hello!"));
		Click("CommentEnable");

		Click("Comment");
		WaitUntilShown("CommentInputPanel(Clone)");
		// The own post goes on a cell whose text and button sit on a child, in the own colour.
		var cell = new GameObject("OwnCell");
		cell.AddComponent<RectTransform>();
		var label = new GameObject("Label");
		label.AddComponent<RectTransform>().SetParent(cell.transform);
		label.AddComponent<Text>();
		label.AddComponent<Button>();
		PlayerLoop.MakeAsset(cell);
		typeof(CommentInputPanelWithScroll).GetField("commentCellPrefab", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
			.SetValue(Object.FindObjectsOfType<CommentInputPanelWithScroll>().Single(), cell);
		Commands.Run("type", "CommentInput Nice!");
		Click("Send");
		RunUntil(() => host.Api.Comments.Any(c => c.body == "Nice!"));
		RunUntil(() => Object.FindObjectsOfType<Text>().Any(t => t.name == "Label" && t.text == "Nice!"));
		Assert.Equal(Color.yellow, Object.FindObjectsOfType<Text>().Single(t => t.name == "Label").color);

		// A muted comment leaves the list.
		Commands.Click(Object.FindObjectsOfType<Text>().Single(t => t.name == "CommentCell(Clone)" && t.text == "Hello!").gameObject);
		Answer("OK");
		RunUntil(() => host.Api.Muted.Contains(1));
		RunUntil(() => !Object.FindObjectsOfType<Text>().Any(t => t.name == "CommentCell(Clone)" && t.text == "Hello!"));

		// The post comes back over the park's second word, and not over the morning's.
		JumpTo("s_002", "The park is quiet today.");
		Next("Welcome back to the park.");
		RunUntil(() => CommentShown("Nice!"));
		JumpTo("s_001", "Good morning.");
		Next("Shall we go out?");
		RunFrames(10);
		Assert.False(CommentShown("Nice!"));
	}

	[Fact]
	public void ASwitchToTitleSavesAndGoesThereAndAnotherSceneShowsTheWaitPanel()
	{
		BaseNovelController.Jump = true;
		BaseNovelController.JumpScenarioName = "s_010";
		Start("A letter for .");
		var general = Path.Combine(folder, SaveManager.GeneralSaveFileName);
		File.Delete(general);
		Tap();
		SkipFade();
		RunUntil(() => loaded.Contains("Title"));
		Assert.True(File.Exists(general));

		Reload();
		WaitFor("Good morning.");
		Next("Shall we go out?");
		Tap();
		Answer("To the park");
		WaitFor("The park is quiet today.");
		Next("Ducks swim on the pond.");
		Tap();
		WaitUntilShown("WaitForUpdatePanel(Clone)");
		Assert.Equal(new[] { "Title", "Novel" }, loaded);
	}

	[Fact]
	public void ALanguageChangeInTheSettingsAutosavesAndReloadsTheNovelThere()
	{
		Start();
		Next("Shall we go out?");
		Click("Settings");
		WaitUntilShown("SettingsPanel(Clone)");
		Click("LanguageButton");
		Answer("English");
		DeleteAutoSave();
		Click("Close");
		RunUntil(() => loaded.Contains("Novel"));
		Assert.True(AutoSaved);
		Assert.Equal("en", ConfigCenter.Instance.GetStringField(ConfigCenter.Language));
		WaitFor("Shall we go out?");
	}
}
