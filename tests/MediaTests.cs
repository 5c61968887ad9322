/*
 * Runs the sample novel's scenarios through NovelManager on the hosted data and checks what ends
 * up on screen: sprite sizes and places, sorting orders, layers, rain, sound volumes, cached
 * movies, and state restored by loading. Watch hooks a manager's word callbacks into words and
 * ended, and Street, Next and EndWord advance the story by those counts, running frames until a
 * word starts or ends. Image, Audio, SpriteRect and Tint read the live scene through the manager's
 * layer set and sound player, so most assertions look at what is shown, while a few also check the
 * recorded state.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Bravonex.Helper;
using Bravonex.Lib.Xkomachi;
using Server;
using UnityEngine;
using Xunit;
using static AssetTests;
using Scenario = Bravonex.XML.Scenario;

// Plays the sample novel's street (s_004) through NovelManager: a background, a WebP sprite and
// an anime, acts, rain, a quake, a transition, BGM, a sound, a voice and a movie; and its film
// (s_012), a movie image.
public class MediaTests : HostedTest
{
	/// <summary>
	/// Path of the scenario index on the host, given to every New and Load.
	/// </summary>
	const string Index = "xml/android/index.xml";
	// The tint of the act, #ff8080ff.
	static readonly Color Tinted = new Color(0x80 / 255f, 0x80 / 255f, 1, 1);
	/// <summary>
	/// Text of each word as it starts, in order; tests wait on its count.
	/// </summary>
	readonly List<string> words = new List<string>();
	/// <summary>
	/// Count of words that have ended; EndWord waits for it to grow.
	/// </summary>
	int ended;
	NovelManager novel;

	public MediaTests()
	{
		Resources.Register("Fonts/default", new Font());
		Player.Scenes.RainPrefabs();
	}

	void Watch(NovelManager n)
	{
		novel = n;
		n.MessageDuration = 0;
		// Watch is passed to both New and Load, so a reloaded manager reports its words the same
		// way.
		n.OnWordStart = (id, text) => words.Add(text);
		n.OnWordEnd = id => ended++;
	}

	void Street(VarTable globals = null)
	{
		// The callback picks s_004 as the starting scenario; passing globals lets two runs share
		// the flags of movies already seen.
		NovelManager.New(root, Index, globals ?? new VarTable(), (n, initial) => { Watch(n); return "s_004"; }, null);
		RunUntil(() => words.Count == 1);
	}

	// Ends the word shown and plays on, without skipping, until the next word starts.
	void Next()
	{
		EndWord();
		int count = words.Count;
		RunUntil(() => words.Count > count);
	}

	void EndWord()
	{
		int count = ended;
		// Calling Next on each check keeps pushing the current word until an end is counted,
		// without calling Skip.
		RunUntil(() => { novel.Next(); return ended > count; });
	}

	BravonexImage Image(string name)
	{
		// Null when the main layer has no sprite of that name or the sprite is not a
		// BravonexImage.
		return novel.LayerSet.MainLayer.FindSprite(name) as BravonexImage;
	}

	static Rect SpriteRect(BravonexImage image)
	{
		return image.GetComponent<BravonexSpriteGraphic>().Sprite.rect;
	}

	static Color Tint(BravonexImage image)
	{
		return image.GetComponent<SpriteRenderer>().color;
	}

	AudioSource Audio(string sound)
	{
		var found = novel.SoundPlayer.FindSound(sound);
		// Unity's object test makes a destroyed sound read as missing, so it returns null just as
		// for a sound never found.
		return found ? found.GetComponent<AudioSource>() : null;
	}

	static void Near(Vector2 expected, Vector3 actual)
	{
		// Only x and y are compared, the z dropped by the conversion, within 1e-4.
		Assert.True(Vector2.Distance(expected, actual) < 1e-4f, expected + " != " + actual);
	}

	[Fact]
	public void BackgroundAndSpritesShowTheirAssetsAtThePlaceAndOrderOfTheTagsAndHideRemovesOne()
	{
		Street();

		// 1280x720 pixels from the top left, 100 pixels a unit from the centre; order 1 sorts at 3.
		var bg = Image("bg");
		Assert.IsType<BravonexBackImage>(bg);
		// The background's sprite is its texture's full 32 by 18.
		Assert.Equal(new Rect(0, 0, 32, 18), SpriteRect(bg));
		Near(Vector2.zero, bg.transform.localPosition);
		var sakuya = Image("sakuya");
		Assert.Equal(new Rect(0, 0, 12, 20), SpriteRect(sakuya));
		Near(new Vector2(-2.4f, 0.6f), sakuya.transform.localPosition);
		Assert.Equal(3, sakuya.GetComponent<SpriteRenderer>().sortingOrder);
		var sparkle = Image("sparkle");
		Assert.IsType<BravonexAnimeSpriteImage>(sparkle);
		Assert.Equal(6, sparkle.GetComponent<SpriteRenderer>().sortingOrder);
		// The anime's frame width depends on which frame is current, so either value passes.
		Assert.Contains(sparkle.GetComponent<BravonexAnimeSprite>().Sprite.rect.width, new[] { 32f, 64f });

		Next();
		// Hide removes sparkle from the scene and from the recorded state, and leaves sakuya.
		Assert.Null(Image("sparkle"));
		Assert.Null(novel.State.MainSet.Find(null).Find("sparkle"));
		Assert.NotNull(Image("sakuya"));
	}

	[Fact]
	public void ActsEndAtTheirTargetAfterTheirDurationOrAtOnceOnSkipAndTheTransitionShowsTheNewImage()
	{
		Street();
		// Saved before the first word ends, so loading it later puts the act back at its start.
		var saved = novel.SaveByte();
		var start = Time.time;
		EndWord();
		var sakuya = Image("sakuya");
		// The act is caught partway: x has left -2.4 but has not yet reached -1.4.
		RunUntil(() => sakuya.transform.localPosition.x > -2.4f);
		Assert.True(sakuya.transform.localPosition.x < -1.4f);

		// The act of 100 ms moves and tints; the quake that follows ends by itself.
		RunUntil(() => words.Count == 2);
		Assert.True(Time.time - start >= 0.1f);
		// From (-2.4, 0.6) to (-1.4, 0.1): one unit right and half a unit down, ending exactly on
		// the target.
		Near(new Vector2(-1.4f, 0.1f), sakuya.transform.localPosition);
		Assert.Equal(Tinted, Tint(sakuya));
		// The background is back at the centre once the quake has ended.
		Near(Vector2.zero, Image("bg").transform.localPosition);
		Assert.False(novel.LayerSet.MainLayer.BravonexCamera.IsNeedless);
		Assert.NotNull(novel.transform.Find("__rain__"));

		// The transition fades the pond layer in over the main one, which then goes.
		Next();
		// bg now shows the pond's 64 by 48 texture, the old main layer is gone, and the rain with
		// it.
		Assert.Equal(new Rect(0, 0, 64, 48), SpriteRect(Image("bg")));
		Assert.Single(novel.LayerSet.GetComponentsInChildren<BravonexLayer>());
		Assert.True(novel.LayerSet.MainLayer.BravonexCamera.IsNeedless);
		Assert.Null(novel.transform.Find("__rain__"));

		// Back at the first word, a skip ends the act at once.
		words.Clear();
		novel.Load(saved, null);
		RunUntil(() => words.Count == 1);
		sakuya = Image("sakuya");
		Near(new Vector2(-2.4f, 0.6f), sakuya.transform.localPosition);
		EndWord();
		PlayerLoop.Frame();
		// After a frame, a Next while the act runs sends it straight to its end.
		novel.Next();
		Near(new Vector2(-1.4f, 0.1f), sakuya.transform.localPosition);
		Assert.Equal(Tinted, Tint(sakuya));

		// When the last layer goes, the next one added is ordered as in a new set.
		novel.LayerSet.MainLayer.DestroySelf();
		Assert.Equal(1, novel.LayerSet.AddLayer("next", true).Order);
	}

	[Fact]
	public void StepsTakenAgainOrOntoANewLayerUndoOnlyTheirOwnChangeAndATransitionPlaysOntoIt()
	{
		Street();
		var state = new Bravonex.Record.State();
		// Taken again where its layer and sprite already are, the step leaves them when undone.
		var layer = new Scenario.Layer(XElement.Parse("<layer name='pond'><sprite name='bg' order='0'/></layer>")).CreateStep(novel, null);
		layer.ForwardWrapper(false, state);
		layer.ForwardWrapper(false, state);
		layer.BackwardWrapper(state);
		Assert.NotNull(state.MainSet.Find("pond")?.Find("bg"));

		// A transition onto a name that no layer has undoes to the layer it started from, and plays.
		var transition = new Scenario.Transition(XElement.Parse("<transition layer='pond' target='sky' duration='10'><fade/></transition>")).CreateStep(novel, null);
		transition.ForwardWrapper(false, state);
		transition.BackwardWrapper(state);
		Assert.NotNull(state.MainSet.Find("pond"));
		Assert.Null(state.MainSet.Find("sky"));
		layer.CreatePlay(state);
		transition.ForwardWrapper(true, state);
		var play = transition.CreatePlay(state);
		// Updated every frame until it ends; afterwards sky exists and a main layer is still set.
		RunUntil(() => { play.Update(); return play.HasEnded; });
		Assert.NotNull(novel.LayerSet.FindLayer("sky"));
		Assert.NotNull(novel.LayerSet.MainLayer);
	}

	[Fact]
	public void BgmSoundAndVoicePlayTheirClipsAtTheSetVolumesUntilTheStopTagsAndFadesEndThem()
	{
		Street();
		var bgm = Audio("__bgm__");
		RunUntil(() => bgm.isPlaying);
		Assert.Equal("bgm_street", bgm.clip.name);
		Assert.True(bgm.isPlaying);
		Assert.Equal(0.8f, bgm.volume, 4);
		var voice = novel.VoicePlayer.GetComponent<AudioSource>();
		RunUntil(() => voice.isPlaying);
		Assert.Equal("v_sakuya_01", voice.clip.name);

		novel.BGMVolume = 0.5f;
		novel.SEVolume = 0.5f;
		novel.VoiceVolume = 0.5f;
		// The settings scale what is played: the BGM's 0.8 times 0.5 is 0.4, and the voice reads
		// 0.5, as a full-volume clip would.
		Assert.Equal(0.4f, bgm.volume, 4);
		Assert.Equal(0.5f, voice.volume, 4);

		Next();
		var step = Audio("step");
		Assert.Equal("se_step", step.clip.name);
		Assert.True(step.isPlaying);
		// The sound's own 0.5 times the SE setting of 0.5 gives 0.25.
		Assert.Equal(0.25f, step.volume, 4);

		// The sound stops at once, the BGM fades out over 50 ms.
		Next();
		Assert.Null(Audio("step"));
		// The BGM is marked dead but kept while it fades, then removed; by then the state holds no
		// sound.
		Assert.True(novel.SoundPlayer.FindSound("__bgm__").IsDead);
		RunUntil(() => Audio("__bgm__") == null);
		Assert.Empty(novel.State.Sounds);
	}

	[Fact]
	public void LoadAfterARealPlayRestoresTheLayersSpritesEffectsAndSounds()
	{
		Street();
		Next();
		// Saved at the second word, after the act, with the rain and the step sound running.
		var data = novel.SaveByte();
		UnityEngine.Object.Destroy(novel.gameObject);
		// A frame lets the destroyed manager go before a new one loads.
		PlayerLoop.Frame();

		words.Clear();
		NovelManager.Load(root, Index, new VarTable(), data, Watch, null);
		// Waits for the word and both sounds to play, then two more frames for the restored
		// effects.
		RunUntil(() => words.Count == 1 && Audio("step") != null && Audio("step").isPlaying && Audio("__bgm__").isPlaying);
		RunFrames(2);
		Assert.Equal("It starts to rain.", words[0]);
		Assert.Equal(new Rect(0, 0, 32, 18), SpriteRect(Image("bg")));
		var sakuya = Image("sakuya");
		Assert.Equal(new Rect(0, 0, 12, 20), SpriteRect(sakuya));
		// The saved place and tint come back directly, not replayed from the act's start.
		Near(new Vector2(-1.4f, 0.1f), sakuya.transform.localPosition);
		Assert.Equal(Tinted, Tint(sakuya));
		// Order 1 sorts at 3, as in play.
		Assert.Equal(3, sakuya.GetComponent<SpriteRenderer>().sortingOrder);
		Assert.Null(Image("sparkle"));
		Assert.NotNull(novel.transform.Find("__rain__"));
		// 0.5 here, because this new manager's SE setting was never lowered.
		Assert.Equal(0.5f, Audio("step").volume, 4);
		Assert.Equal("bgm_street", Audio("__bgm__").clip.name);
		Assert.Equal(0.8f, Audio("__bgm__").volume, 4);

		// A BGM record with loop points gives the BGM those points.
		novel.SoundPlayer.Load(new List<Bravonex.Record.Sound> { new Bravonex.Record.Sound("__bgm__", "sound/bgm_street.wav", BravonexSoundPlayer.Type.bgm, 0.8f, 0.1f, 0.3f) });
		PlayerLoop.Frame();
		var bgm = (BravonexBGM)novel.SoundPlayer.FindSound("__bgm__");
		Assert.Equal(new Vector2(0.1f, 0.3f), new Vector2(bgm.LoopStart, bgm.LoopEnd));
	}

	[Fact]
	public void VideoHandsTheCachedMovieToThePlayerAndOnlyAMovieSeenBeforeMayBeCancelled()
	{
		var globals = new VarTable();
		Street(globals);
		// Two words on and the end of the third bring the story to the movie.
		Next();
		Next();
		EndWord();
		RunUntil(() => Handheld.Played.Count == 1);
		var movie = Path.Combine(folder, "cache", "movie", "op.mp4");
		// The first viewing plays in Hidden mode from the cached copy under the data folder, which
		// matches the served file byte for byte.
		Assert.Equal(new KeyValuePair<string, FullScreenMovieControlMode>(movie, FullScreenMovieControlMode.Hidden), Handheld.Played[0]);
		Assert.Equal(File.ReadAllBytes(Path.Combine(AppContext.BaseDirectory, "novel", "movie", "op.mp4")), File.ReadAllBytes(movie));
		// The seen flag is kept in globals under the cached path, which the next run reads.
		Assert.True(((IBoolType)globals[movie]).ToBool());
		novel.Next();
		RunUntil(() => words.Last() == "That was the film of the town.");

		// Another run with the same globals.
		UnityEngine.Object.Destroy(novel.gameObject);
		words.Clear();
		Street(globals);
		// With the flag already set, the same movie plays in CancelOnInput mode.
		novel.Skip();
		RunUntil(() => Handheld.Played.Count == 2);
		Assert.Equal(new KeyValuePair<string, FullScreenMovieControlMode>(movie, FullScreenMovieControlMode.CancelOnInput), Handheld.Played[1]);
	}

	[Fact]
	public void AVideoStepMadeAgainPlaysItsMovieAsOneSeenBefore()
	{
		Street();
		var video = new Scenario.Video(XElement.Parse("<video src='movie/op.mp4'/>"));
		video.CreateStep(novel, null);
		// The first step, never played, already marks the movie seen, so the second step's play
		// uses CancelOnInput.
		video.CreateStep(novel, null).CreatePlay(novel.State);
		RunUntil(() => Handheld.Played.Count == 1);
		var movie = Path.Combine(folder, "cache", "movie", "op.mp4");
		Assert.Equal(new KeyValuePair<string, FullScreenMovieControlMode>(movie, FullScreenMovieControlMode.CancelOnInput), Handheld.Played[0]);
	}

	[Fact]
	public void AMovieImageTakesTheWebmSizeShowsAndEndsAfterItsDurationAndAFileThatIsNotWebmNeverShows()
	{
		NovelManager.New(root, Index, new VarTable(), (n, initial) => { Watch(n); return "s_012"; }, null);
		RunUntil(() => words.Count == 1);
		var start = Time.time;
		var film = Image("film");
		var decoder = film.GetComponent<FFmpegMovieDecoder>();
		// The decoder takes 64 by 32 from the WebM and the graphic shows that size, while the
		// sprite's texture is 64 by 64.
		Assert.Equal(new Vector2(64, 32), new Vector2(decoder.Width, decoder.Height));
		var graphic = film.GetComponent<BravonexFFmpegMovieGraphic>();
		Assert.Equal(new Vector2(64, 32), graphic.Size);
		Assert.Equal(new Rect(0, 0, 64, 64), graphic.Sprite.rect);
		bool end = false;
		// OnEnd is awaited and must come more than 0.1 s after the word started.
		decoder.OnEnd += () => end = true;
		Assert.False(end);
		RunUntil(() => end);
		Assert.True(Time.time - start > 0.1f);

		// The decoder takes no file without a video size: the image gets no picture and the act waits.
		EndWord();
		// broken is created with a decoder and then given five frames to show that nothing
		// arrives.
		RunUntil(() => Image("broken") != null && Image("broken").GetComponent<FFmpegMovieDecoder>() != null);
		RunFrames(5);
		var broken = Image("broken");
		Assert.Equal(0, broken.GetComponent<FFmpegMovieDecoder>().Width);
		Assert.Null(broken.GetComponent<BravonexFFmpegMovieGraphic>().Sprite);
		// No second word starts, so the act is still waiting on the image.
		Assert.Single(words);
	}

	[Fact]
	public void AMovieTakesThePictureOfItsAltAndItsImageRunsBeforeASpriteGivesItVariables()
	{
		NovelManager.New(root, Index, new VarTable(), (n, initial) => { Watch(n); return "s_012"; }, null);
		RunUntil(() => words.Count == 1);
		var movie = new ObjectModel.Movie(XElement.Parse("<movie key='mv_alt'><alt><picture src='image/ev_sakuya_02.png'/></alt><webm src='movie/sample.webm'/></movie>"), novel);
		// Reserve fetches the alt picture into the cache; the movie is created only once that file
		// exists.
		movie.Reserve();
		RunUntil(() => File.Exists(Path.Combine(folder, "cache", "image", "ev_sakuya_02.png")));

		// A crash while the image runs before its variables are set would show up in the captured
		// console text.
		Assert.DoesNotContain("Exception", Output(() =>
		{
			movie.Create(novel.LayerSet.MainLayer.gameObject);
			RunFrames(3);
		}));
	}

	[Fact]
	public void SnapScreenAndSnapGameGiveTexturesOfTheSizeAsked()
	{
		Street();
		Vector2 screen = Vector2.zero, game = Vector2.zero;
		novel.SnapScreen(new Vector2(320, 180), t => screen = new Vector2(t.width, t.height));
		novel.SnapGame(new Vector2(160, 90), t => game = new Vector2(t.width, t.height));
		// Both callbacks have already run when the calls return, as no frame passes in between.
		Assert.Equal(new Vector2(320, 180), screen);
		Assert.Equal(new Vector2(160, 90), game);
	}
}
