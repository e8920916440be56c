// Test helper: starts the game as the start does (SceneBuilder.Start on a new temporary data folder, the repository's
// data/levels) and plays it with the start's own typed commands, keeping the log.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;

public sealed class GameSession : IDisposable
{
	public readonly string DataDir;
	public readonly List<string> Log = new List<string>();

	public GameSession(string version = HostOptions.DefaultVersion, string dataDir = null, string settingsFile = null)
	{
		DataDir = dataDir ?? Saves.NewFolder();
		HostOptions options = HostOptions.ForRepository(DataDir);
		options.Version = version;
		options.SettingsFile = settingsFile;
		options.Seed = 1;
		EngineDriver.Output = Log.Add;
		SceneBuilder.Start(options);
	}

	/// <summary>Runs the start's commands, one a line ("key Space", "wait 2", "mouse 1 2", "click", ...).</summary>
	public void Play(params string[] commands)
	{
		foreach (string command in commands)
			HostCommands.Run(command);
	}

	/// <summary>From the title to the level select of a world (0-based), with the keyboard.</summary>
	public void OpenWorld(int world = 0)
	{
		Play("wait 2", "key Space", "wait 5");
		for (int i = 0; i <= world; i++)
			Play("key RightArrow");
		Play("key Return", "wait 4");
	}

	/// <summary>From the title into a level of a world (both 0-based), in staff setup.</summary>
	public void OpenLevel(int level, int world = 0)
	{
		OpenWorld(world);
		for (int i = 0; i <= level; i++)
			Play("key RightArrow");
		Play("key Return", "wait 5");
	}

	public GameStateManager.GameState State
	{
		get { return GameObject.FindGameObjectWithTag("GameStateManager").GetComponent<GameStateManager>().gameState; }
	}

	public T Find<T>() where T : UnityEngine.Object { return UnityEngine.Object.FindObjectOfType<T>(); }

	public int Count(string text) { return Log.Count(l => l.Contains(text)); }

	public bool Logged(string text) { return Count(text) > 0; }

	/// <summary>What `screen` prints, one line an enabled renderer.</summary>
	public List<string> Screen() { return HostScreen.Describe().ToList(); }

	public void Dispose()
	{
		EngineDriver.Reset();
		EngineDriver.Output = Console.WriteLine;
		if (Directory.Exists(DataDir))
			Directory.Delete(DataDir, true);
	}
}
