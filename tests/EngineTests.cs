using System.Collections.Generic;
using System.Globalization;
using System.Threading;
using System.Xml.Linq;
using Bravonex.Helper;
using UnityEngine;
using Xunit;

public class EngineTests
{
	class Item : RefItem
	{
		public int RefCount { get; set; }
		public int Freed;
		public void OnFree() { Freed++; }
	}

	static List<string> Record(IEventCounter counter)
	{
		var calls = new List<string>();
		counter.CallFront = () => calls.Add("front");
		counter.CallUpdate = t => calls.Add(t.ToString(CultureInfo.InvariantCulture));
		counter.CallBack = () => calls.Add("back");
		return calls;
	}

	[Fact]
	public void UpdateCounterWithDurationZeroEndsOnItsFirstUpdate()
	{
		var counter = new UpdateCounter();
		var calls = Record(counter);

		counter.Update();

		Assert.True(counter.HasEnded);
		Assert.Equal(new[] { "front", "1", "back" }, calls);
	}

	[Fact]
	public void UpdateCounterEasesItsProgressAndEndsAtOne()
	{
		var counter = new UpdateCounter { Duration = 2f, Easing = t => t * t };
		var calls = Record(counter);

		counter.Counter = 1f;
		counter.Update();
		// Time past the duration still ends at 1.
		counter.Counter = 5f;
		counter.Update();
		counter.Update();

		Assert.Equal(new[] { "front", "0.25", "1", "back" }, calls);
	}

	[Fact]
	public void SkipRunsTheEndOnlyOnce()
	{
		var counter = new UpdateCounter { Duration = 10f };
		var calls = Record(counter);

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
		using (var members = counter.Sync())
			loaded = members.Add();

		counter.Update();
		counter.Skip();
		Assert.False(counter.IsReady);
		Assert.Empty(calls);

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

		second.Item = item;
		first.Item = null;
		Assert.Equal(0, item.Freed);

		// A weak holder no longer counts: the item goes although it is still readable there.
		second.SetToBeWeak();
		Assert.Equal(1, item.Freed);
		Assert.Same(item, second.Item);
		second.Item = null;
		Assert.Equal(1, item.Freed);
	}

	[Fact]
	public void GrayscalesWhoseGammasDifferPastTheFirstDecimalHaveTheirOwnIdentifiers()
	{
		var a = new ObjectModel.Grayscale(XElement.Parse("<grayscale rgamma='1.31'/>"));
		var b = new ObjectModel.Grayscale(XElement.Parse("<grayscale rgamma='1.32'/>"));
		Assert.NotEqual(a.Identifier, b.Identifier);
	}

	[Fact]
	public void EvaluatorsReadInvariantNumbersAndFallBackToTheDefault()
	{
		var culture = Thread.CurrentThread.CurrentCulture;
		Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
		try
		{
			Assert.Equal(0.5f, new EvaluateFloat("0.5").Eval());
			Assert.Equal(1.0f, new EvaluateFloat(null, 1.0f).Eval());
			Assert.Equal(-1, new EvaluateInt(null, -1).Eval());
			Assert.Null(new EvaluateNInt(null).Eval());
			Assert.Equal(new Vector2(1, 3), new EvaluateVector2(null, "3", new Vector2(1, 2)).Eval());
		}
		finally
		{
			Thread.CurrentThread.CurrentCulture = culture;
		}
	}
}
