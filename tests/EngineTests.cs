/*
 * Tests the engine's parts without a running scene: the counters that time animations, a
 * reference-counted holder, two helpers, the string evaluators, message layout and paging, and
 * scenario steps going forward and back. Item counts how often it is freed, Piece is a message run
 * with fixed widths that writes what it displays to a shared list, and Record turns a counter's
 * three callbacks into a list of strings. Most tests build one object, drive it by hand through
 * Update, Skip or the step calls, and compare the recorded calls or state with an exact expected
 * sequence.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Xml.Linq;
using Bravonex.Class;
using Bravonex.Helper;
using UnityEngine;
using Xunit;
using Scenario = Bravonex.XML.Scenario;

public class EngineTests
{
	/// <summary>
	/// Counts OnFree calls in Freed so a test can see whether, and how often, a RefCounter released
	/// it.
	/// </summary>
	class Item : RefItem
	{
		public int RefCount { get; set; }
		public int Freed;
		public void OnFree() { Freed++; }
	}

	// A run of characters 10 wide and 20 high; it records what is shown and animates until skipped.
	class Piece : ImageMessage, IMessageComponentArray
	{
		public readonly string Text;
		readonly List<string> shown;
		/// <summary>
		/// shown may be left null only for a piece that is never displayed, since only the two
		/// display methods add to it.
		/// </summary>
		public Piece(string text, List<string> shown = null) : base(null, text.Length * 10, 20, null) { Text = text; this.shown = shown; }
		/// <summary>
		/// Gives the x of each boundary between characters, not the ends: "cdefghijkl" yields 10,
		/// 20 … 90. Because Piece lists IMessageComponentArray again, calls through that interface
		/// reach these new members rather than the hidden base ones.
		/// </summary>
		public new IEnumerable<float> GetWidthList() { return Enumerable.Range(1, Text.Length - 1).Select(n => n * 10f); }
		public new PairOfIMessageComponentArrays SplitArray(int index)
		{
			// Both halves share the parent's list, so pieces produced by wrapping still record
			// into the test's list.
			return new PairOfIMessageComponentArrays(new Piece(Text.Substring(0, index), shown), new Piece(Text.Substring(index), shown));
		}
		public new ActionBehaviour Populate(GameObject parent, Vector2 position, float duration, int groupId)
		{
			shown.Add(Text);
			// The 10-unit duration keeps the piece animating, so a page finishes through Skip
			// rather than a single update.
			return new UpdateCounter { Duration = 10f };
		}
		public new void PopulateImmediate(GameObject parent, Vector2 position, int groupId) { shown.Add(Text); }
	}

	static string Place(IMessageComponentArray array, Vector2 position)
	{
		// Formats a placed run as text@x,y, e.g. "jkl@20,20", so a layout compares as strings;
		// anything that is not a Piece throws at the cast.
		return ((Piece)array).Text + "@" + position.x + "," + position.y;
	}

	static List<string> Record(IEventCounter counter)
	{
		var calls = new List<string>();
		counter.CallFront = () => calls.Add("front");
		// Progress is written with the invariant culture, so 0.25 reads "0.25" whatever the thread
		// culture is.
		counter.CallUpdate = t => calls.Add(t.ToString(CultureInfo.InvariantCulture));
		counter.CallBack = () => calls.Add("back");
		return calls;
	}

	[Fact]
	public void UpdateCounterWithDurationZeroEndsOnItsFirstUpdate()
	{
		// With no duration set, the first update jumps straight to 1 and both ends run in that
		// same call.
		var counter = new UpdateCounter();
		var calls = Record(counter);

		counter.Update();

		Assert.True(counter.HasEnded);
		Assert.Equal(new[] { "front", "1", "back" }, calls);
	}

	[Fact]
	public void UpdateCounterEasesItsProgressAndEndsAtOne()
	{
		// Counter is set directly as elapsed time: 1 of 2 is 0.5, which the easing squares to
		// 0.25.
		var counter = new UpdateCounter { Duration = 2f, Easing = t => t * t };
		var calls = Record(counter);

		counter.Counter = 1f;
		counter.Update();
		// Time past the duration still ends at 1.
		counter.Counter = 5f;
		counter.Update();
		// A counter that has ended records nothing more, so this third update adds no entry.
		counter.Update();

		Assert.Equal(new[] { "front", "0.25", "1", "back" }, calls);
	}

	[Fact]
	public void SkipRunsTheEndOnlyOnce()
	{
		var counter = new UpdateCounter { Duration = 10f };
		var calls = Record(counter);

		// The first Skip runs front, the final 1 and back at once; the second Skip and the later
		// Update add nothing.
		counter.Skip();
		counter.Skip();
		counter.Update();

		Assert.Equal(new[] { "front", "1", "back" }, calls);
	}

	[Fact]
	public void SyncedCounterWaitsForItsMembersBeforeRunningOrSkipping()
	{
		var counter = new SyncedCounter { Duration = 10f };
		var calls = Record(counter);
		System.Action loaded;
		// Each Add hands back the callback its member must call once loaded; the set is disposed
		// before that callback runs.
		using (var members = counter.Sync())
			loaded = members.Add();

		// While the member is outstanding both calls are held back: nothing is recorded and the
		// counter is not ready.
		counter.Update();
		counter.Skip();
		Assert.False(counter.IsReady);
		Assert.Empty(calls);

		// Reporting the member lets the earlier Skip go through, so the counter ends within this
		// call with the full sequence.
		loaded();
		Assert.True(counter.HasEnded);
		Assert.Equal(new[] { "front", "1", "back" }, calls);
	}

	[Fact]
	public void RefCounterFreesTheItemWhenItsLastHolderLetsGo()
	{
		var item = new Item();
		var first = new RefCounter<Item> { Item = item };
		var second = new RefCounter<Item> { Item = item };

		// Setting the same item again must not add a second hold; otherwise the weak switch below
		// would leave a count and the item would not be freed.
		second.Item = item;
		// Once first lets go, second still holds the item, so Freed stays 0.
		first.Item = null;
		Assert.Equal(0, item.Freed);

		// A weak holder no longer counts: the item goes although it is still readable there.
		second.SetToBeWeak();
		Assert.Equal(1, item.Freed);
		Assert.Same(item, second.Item);
		// Releasing a holder that is already weak does not free the item a second time.
		second.Item = null;
		Assert.Equal(1, item.Freed);
	}

	[Fact]
	public void CeilRectWidensToTheOriginAndStrictNamesHoldOnlyLettersDigitsAndUnderscores()
	{
		// x from -1 to 3 and y from 0 to 2 widen to -3..3 and -2..2.
		Assert.Equal(new Rect(-3f, -2f, 6f, 4f), Utility.CeilRect(new Rect(-1f, 0f, 4f, 2f)));
		// Letters and underscores pass, while a space or a punctuation mark fails.
		Assert.True(Utility.IsStrictString("bg_pond"));
		Assert.False(Utility.IsStrictString("bg pond!"));
	}

	[Fact]
	public void GrayscalesWhoseGammasDifferPastTheFirstDecimalHaveTheirOwnIdentifiers()
	{
		// 1.31 and 1.32 agree at one decimal, so the identifiers must keep finer precision than
		// that to differ.
		var a = new ObjectModel.Grayscale(XElement.Parse("<grayscale rgamma='1.31'/>"));
		var b = new ObjectModel.Grayscale(XElement.Parse("<grayscale rgamma='1.32'/>"));
		Assert.NotEqual(a.Identifier, b.Identifier);
	}

	[Fact]
	public void EvaluatorsReadInvariantNumbersAndFallBackToTheDefault()
	{
		var culture = Thread.CurrentThread.CurrentCulture;
		// German culture uses a comma as the decimal separator, so parsing "0.5" through the
		// thread culture would not give 0.5; finally restores the culture for other tests.
		Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
		try
		{
			Assert.Equal(0.5f, new EvaluateFloat("0.5").Eval());
			// A null string falls back to the given default; EvaluateNInt, given no default,
			// yields null.
			Assert.Equal(1.0f, new EvaluateFloat(null, 1.0f).Eval());
			Assert.Equal(-1, new EvaluateInt(null, -1).Eval());
			Assert.Null(new EvaluateNInt(null).Eval());
			// Each coordinate falls back on its own: x has no string and keeps the default's 1, y
			// parses "3" over the default's 2.
			Assert.Equal(new Vector2(1, 3), new EvaluateVector2(null, "3", new Vector2(1, 2)).Eval());
		}
		finally
		{
			Thread.CurrentThread.CurrentCulture = culture;
		}
	}

	[Fact]
	public void LayoutSplitsBeforeTheCharacterThatCrossesTheEdgeAndWrapsToTheIndentOnce()
	{
		var area = new Rect(0, 0, 100, 100);
		IMessageComponentArray[] pieces = { new Piece("ab"), new IndentOpenMessage(), new Piece("cdefghijkl"), new IndentCloseMessage() };
		// "ab" takes 0..20; the 10-character run starting at 20 would reach 120 in an area 100
		// wide, so it splits into "cdefghi", ending at 90, and "jkl" one 20-high line down at the
		// indent's x of 20.
		var expected = new[] { "ab@0,0", "cdefghi@20,0", "jkl@20,20" };

		// The iterator and the allocator are two routes to the same layout and must agree, replay
		// included.
		var iterator = new MessageGenerator(area, 3).CreateIterator();
		Assert.Equal(expected, iterator.AllocateMessages(pieces).Select(p => Place(p.array, p.position)));
		var allocator = new MessageAllocator(area, 3);
		Assert.Equal(expected, allocator.Allocate(pieces).Select(p => Place(p.array, p.position)));
		// A replay, as after a font change, starts again at the top.
		Assert.Equal(expected, allocator.ReAllocate().Select(p => Place(p.array, p.position)));
	}

	[Fact]
	public void SkipShowsEachPieceOnceAcrossAPageAndAtTheEnd()
	{
		var shown = new List<string>();
		// BreakMessage(20) ends the first page, so the generator yields two page actions: one
		// showing "ab", one showing "cd".
		IMessageComponentArray[] pieces = { new Piece("ab", shown), new BreakMessage(20), new Piece("cd", shown) };
		var generator = new MessageGenerator(new Rect(0, 0, 100, 100), 1);
		var pages = generator.CreateActionByGroup(generator.CreateIterator().AllocateMessages(pieces), new GameObject("text"), 1f).GetEnumerator();

		Assert.True(pages.MoveNext());
		pages.Current.Update();
		// The skip shows the first page and starts the second page's first piece.
		pages.Current.Skip();
		Assert.True(pages.Current.HasEnded);
		Assert.True(pages.MoveNext());
		pages.Current.Skip();

		Assert.True(pages.Current.HasEnded);
		Assert.False(pages.MoveNext());
		// Each piece appears exactly once although both pages were ended by a skip, so skipping
		// did not display either piece again.
		Assert.Equal(new[] { "ab", "cd" }, shown);
	}

	[Fact]
	public void SteppingBackAtTheStartOfTheListStaysThere()
	{
		// Built on a fresh state, the step starts at record index 0 with nothing behind it.
		var step = new Bravonex.Scenario.StepProcedure(new Bravonex.Record.State(), null, null);
		// The predicate accepts anything, yet nothing lies before index 0, so null comes back and
		// the index does not go negative.
		Assert.Null(step.StepBackwardIf(content => true));
		Assert.Equal(0, step.RecordIndex);
	}

	[Fact]
	public void ABlockUndoesItsChildrenLastFirstAndEndsPastThoseWithNothingToPlay()
	{
		var state = new Bravonex.Record.State();
		// Puts sakuya in the layer found under a null name, giving the acts a sprite to target.
		state.MainSet.Find(null).Add(new Bravonex.Record.Sprite("sakuya", 1));
		var block = new Scenario.Block(XElement.Parse("<block><act target='sakuya'><move x='100'/></act><act target='sakuya'><move x='200'/></act></block>")).CreateStep(null, null);
		block.ForwardWrapper(false, state);
		// Undoing the block takes back both moves, leaving no position behind.
		block.BackwardWrapper(state);
		Assert.Empty(state.MainSet.Find(null).Find("sakuya").Positions);

		// Stepped and not played, the acts have nothing to play: an update passes each.
		block.ForwardWrapper(false, state);
		// The play follows a step taken without playing, so neither act has motion left and one
		// update per act ends the block.
		var play = block.CreatePlay(state);
		play.Update();
		play.Update();
		Assert.True(play.HasEnded);
	}
}
