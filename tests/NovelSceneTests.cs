using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Bravonex;
using Bravonex.Helper;
using NovelData;
using NovelUI;
using Player;
using Server;
using UnityEngine;
using Xunit;
using static AssetTests;

public class NovelSceneTests : IDisposable
{
	readonly string folder = Path.Combine(Path.GetTempPath(), "novelscenetests-" + Guid.NewGuid().ToString("N"));
	readonly AssetHost host;
	readonly List<string> loaded = new List<string>();

	public NovelSceneTests()
	{
		PlayerLoop.Reset();
		BravonexAssetHogeHoge.Instance.Clear();
		Application.persistentDataPath = folder;
		SaveTests.NewRun<SaveManager>();
		SaveTests.NewRun<ConfigCenter>();
		// Words show whole at once.
		ConfigCenter.Instance.SetFloatField(ConfigCenter.MessageSpeed, 1f);
		BaseNovelController.Load = false;
		BaseNovelController.Jump = false;

		host = StartHost(Path.Combine(AppContext.BaseDirectory, "novel"), out var root);
		Scenes.Port = new Uri(root).Port;
	}

	public void Dispose()
	{
		host.Stop();
		PlayerLoop.Reset();
		Directory.Delete(folder, true);
	}

	static NovelManager Novel { get { return MultiLanguageNovelController.Instance.Novel; } }

	// Composes the Novel scene and runs it to the first word; later scene loads are recorded, and a
	// reloaded Novel is composed again.
	void Start(string text = "Good morning.")
	{
		Scenes.Start("Novel");
		PlayerLoop.SceneLoader = name =>
		{
			loaded.Add(name);
			if (name == "Novel") Scenes.Compose(name);
		};
		WaitFor(text);
	}

	static void WaitFor(string text)
	{
		RunUntil(() => MultiLanguageNovelController.Instance.Novel != null && Novel.Text == text);
	}

	[Fact]
	public void ANewGamePlaysTheSampleFromItsFirstWord()
	{
		Start();
		Assert.Equal("Morning", Novel.Label);
		Assert.Equal(1, Novel.WordId);
		Assert.Equal("Sakuya", Novel.Speaker);
	}
}
