/*
 * Tests the asset manager, the download queue and the WebP decoder against an AssetHost that
 * serves a copy of the sample novel over local HTTP. Each instance gets its own temporary folder
 * holding the served copy and the persistent data path, so downloads and the cache land in files
 * the test can inspect. Dispose stops the host, resets the player loop and deletes that folder.
 * Tests advance the game by calling PlayerLoop.Frame through RunUntil or RunFrames. These helpers,
 * along with CopySample and StartHost, are internal static so other test classes such as ApiTests
 * can share them.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Threading;
using Bravonex.Helper;
using Bravonex.Lib;
using Bravonex.Lib.Asset;
using Server;
using UnityEngine;
using Xunit;

public class AssetTests : IDisposable
{
	/// <summary>
	/// Index path, relative to the host root, that each manager is created with.
	/// </summary>
	const string Index = "xml/android/index.xml";
	/// <summary>
	/// The N format gives 32 hex digits with no dashes, so each test instance gets a folder of its
	/// own.
	/// </summary>
	readonly string folder = Path.Combine(Path.GetTempPath(), "assettests-" + Guid.NewGuid().ToString("N"));
	readonly string novel;
	readonly AssetHost host;
	readonly string root;

	public AssetTests()
	{
		// Resetting the loop and clearing the shared asset cache first keeps a previous test's
		// frames and cached assets out of this one.
		PlayerLoop.Reset();
		BravonexAssetCache.Instance.Clear();
		Application.persistentDataPath = Path.Combine(folder, "data");

		// The host serves a copy of the sample novel, so a test may change its files.
		novel = CopySample(Path.Combine(folder, "novel"));
		host = StartHost(novel, out root);
	}

	/// <summary>
	/// Copies every file under the novel folder beside the test binaries, keeping relative paths;
	/// File.Copy does not overwrite, so the target must not hold these files yet.
	/// </summary>
	internal static string CopySample(string novel)
	{
		var sample = Path.Combine(AppContext.BaseDirectory, "novel");
		foreach (var file in Directory.GetFiles(sample, "*", SearchOption.AllDirectories))
		{
			var copy = Path.Combine(novel, Path.GetRelativePath(sample, file));
			Directory.CreateDirectory(Path.GetDirectoryName(copy));
			File.Copy(file, copy);
		}
		return novel;
	}

	// Starts the server stand-in on a free port of this machine.
	internal static AssetHost StartHost(string folder, out string root)
	{
		// Port 0 makes the system choose a free loopback port; the probe is stopped so the host
		// can bind that port itself.
		var probe = new TcpListener(IPAddress.Loopback, 0);
		probe.Start();
		int port = ((IPEndPoint)probe.LocalEndpoint).Port;
		probe.Stop();
		var host = new AssetHost(port, folder);
		host.Start();
		// The root ends without a slash, so paths are joined as root + "/" + path.
		root = "http://127.0.0.1:" + port;
		return host;
	}

	public void Dispose()
	{
		host.Stop();
		PlayerLoop.Reset();
		Directory.Delete(folder, true);
	}

	/// <summary>
	/// The condition is checked before each frame, so one already true runs no frame. After ten
	/// seconds the test fails with "timed out", and the short sleep gives background downloads time
	/// between frames.
	/// </summary>
	internal static void RunUntil(Func<bool> done)
	{
		var watch = Stopwatch.StartNew();
		while (!done())
		{
			Assert.True(watch.Elapsed < TimeSpan.FromSeconds(10), "timed out");
			PlayerLoop.Frame();
			Thread.Sleep(1);
		}
	}

	/// <summary>
	/// Runs a fixed number of frames, used after a finish so that any late or repeated event
	/// arrives before counting.
	/// </summary>
	internal static void RunFrames(int count)
	{
		for (int i = 0; i < count; i++)
		{
			PlayerLoop.Frame();
			Thread.Sleep(2);
		}
	}

	BravonexAssetManager NewManager()
	{
		return NewManager(root);
	}

	/// <summary>
	/// New reports the manager through a callback, so frames run until it arrives.
	/// </summary>
	BravonexAssetManager NewManager(string at)
	{
		BravonexAssetManager manager = null;
		BravonexAssetManager.New(at, Index, true, m => manager = m);
		RunUntil(() => manager != null);
		return manager;
	}

	/// <summary>
	/// Cached("") gives the cache folder itself.
	/// </summary>
	string Cached(string path)
	{
		return Path.Combine(Application.persistentDataPath, "cache", path);
	}

	[Fact]
	public void NewLoadsTheIndexAndGetImageGivesTheSpriteAskingWithOneSlashAfterTheRootWithOrWithoutItsOwn()
	{
		BravonexAssetManager manager = null;
		// The root is tried with and without a trailing slash. The asset cache, the cached files
		// and the host's path log are cleared first, so the second pass must fetch again, and both
		// passes must ask for the same single-slash path.
		foreach (var at in new[] { root + "/", root })
		{
			BravonexAssetCache.Instance.Clear();
			if (Directory.Exists(Cached(""))) Directory.Delete(Cached(""), true);
			host.Paths.Clear();
			manager = NewManager(at);

			var instance = manager.GetImage("ev_sakuya_01").Create();
			RunUntil(() => instance.Asset != null);
			Assert.Equal(64, instance.Asset.rect.width);
			Assert.Equal(48, instance.Asset.rect.height);
			Assert.Contains("/image/ev_sakuya_01.png", host.Paths);
		}

		// An unknown key throws at once, with the key named in the message.
		var e = Assert.Throws<Exception>(() => manager.GetImage("no_such_key"));
		Assert.Equal("No such image:no_such_key", e.Message);
	}

	[Fact]
	public void DownloadAllFillsTheCacheAndExistAllSeesIt()
	{
		var manager = NewManager();
		var events = new List<string>();
		manager.UpdateDownload += (current, total) => events.Add(current + "/" + total);
		manager.FinishDownload += () => events.Add("finish");

		manager.DownloadAll();
		RunUntil(() => events.Contains("finish"));
		// Five more frames let any extra event arrive, so the count below is exact.
		RunFrames(5);

		// The sizes come from the assets list: 7917 bytes in 13 files.
		Assert.Equal(14, events.Count);
		// The 14 events are 13 progress reports and the finish; the last report shows all 7917
		// bytes done.
		Assert.Equal(new[] { "7917/7917", "finish" }, events.Skip(12));
		Assert.Equal(File.ReadAllBytes(Path.Combine(novel, "image/ev_sakuya_01.png")), File.ReadAllBytes(Cached("image/ev_sakuya_01.png")));

		bool? exist = null;
		manager.ExistAll(b => exist = b);
		RunUntil(() => exist != null);
		Assert.True(exist);

		// Removing one cached file is enough to make ExistAll answer false.
		File.Delete(Cached("xml/android/s_001.xml"));
		exist = null;
		manager.ExistAll(b => exist = b);
		RunUntil(() => exist != null);
		Assert.False(exist);
	}

	[Fact]
	public void DownloadAllFinishesOnceWhenAFileIsMissingOnTheHost()
	{
		// With s_001.xml gone from the host, 12 progress reports and one finish arrive. The last
		// report shows 7270 of 7917 bytes, so the missing file's 647 bytes are never counted, and
		// ten more frames show the finish is not repeated.
		File.Delete(Path.Combine(novel, "xml/android/s_001.xml"));
		var manager = NewManager();
		var events = new List<string>();
		manager.UpdateDownload += (current, total) => events.Add(current + "/" + total);
		manager.FinishDownload += () => events.Add("finish");

		manager.DownloadAll();
		RunUntil(() => events.Contains("finish"));
		RunFrames(10);

		Assert.Equal(13, events.Count);
		Assert.Equal(new[] { "7270/7917", "finish" }, events.Skip(11));
		Assert.True(File.Exists(Cached("image/ev_sakuya_01.png")));
		Assert.False(File.Exists(Cached("xml/android/s_001.xml")));
	}

	[Fact]
	public void DownloadOfAnEmptyFileAnswersWithAnError()
	{
		// Zero-byte files on the host must end in each download's error callback; the two may
		// finish in either order, hence the sort.
		File.WriteAllBytes(Path.Combine(novel, "image/bg_street.png"), new byte[0]);
		File.WriteAllBytes(Path.Combine(novel, "sound/se_step.wav"), new byte[0]);
		BravonexThreadTrigger.CreateUnlessExist();
		var answers = new List<string>();
		Bravonex.Asset.CreateRaw.New(root, "image/bg_street.png").Download(true, () => answers.Add("raw"), () => answers.Add("raw error"));
		Bravonex.Asset.CreateAudio.New(root, "sound/se_step.wav").Download(true, () => answers.Add("audio"), () => answers.Add("audio error"));

		RunUntil(() => answers.Count == 2);
		Assert.Equal(new[] { "audio error", "raw error" }, answers.OrderBy(a => a));
	}

	[Fact]
	public void StopDownloadEmptiesTheQueue()
	{
		var manager = NewManager();
		int answers = 0;
		// Both items are queued and StopDownload is called before any frame runs; twenty frames
		// later neither callback has fired.
		foreach (var path in new[] { "image/ev_sakuya_01.png", "xml/android/s_001.xml" })
		{
			BravonexAssetDownloadQueue.Instance.Add(BravonexAssetDownloadQueue.Priority.normal, new BravonexAssetDownloadQueue.Item
			{
				url = root + "/" + path,
				onFinish = www => answers++,
				onError = message => answers++,
			});
		}

		manager.StopDownload();
		RunFrames(20);
		Assert.Equal(0, answers);
	}

	[Fact]
	public void NewReadsTheCachedIndexWhenTheHostIsDown()
	{
		// The first manager leaves the index in the cache, so with the host stopped a second New
		// must fall back to it.
		NewManager();
		host.Stop();

		var manager = NewManager();
		Assert.NotNull(manager.GetImage("ev_sakuya_01"));
	}

	/// <summary>
	/// Native libwebp encoders make the test files; each returns the encoded size and hands back a
	/// buffer that must be released with WebPFree.
	/// </summary>
	[DllImport("libwebp.so.7")]
	static extern UIntPtr WebPEncodeLosslessRGBA(byte[] rgba, int width, int height, int stride, out IntPtr output);

	[DllImport("libwebp.so.7")]
	static extern UIntPtr WebPEncodeLosslessRGB(byte[] rgb, int width, int height, int stride, out IntPtr output);

	[DllImport("libwebp.so.7")]
	static extern void WebPFree(IntPtr pointer);

	/// <summary>
	/// The stride is one row in bytes, the width times 4 for RGBA or 3 for RGB; the bytes are
	/// copied into a managed array before the native buffer is freed.
	/// </summary>
	static byte[] Encode(byte[] pixels, int width, int height, bool alpha)
	{
		IntPtr output;
		int bytes = alpha ? 4 : 3;
		var size = alpha
			? WebPEncodeLosslessRGBA(pixels, width, height, width * bytes, out output)
			: WebPEncodeLosslessRGB(pixels, width, height, width * bytes, out output);
		var data = new byte[(int)size];
		Marshal.Copy(output, data, 0, data.Length);
		WebPFree(output);
		return data;
	}

	/// <summary>
	/// The callback gets the pixel index and the channel index of each byte; with 4 bytes a pixel,
	/// byte 9 is pixel 2, channel 1.
	/// </summary>
	static byte[] Pixels(int count, int bytes, Func<int, int, byte> value)
	{
		var pixels = new byte[count * bytes];
		for (int i = 0; i < pixels.Length; i++) pixels[i] = value(i / bytes, i % bytes);
		return pixels;
	}

	[Fact]
	public void WebPDecoderDecodesMergesAndRejectsBrokenFiles()
	{
		// 3x2, every pixel different, alpha below 255 so the file keeps its alpha.
		var rgba = Pixels(6, 4, (p, c) => (byte)(c == 3 ? 100 + p : 40 * p + c));
		var decoder = new WebPDecoder(Encode(rgba, 3, 2, true));
		Assert.True(decoder.HasAlpha);
		var texture = decoder.Convert();
		Assert.Equal((3, 2, TextureFormat.RGBA32), (texture.width, texture.height, texture.format));
		Assert.Equal(rgba, texture.GetPixels32().SelectMany(c => new[] { c.r, c.g, c.b, c.a }));

		// This image is 2x3 where the first was 3x2, so the size check also shows width and height
		// are not swapped.
		var rgb = Pixels(6, 3, (p, c) => (byte)(40 * p + c));
		decoder = new WebPDecoder(Encode(rgb, 2, 3, false));
		Assert.False(decoder.HasAlpha);
		texture = decoder.Convert();
		Assert.Equal((2, 3, TextureFormat.RGB24), (texture.width, texture.height, texture.format));
		Assert.Equal(rgb, texture.GetPixels32().SelectMany(c => new[] { c.r, c.g, c.b }));

		// A 2x1 patch at x=1, y=0 from the top lands in the last rows of the buffer (the
		// texture's first row is the bottom one).
		decoder = new WebPDecoder(Encode(Pixels(16, 4, (p, c) => (byte)(c == 0 ? 255 : c == 3 ? 128 : 0)), 4, 4, true));
		decoder.Merge(Encode(Pixels(2, 4, (p, c) => (byte)(c == 2 ? 255 : c == 3 ? 128 : 0)), 2, 1, true), 1, 0);
		var merged = decoder.Convert().GetPixels32();
		// The base is red with alpha 128 and the patch is blue. Position x=1, y=0 from the top is
		// buffer row 3 of the 4x4 image, giving indices 3*4+1 = 13 and 3*4+2 = 14.
		var blue = new[] { 3 * 4 + 1, 3 * 4 + 2 };
		for (int i = 0; i < 16; i++)
		{
			Assert.Equal(blue.Contains(i) ? (byte)255 : (byte)0, merged[i].b);
			// Red drops to 0 under the patch, so Merge replaces pixels rather than blending them.
			Assert.Equal(blue.Contains(i) ? (byte)0 : (byte)255, merged[i].r);
		}

		// Four arbitrary bytes are not a WebP file.
		Assert.Throws<WebPDecodeException>(() => new WebPDecoder(new byte[] { 1, 2, 3, 4 }));
		// A file with alpha cut short after its header fails as one without alpha does.
		var cut = Encode(rgba, 3, 2, true);
		Assert.Throws<WebPDecodeException>(() => new WebPDecoder(cut.Take(cut.Length - 4).ToArray()));
	}
}
