/*
 * Drives a NovelManager directly against the hosted sample novel and checks what it reports. Each
 * callback the manager fires is recorded as a string in events, and the options of a choice are
 * kept separately. Watch is the callback that NovelManager.New and Load receive: it takes the new
 * manager and wires every callback on it. Next calls novel.Next once per frame until something new
 * is recorded, and PlayToTheSelect uses it to reach the morning's choice. PlayMorning serves a
 * copy of the sample with a replaced first scenario from its own host.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using Bravonex;
using Bravonex.Helper;
using Bravonex.Lib.Xkomachi;
using Server;
using UnityEngine;
using Xunit;
using static AssetTests;

public class NovelTests : HostedTest
{
	/// <summary>
	/// Path of the index, relative to the root passed to NovelManager.New and Load.
	/// </summary>
	const string Index = "xml/android/index.xml";
	/// <summary>
	/// Tests compare the whole list, so both the order of the callbacks and their exact text format
	/// matter.
	/// </summary>
	readonly List<string> events = new List<string>();

	public NovelTests()
	{
		// Registered in the constructor, so the font is already in place before any test creates a
		// manager.
		Resources.Register("Fonts/default", new Font());
	}

	NovelManager novel;
	/// <summary>
	/// Set by OnSelectStart; Next resets it to null, so a non-null value means a choice was offered
	/// since that call.
	/// </summary>
	List<Bravonex.Scenario.Option> options;

	void Watch(NovelManager n)
	{
		// Every New and Load in these tests passes Watch, so novel points at the newest manager
		// and each callback is wired again on it.
		novel = n;
		n.MessageDuration = 0;
		n.OnScenarioStart = (id, name) => events.Add("scenario " + id);
		n.OnWordStart = (id, text) => events.Add(id + " " + text);
		n.OnWindowOpen = s => events.Add("open");
		n.OnWindowClose = s => events.Add("close");
		// ToList copies the options, so tests can still call them after the callback has returned.
		n.OnSelectStart = o => options = o.ToList();
		// Each argument becomes key=value, joined by commas, as in "event name=photo,place=pond".
		n.OnEventCall = a => events.Add("event " + string.Join(",", a.Select(p => p.Key + "=" + p.Value)));
		n.OnSwitchScene = name => events.Add("switch " + name);
	}

	void New(VarTable globals)
	{
		NovelManager.New(root, Index, globals, Watch, null);
		// "1 Good morning." is the first word of the sample's morning, so once it is recorded the
		// manager is live.
		RunUntil(() => events.Contains("1 Good morning."));
	}

	// Next() each frame until another event comes or a choice is offered.
	void Next()
	{
		// The count is taken before the frames, so any event added while they run ends the wait.
		int count = events.Count;
		options = null;
		RunUntil(() =>
		{
			// RunUntil calls this once per frame, so Next is called once per frame and never twice
			// in the same frame.
			novel.Next();
			return events.Count > count || options != null;
		});
	}

	static int Int(VarTable table, string name)
	{
		// Casts to IIntType, so a missing name or a value of another type fails the test.
		return ((IIntType)table[name]).ToInt();
	}

	void PlayToTheSelect(VarTable globals = null)
	{
		// The caller's table is handed in, so the test can read back what the scenario's evals
		// stored in it.
		New(globals ?? new VarTable());
		// After New the last event is word 1; this Next brings "2 Shall we go out?" and the next
		// one brings the choice.
		Next();
		Next();
	}

	[Fact]
	public void PlayFiresTheScenarioTheWordsAndTheWindowInOrder()
	{
		PlayToTheSelect();
		// The first option is "To the park", which leads to s_002.
		options[0].Call();
		while (!events.Contains("close")) Next();

		Assert.Equal(new[] { "scenario s_001", "open", "1 Good morning.", "2 Shall we go out?",
			"scenario s_002", "open", "1 The park is quiet today.", "scenario s_003", "1 Ducks swim on the pond.",
			"event name=photo,place=pond", "close" }, events);
	}

	[Fact]
	public void SelectOffersTheVisibleOptionsAndFollowsTheChosenOne()
	{
		PlayToTheSelect();

		Assert.Equal(new[] { "To the park", "Back to bed" }, options.Select(o => o.Text));
		Assert.Equal(new[] { true, false }, options.Select(o => o.Enabled));
		options[0].Call();
		// Seven events: the four recorded up to the choice plus three more from the park.
		RunUntil(() => events.Count == 7);
		// Skip(4) drops the morning's scenario start, its open and its two words.
		Assert.Equal(new[] { "scenario s_002", "open", "1 The park is quiet today." }, events.Skip(4));
	}

	[Fact]
	public void EvalsSetTheVariablesThatTheGotoFollowsAndEventAndSwitchReachTheCaller()
	{
		// A second visit: the goto to the pond is not taken, the park goes on.
		var globals = new VarTable();
		// Starting at 1, the scenario's eval raises visits to 2 before the choice is offered.
		globals["visits"] = new IntType(1);
		PlayToTheSelect(globals);
		Assert.Equal(2, Int(globals, "visits"));
		Assert.True(((IBoolType)novel.State.LocalValues["greeted"]).ToBool());

		options[0].Call();
		while (!events.Contains("switch NovelExample")) Next();
		// Skip(5) drops the four morning events and the park's scenario start; here the park's
		// second word plays because the goto is not taken.
		Assert.Equal(new[] { "open", "1 The park is quiet today.", "2 Welcome back to the park.", "scenario s_003",
			"1 Ducks swim on the pond.", "event name=photo,place=pond", "close", "switch NovelExample" }, events.Skip(5));
	}

	[Fact]
	public void SkipAndAutoAdvanceWithoutNextUntilStopped()
	{
		New(new VarTable());
		// Skip advances with no Next calls; the frames after StopSkip show that nothing further
		// plays on its own.
		novel.Skip();
		RunUntil(() => options != null);
		novel.StopSkip();
		options[0].Call();
		RunUntil(() => events.Contains("1 The park is quiet today."));
		RunFrames(50);
		Assert.Equal("1 The park is quiet today.", events.Last());

		// Auto advances 0.05 seconds after each word; once StopAuto is called, 50 frames add
		// nothing.
		novel.AutoDuration = 0.05f;
		novel.AutoPlay();
		RunUntil(() => events.Contains("1 Ducks swim on the pond."));
		novel.StopAuto();
		RunFrames(50);
		Assert.Equal("1 Ducks swim on the pond.", events.Last());
	}

	[Fact]
	public void SaveByteAndLoadResumeAtTheSameWordWithTheSameVariables()
	{
		PlayToTheSelect();
		// The save is taken while the choice is on offer.
		var data = novel.SaveByte();
		UnityEngine.Object.Destroy(novel.gameObject);

		// A new manager, with the globals of a new run.
		var globals = new VarTable();
		events.Clear();
		// Loading into a fresh globals table replays the scenario start and the window open, then
		// goes straight to word 2 without repeating word 1.
		NovelManager.Load(root, Index, globals, data, Watch, null);
		RunUntil(() => events.Contains("2 Shall we go out?"));
		Assert.Equal(new[] { "scenario s_001", "open", "2 Shall we go out?" }, events);
		Assert.Equal(1, Int(globals, "visits"));
		Assert.True(((IBoolType)novel.State.LocalValues["greeted"]).ToBool());

		// In place, after going on to the park.
		Next();
		options[0].Call();
		RunUntil(() => events.Contains("1 The park is quiet today."));
		events.Clear();
		bool loaded = false;
		// Load on the live manager replaces its position in place; the callback marks the end of
		// the load.
		novel.Load(data, () => loaded = true);
		RunUntil(() => loaded && events.Contains("2 Shall we go out?"));
		Assert.Equal(new[] { "scenario s_001", "open", "2 Shall we go out?" }, events);
		Assert.True(((IBoolType)novel.State.LocalValues["greeted"]).ToBool());
	}

	// Plays a copy of the sample whose morning is the given scenario up to its first word, runs
	// the steps with the copy's root, then stops the copy's host.
	void PlayMorning(string morning, Action<string> steps)
	{
		var copy = CopySample(Path.Combine(folder, "novel"));
		File.WriteAllText(Path.Combine(copy, "xml/android/s_001.xml"), morning);
		// StartHost gives back the new host and its address, and that address serves as the root
		// of the copy.
		var own = StartHost(copy, out var at);
		try
		{
			NovelManager.New(at, Index, new VarTable(), Watch, null);
			RunUntil(() => events.Contains("1 Good morning."));
			steps(at);
		}
		finally
		{
			// The copy's host is stopped in finally, so it is stopped even when the steps fail.
			own.Stop();
		}
	}

	[Fact]
	public void ALoadOfASaveMadeAfterTheWindowClosedLeavesItClosed()
	{
		// The morning closes its window and stores a local value before it offers its choice, so a
		// save there points past the close.
		PlayMorning(@"<scenario>
	<window style=""default""/>
	<word id=""1"" style=""default"" charset=""default"">Good morning.</word>
	<window close=""true""/>
	<eval><store name=""greeted""><bool value=""true""/></store></eval>
	<select><option target=""s_002"">To the park</option></select>
</scenario>", at =>
		{
			while (options == null) Next();
			var window = novel.MainCanvas.Window.transform;
			// A closed window shows as a y scale of 0.
			RunUntil(() => window.localScale.y == 0);

			bool loaded = false;
			// The save points past the close, so loading it in place must leave the scale at 0.
			novel.Load(novel.SaveByte(), () => loaded = true);
			RunUntil(() => loaded);
			Assert.Equal(0, window.localScale.y);
		});
	}

	[Fact]
	public void ASaveAfterALocalStoreThatNoWordFollowsResumesAtTheLineAfterIt()
	{
		// The morning stores a local value and offers its choice at once.
		PlayMorning(@"<scenario>
	<window style=""default""/>
	<word id=""1"" style=""default"" charset=""default"">Good morning.</word>
	<eval><store name=""greeted""><bool value=""true""/></store></eval>
	<select><option target=""s_002"">To the park</option><option invisible=""greeted"">Who are you?</option></select>
</scenario>", at =>
		{
			Next();
			Assert.NotNull(options);
			var data = novel.SaveByte();
			// The window is line 0, the word 1, the eval 2 and the select 3.
			Assert.Equal(3, new Bravonex.Record.Point(System.Xml.Linq.XDocument.Parse(System.Text.Encoding.Unicode.GetString(data)).Root).ContentId);
			UnityEngine.Object.Destroy(novel.gameObject);

			events.Clear();
			options = null;
			NovelManager.Load(at, Index, new VarTable(), data, Watch, null);
			// Waiting for either case lets a wrongly replayed word 1 be seen before the choice
			// arrives.
			RunUntil(() => options != null || events.Contains("1 Good morning."));
			Assert.DoesNotContain("1 Good morning.", events);
			// The second option is invisible when greeted is set, so a single option shows that
			// the load restored the stored local value.
			Assert.Equal(new[] { "To the park" }, options.Select(o => o.Text));
		});
	}

	[Fact]
	public void AWordWithACommentInItsTextOrWithNoTextPlaysInTurn()
	{
		PlayMorning(@"<scenario>
	<window style=""default""/>
	<word id=""1"" style=""default"" charset=""default"">Good <!-- at the door -->morning.</word>
	<word id=""2"" style=""default"" charset=""default""/>
	<word id=""3"" style=""default"" charset=""default"">Shall we go out?</word>
</scenario>", at =>
		{
			Next();
			Next();
			// The XML comment is dropped from word 1's text, and the empty word 2 still fires,
			// with empty text.
			Assert.Equal(new[] { "scenario s_001", "open", "1 Good morning.", "2 ", "3 Shall we go out?" }, events);
		});
	}

	[Fact]
	public void BacklogListsTheWordsReadAndJumpsBack()
	{
		PlayToTheSelect();
		options[0].Call();
		RunUntil(() => events.Count == 7);

		// CurrentLog holds the scenario now playing; LoadPrev fetches the previous one
		// asynchronously through its callback.
		var backlog = novel.CallBacklog();
		BacklogManager.IBackwardLog morning = null;
		backlog.CurrentLog.LoadPrev(log => morning = log);
		RunUntil(() => morning != null);
		// Older items come first: the morning's two lines, then the park's one.
		var items = morning.Items.Concat(backlog.CurrentLog.Items).ToList();
		Assert.Equal(new[] { "Sakuya: Good morning.", "Sakuya: Shall we go out?", "Sakuya: The park is quiet today." },
			items.Select(i => i.Speaker + ": " + i.Text));

		events.Clear();
		bool jumped = false;
		// The jump finishes first; play resumes at word 1 only after the backlog is closed.
		items[0].Jump(() => jumped = true);
		RunUntil(() => jumped);
		backlog.Close();
		RunUntil(() => events.Contains("1 Good morning."));
		Next();
		Assert.Equal(new[] { "scenario s_001", "open", "1 Good morning.", "2 Shall we go out?" }, events);
	}

	[Fact]
	public void NovelExampleAdvancesOnClickChoosesByKeySavesLoadsAndKeepsTheGlobals()
	{
		// Console output is captured because the example reports "select detected." and "loaded"
		// there; the original writer is put back in finally.
		var output = new StringWriter();
		var console = Console.Out;
		Console.SetOut(output);
		try
		{
			Player.Scenes.Start("NovelExample");
			RunUntil(() => (novel = UnityEngine.Object.FindObjectsOfType<NovelManager>().FirstOrDefault()) != null && novel.Text == "Good morning.");
			// The 1280x720 novel fits the width of the 640x1136 screen, centred between bars.
			Assert.Equal(new Rect(0, 388f / 1136, 1, 360f / 1136), novel.MainCanvas.Camera.rect);
			RunUntil(() => { Player.Commands.Click(); return output.ToString().Contains("select detected."); });
			Assert.Equal("Shall we go out?", novel.Text);
			// Key 1 chooses the first option, which leads to the park.
			Player.Commands.Key(KeyCode.Alpha1);
			RunUntil(() => novel.Text == "The park is quiet today.");

			// F1 saves to test.dat and F2 loads it back, returning to the park's text.
			Player.Commands.Key(KeyCode.F1);
			Assert.True(File.Exists(Path.Combine(folder, "test.dat")));
			RunUntil(() => { Player.Commands.Click(); return novel.Text == "Ducks swim on the pond."; });
			Player.Commands.Key(KeyCode.F2);
			RunUntil(() => output.ToString().Contains("loaded") && novel.Text == "The park is quiet today.");

			// On to the scene switch, which composes the scene anew.
			var globals = novel.GlobalState;
			var first = novel;
			// The scene switch replaces the manager, so clicking goes on until a different
			// NovelManager is found.
			RunUntil(() => { Player.Commands.Click(); return UnityEngine.Object.FindObjectsOfType<NovelManager>().FirstOrDefault() != first; });
			var global = Path.Combine(folder, "global.xml");
			// The globals taken before the switch are the exact bytes written to global.xml.
			Assert.Equal(globals.ToBytes(), File.ReadAllBytes(global));

			File.Delete(global);
			// Quitting writes global.xml again after it was deleted.
			PlayerLoop.Quit();
			Assert.True(File.Exists(global));
		}
		finally
		{
			Console.SetOut(console);
		}
	}
}
