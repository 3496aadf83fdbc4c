// Base of the tests: one at a time, each with a fresh data folder, a fresh world booted through the host and the same random numbers.
using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public abstract class GameTest : IDisposable
{
	protected readonly string dataFolder = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));
	protected Host host;

	protected GameTest()
	{
		Directory.CreateDirectory(dataFolder);
		Engine.DataFolder = dataFolder;
		Engine.Reset();
		UnityEngine.Random.seed = 0;
	}

	// Boots a scene (scene 0 by default) and lets it settle.
	protected Host Boot(string scene = "Loader")
	{
		host = Host.Boot(scene);
		host.RunFrames(Host.SettleFrames);
		return host;
	}

	protected string Do(params string[] commands)
	{
		string output = "";
		foreach (string c in commands) output += host.Exec(c);
		return output;
	}

	public virtual void Dispose()
	{
		try { Directory.Delete(dataFolder, true); } catch (Exception) { }
	}
}
