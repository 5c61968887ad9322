using System;
using System.IO;
using Bravonex.Helper;
using Server;
using UnityEngine;

// A test of the app against the server stand-in on a free port of this machine, serving the
// sample novel, with a fresh data folder and the stand-in's state cleared; the Player's scenes
// point at that port.
public abstract class HostedTest : IDisposable
{
	protected readonly string folder = Path.Combine(Path.GetTempPath(), "tests-" + Guid.NewGuid().ToString("N"));
	protected readonly AssetHost host;
	protected readonly string root;

	protected HostedTest()
	{
		PlayerLoop.Reset();
		BravonexAssetCache.Instance.Clear();
		Application.persistentDataPath = folder;
		host = AssetTests.StartHost(Path.Combine(AppContext.BaseDirectory, "novel"), out root);
		Player.Scenes.Port = new Uri(root).Port;
	}

	public virtual void Dispose()
	{
		host.Stop();
		PlayerLoop.Reset();
		Directory.Delete(folder, true);
	}

	// Runs the steps and gives what they wrote to the console, where the stand-in logs exceptions.
	protected static string Output(Action steps)
	{
		var output = new StringWriter();
		var console = Console.Out;
		Console.SetOut(output);
		try
		{
			steps();
		}
		finally
		{
			Console.SetOut(console);
		}
		return output.ToString();
	}
}
