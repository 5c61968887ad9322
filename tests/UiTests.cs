/*
 * Tests the shared UI pieces on their own, without a server: dialogs, screen fades, the touch
 * block, the modal panel, tweens, the scroll snap, music and the scripted opening. Each test gets
 * a reset player loop, a fresh temporary folder as persistentDataPath and a UI root. Dispose
 * resets the loop and deletes the folder. TextOf and ButtonLabelled are internal so that
 * TitleTests can find dialog texts and buttons the same way.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using Player;
using ralviRen;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

public class UiTests : IDisposable
{
	/// <summary>
	/// The GUID in "N" form gives each test instance its own folder for saves.
	/// </summary>
	readonly string folder = Path.Combine(Path.GetTempPath(), "uitests-" + Guid.NewGuid().ToString("N"));
	readonly GameObject root;

	public UiTests()
	{
		// The loop is reset before the root is built, so the root belongs to this test's loop.
		PlayerLoop.Reset();
		Directory.CreateDirectory(folder);
		Application.persistentDataPath = folder;
		root = Scenes.UiRoot();
	}

	public void Dispose()
	{
		PlayerLoop.Reset();
		Directory.Delete(folder, true);
	}

	internal static string TextOf(string name)
	{
		return Commands.Find(name).GetComponent<Text>().text;
	}

	internal static GameObject ButtonLabelled(string label)
	{
		// Buttons without a Text child are skipped through ?.; Single needs exactly one match.
		return Object.FindObjectsOfType<Button>().Single(b => b.GetComponentInChildren<Text>()?.text == label).gameObject;
	}

	[Fact]
	public void DialogsShowOneAtATimeAndAButtonRunsItsCallbackAndCloses()
	{
		var pressed = new List<string>();
		// Two dialogs are built together; only the first shows, and the second waits until it
		// closes.
		new ralviRenDialogBuilder().SetTitle("Save").SetBody("Save here?")
			.AddButton("Yes", () => { pressed.Add("Yes"); return true; }).AddCancelButton("No").Build();
		new ralviRenDialogBuilder().SetTitle("Saved").SetBody("Done.").AddCancelButton("OK").Build();
		PlayerLoop.Frame();

		Assert.Single(Object.FindObjectsOfType<ralviRenDialogView>());
		Assert.Equal("Save", TextOf("Title"));
		Assert.Equal("Save here?", TextOf("Body"));

		Commands.Click(ButtonLabelled("Yes"));
		PlayerLoop.Frame();

		Assert.Equal(new[] { "Yes" }, pressed);
		Assert.Single(Object.FindObjectsOfType<ralviRenDialogView>());
		Assert.Equal("Saved", TextOf("Title"));
		Assert.Equal("Done.", TextOf("Body"));
	}

	[Fact]
	public void ASecondTapOnAClosingDialogOrASkippedFadeRunsItsCallbackOnce()
	{
		int pressed = 0;
		Action dismissed = null;
		new ralviRenDialogBuilder().SetBody("Quit?").AddButton("OK", () => { pressed++; return true; })
			.SetDismissAnimation((dialog, done) => dismissed += done).Build();
		PlayerLoop.Frame();

		Commands.Click(ButtonLabelled("OK"));
		Commands.Click(ButtonLabelled("OK"));
		// Only now does the dialog finish closing; the count staying at 1 shows the second click
		// did nothing.
		dismissed();

		Assert.Equal(1, pressed);

		// A click skips the fade-out; its scheduled end then passes.
		var fading = ralviRenScreenFading.Create(ralviRenRoot.Root).SkipOnClick().OnFadingFinish(() => pressed++);
		fading.FadeOut(0.05f);
		Commands.Click(fading.gameObject);
		// Fifty frames run well past the 0.05 s end; pressed reaching 2 shows the finish callback
		// ran once, not once for the click and once for the end.
		AssetTests.RunFrames(50);

		Assert.Equal(2, pressed);
	}

	[Fact]
	public void ScreensFadeAndBlockAndTheModalPanelOpensWithItsTitleAndCloses()
	{
		var finished = new List<string>();
		var fadingIn = ralviRenScreenFading.Create(ralviRenRoot.Root).ScreenColor(Color.white)
			.OnFadingFinish(() => finished.Add("in"));
		fadingIn.FadeIn(0.05f);
		var fadingOut = ralviRenScreenFading.Create(ralviRenRoot.Root).SkipOnClick()
			.OnFadingFinish(() => finished.Add("out"));
		// A 60 s fade-out can only finish within the test through the click.
		fadingOut.FadeOut(60f);
		AssetTests.RunUntil(() => finished.Contains("in"));
		// A finished fade-in destroys itself.
		Assert.False(fadingIn);
		// A click on the fading screen ends it at once; a finished fade-out stays, opaque.
		Commands.Click(fadingOut.gameObject);
		Assert.Equal(new[] { "in", "out" }, finished);
		Assert.Equal(1f, fadingOut.GetComponent<Image>().color.a);

		var block = ralviRenTouchBlockScreen.Block();
		Assert.Equal(ralviRenRoot.Root.transform, block.transform.parent);
		Assert.Equal(ralviRenRoot.Root.GetComponent<RectTransform>().rect, block.GetComponent<RectTransform>().rect);
		// As the last child of the root, the block is drawn over everything and catches every
		// touch.
		Assert.Same(block.transform, ralviRenRoot.Root.transform.Cast<Transform>().Last());
		Assert.NotNull(block.GetComponent<Button>());

		var content = new GameObject("SettingsContent");
		content.AddComponent<RectTransform>();
		PlayerLoop.MakeAsset(content);
		var shown = IMHModalPanelShower.Show(content, "Settings");
		// Show returns the content's copy; the modal panel is its parent.
		var modal = shown.transform.parent.GetComponent<ModalPanelBase>();
		bool closed = false;
		modal.OnClose = () => closed = true;
		Assert.Equal("Settings", TextOf("Title"));

		Commands.Click(Commands.Find("Close"));
		AssetTests.RunUntil(() => closed);
		// Closing destroys the shown content.
		Assert.False(shown);
	}

	[Fact]
	public void TweensReachTheirTargetsAfterTheDurationAndCallOnFinish()
	{
		var finished = new List<string>();
		var target = new GameObject("Target");
		target.AddComponent<RectTransform>();
		target.AddComponent<Image>();
		var curved = new GameObject("Curved");
		curved.AddComponent<RectTransform>();
		TweenAlpha.Begin(target, 0.05f, 0.25f).OnFinish = () => finished.Add("alpha");
		TweenPosition.Begin(target, 0.05f, new Vector2(30f, 40f)).OnFinish = () => finished.Add("position");
		TweenScale.Begin(target, 0.05f, new Vector3(2f, 3f, 1f)).OnFinish = () => finished.Add("scale");
		TweenRotation.Begin(target, 0.05f, new Vector3(0f, 0f, 90f)).OnFinish = () => finished.Add("rotation");
		TweenSizeDelta.Begin(target, 0.05f, new Vector2(10f, 20f)).OnFinish = () => finished.Add("size");
		TweenBezierPosition.Begin(curved, 0.05f, new Vector2(100f, 0f), new[] { new Vector2(50f, 80f) }).OnFinish = () => finished.Add("bezier");

		// Every tween lasts 0.05 s; the test waits for all six finish callbacks.
		AssetTests.RunUntil(() => finished.Count == 6);

		Assert.Equal(0.25f, target.GetComponent<Image>().color.a);
		var rect = target.GetComponent<RectTransform>();
		Assert.Equal(new Vector2(30f, 40f), rect.anchoredPosition);
		Assert.Equal(new Vector3(2f, 3f, 1f), rect.localScale);
		// The angle comes back from a rotation, so it is compared to three decimals.
		Assert.Equal(90f, rect.localEulerAngles.z, 3);
		Assert.Equal(new Vector2(10f, 20f), rect.sizeDelta);
		// The curve through (50, 80) still ends exactly at (100, 0).
		Assert.Equal(new Vector2(100f, 0f), curved.GetComponent<RectTransform>().anchoredPosition);
	}

	[Fact]
	public void ABezierTweenToWhereTheObjectStandsKeepsItThere()
	{
		var still = new GameObject("Still");
		still.AddComponent<RectTransform>().anchoredPosition = new Vector2(30f, 40f);
		// A 60 s tween with no control points whose target is where the object already stands.
		TweenBezierPosition.Begin(still, 60f, new Vector2(30f, 40f), new Vector2[0]);
		AssetTests.RunFrames(3);

		Assert.Equal(new Vector2(30f, 40f), still.GetComponent<RectTransform>().anchoredPosition);
	}

	public class Entry
	{
		public string Title;
	}

	/// <summary>
	/// Gives the generic feeder a concrete type to add as a component.
	/// </summary>
	class EntryFeeder : ScrollItemFeeder<Entry> { }

	[Fact]
	public void TheScrollSnapsToTheNearestItemOfTheFeeder()
	{
		var view = Scenes.SnapScrollView();
		var content = view.GetComponent<ScrollRect>().content;
		var feeder = view.AddComponent<EntryFeeder>();
		feeder.ItemPrefab = Scenes.ListItem();
		feeder.Container = content.GetComponent<VerticalLayoutGroup>();
		feeder.AddItems(new[] { "a", "b", "c" }.Select(t => new Entry { Title = t }));
		int page = -1;
		view.GetComponent<ralviRenScrollSnap>().onPageChange = i => page = i;
		PlayerLoop.Frame();
		// Two frames let the layout place the items and the snap read them.
		PlayerLoop.Frame();

		// Dragged 30 past the second item, then let go.
		content.anchoredPosition = new Vector2(0f, 130f);
		Commands.Press(view);
		// The items are 100 apart, so 130 is nearest the item at 100, which is page 1 and "b".
		AssetTests.RunUntil(() => Mathf.Abs(content.anchoredPosition.y - 100f) < 1f);

		Assert.Equal(1, page);
		Assert.Equal("b", content.Cast<Transform>().ElementAt(page).Find("Title").GetComponent<Text>().text);
	}

	[Fact]
	public void AScrollSnapAroundItsScrollViewRestoresTheViewsMovementAfterTheSnap()
	{
		var view = Scenes.SnapScrollView();
		var scrollRect = view.GetComponent<ScrollRect>();
		// The view's own snap is removed, and one on a parent object is wired to it through its
		// private fields.
		Object.Destroy(view.GetComponent<ralviRenScrollSnap>());
		for (int i = 0; i < 3; i++) Object.Instantiate(Scenes.ListItem()).transform.SetParent(scrollRect.content, false);
		var picker = new GameObject("Picker");
		view.transform.SetParent(picker.transform, false);
		var snap = picker.AddComponent<ralviRenScrollSnap>();
		typeof(ralviRenScrollSnap).GetField("scrollRect", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(snap, scrollRect);
		typeof(ralviRenScrollSnap).GetField("isHorizontal", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(snap, false);
		PlayerLoop.Frame();
		PlayerLoop.Frame();

		scrollRect.content.anchoredPosition = new Vector2(0f, 130f);
		Commands.Press(picker);
		AssetTests.RunUntil(() => Mathf.Abs(scrollRect.content.anchoredPosition.y - 100f) < 1f);
		PlayerLoop.Frame();

		// The snap changes the view's movement while it snaps, and puts back Elastic a frame after
		// it ends.
		Assert.Equal(ScrollRect.MovementType.Elastic, scrollRect.movementType);
	}

	[Fact]
	public void TheMusicPlayerOutlivesASceneLoadAndTheSoundEffectPlays()
	{
		// Each load of Title builds the music scene again, so a second player object would appear
		// unless the first one removes it.
		PlayerLoop.SceneLoader = scene => Scenes.TitleMusic();
		Application.LoadLevel("Title");
		PlayerLoop.Frame();
		var music = MultiSceneSound.Instance;
		var clip = AudioClip.Create("title", 44100 * 60, 2, 44100, false);
		music.Play(clip, 0f, 0f, true);
		Application.LoadLevel("Title");
		PlayerLoop.Frame();
		PlayerLoop.Frame();

		// Only the first player remains, still holding and playing its clip.
		Assert.Same(music, Object.FindObjectsOfType<MultiSceneSound>().Single());
		var source = music.GetComponent<AudioSource>();
		Assert.Same(clip, source.clip);
		Assert.True(source.isPlaying);

		var push = AudioClip.Create("push", 44100, 1, 44100, false);
		NovelSoundEffect.Instance.Play(push);
		Assert.Same(push, NovelSoundEffect.Instance.GetComponent<AudioSource>().clip);
		Assert.True(NovelSoundEffect.Instance.GetComponent<AudioSource>().isPlaying);
	}

	/// <summary>
	/// Three clusters run in order: an opaque cover fades out in 0.3 s, then a skippable 60 s move
	/// of the widget, then the cover is destroyed.
	/// </summary>
	const string OpeningXML = @"<opening>
	<cluster>
		<fade object=""cover"" color=""#000000"" alpha=""1"" depth=""0""/>
		<action object=""cover"" name=""alpha"" to=""0"" duration=""0.3""/>
	</cluster>
	<cluster type=""skippable"">
		<action object=""widget"" name=""position"" tox=""0"" toy=""200"" duration=""60""/>
	</cluster>
	<cluster>
		<destroy object=""cover""/>
	</cluster>
</opening>";

	[Fact]
	public void TheOpeningPlaysItsClustersInOrderSkipsOnClickAndDisablesItsButton()
	{
		var opening = Scenes.Opening(root, new TextAsset(OpeningXML));
		var widget = Commands.Find("Widget").GetComponent<RectTransform>();
		PlayerLoop.Frame();
		var cover = Commands.Find("Sprites").GetComponentInChildren<Image>();
		Assert.True(cover.color.a > 0.5f);

		// The second cluster starts once the first has run its duration, the cover faded out.
		AssetTests.RunUntil(() => widget.anchoredPosition.y > 0f);
		Assert.True(cover.color.a < 0.5f);
		Assert.True(cover);

		Commands.Click(opening.gameObject);
		// The click ends the skippable move at its target at once.
		Assert.Equal(new Vector2(0f, 200f), widget.anchoredPosition);
		AssetTests.RunUntil(() => !opening.GetComponent<Button>().interactable);
		// The last cluster destroys the cover, and the opening's button is disabled once the
		// clusters have all run.
		Assert.False(cover);
	}

	[Fact]
	public void TheOpeningReadsItsDecimalsTheSameUnderACommaDecimalLocale()
	{
		var culture = Thread.CurrentThread.CurrentCulture;
		// In de-DE a comma is the decimal sign, so "0.5" must be parsed without the thread's
		// culture.
		Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
		try
		{
			Scenes.Opening(root, new TextAsset(@"<opening><cluster><fade object=""cover"" color=""#000000"" alpha=""0.5"" depth=""0""/></cluster></opening>"));
			PlayerLoop.Frame();

			Assert.Equal(0.5f, Commands.Find("Sprites").GetComponentInChildren<Image>().color.a);
		}
		finally
		{
			// The culture is shared by the whole thread and is put back even if the assertion
			// fails.
			Thread.CurrentThread.CurrentCulture = culture;
		}
	}
}
