// The world files in the data folder, across runs and versions. Also the save-folder helpers
// the other tests share (a player's earlier progress, written as the game itself would have left it).
using System;
using System.IO;
using System.Text.Json.Nodes;
using UnityEngine;
using Xunit;

static class Saves
{
	public static string NewFolder() { return Path.Combine(Path.GetTempPath(), "birdgame-test-" + Guid.NewGuid().ToString("N")); }

	public static JsonNode Read(string file) { return JsonNode.Parse(File.ReadAllText(file)); }

	public static JsonNode Puzzle(JsonNode world, int i) { return world["GamePuzzleList"][i]; }

	/// <summary>A data folder whose world file (from data/levels) has these puzzles solved.</summary>
	public static string WithSolved(string world, params int[] solved)
	{
		string dir = NewFolder();
		Directory.CreateDirectory(dir);
		JsonNode w = Read(Path.Combine(HostOptions.ResolveDataPath(Path.Combine("data", "levels")), world + ".json"));
		foreach (int i in solved)
		{
			Puzzle(w, i)["levelIsSolved"] = true;
			Puzzle(w, i)["attempts"] = 2;
			Puzzle(w, i)["levelTimeString"] = "0:42";
		}
		File.WriteAllText(Path.Combine(dir, world + ".json"), w.ToJsonString());
		return dir;
	}

	/// <summary>A data folder where the player has turned on "unlock all" in the settings.</summary>
	public static string WithAllUnlocked()
	{
		string dir = NewFolder();
		EngineDriver.DataPath = dir;
		PlayerPrefsUtility.SetEncryptedInt("unlockall", 1);
		return dir;
	}
}

public class WorldFileTests
{
	static int NestValue(PuzzleElement p) { return p.staffList[0].birdNestList[0].nestValue; }

	[Fact]
	public void TheFirstRunWritesTheWorldFilesTheNextReadsThemAndANewVersionRefreshesOnlyUnsolvedPuzzles()
	{
		string dir = Saves.NewFolder();
		string worldOne = Path.Combine(dir, "WorldOne.json");
		try
		{
			new GameSession(dataDir: dir).Play("wait 1.5");
			foreach (string w in new[] { "WorldOne", "WorldTwo", "WorldThree", "WorldFour" })
				Assert.True(File.Exists(Path.Combine(dir, w + ".json")), w);
			Assert.Empty(EngineDriver.Exceptions);

			// What the player left: level 1 solved with its nest changed, level 2 (unsolved) changed too.
			JsonNode saved = Saves.Read(worldOne);
			Saves.Puzzle(saved, 0)["levelIsSolved"] = true;
			Saves.Puzzle(saved, 0)["staffList"][0]["birdNestList"][0]["nestValue"] = 4;
			Saves.Puzzle(saved, 1)["staffList"][0]["birdNestList"][0]["nestValue"] = 11;
			File.WriteAllText(worldOne, saved.ToJsonString());

			// A second run of the same version (a new process: ApplyUpdate starts false) reads the file as it is.
			Loader.ApplyUpdate = false;
			GameSession second = new GameSession(dataDir: dir);
			second.Play("wait 1.5");
			PuzzleManager w1 = second.Find<LevelLoadingManager>().puzzleLevelList[0];
			Assert.True(w1.GamePuzzleList[0].levelIsSolved);
			Assert.Equal(4, NestValue(w1.GamePuzzleList[0]));
			Assert.Equal(11, NestValue(w1.GamePuzzleList[1]));
			Assert.False(second.Logged("Applying Update"));

			// A new version: the unsolved puzzle comes back from data/levels, the solved one is kept, and the file says so.
			using (GameSession third = new GameSession("v.2.0", dir))
			{
				third.Play("wait 1.5");
				Assert.True(third.Logged("World 0, Level 0 has been solved. Not updating"));
				Assert.True(third.Logged("Updating puzzle: World 0, Level 1"));
				JsonNode after = Saves.Read(worldOne);
				Assert.True((bool)Saves.Puzzle(after, 0)["levelIsSolved"]);
				Assert.Equal(4, (int)Saves.Puzzle(after, 0)["staffList"][0]["birdNestList"][0]["nestValue"]);
				Assert.Equal(10, (int)Saves.Puzzle(after, 1)["staffList"][0]["birdNestList"][0]["nestValue"]);
				Assert.Equal("v.2.0", PlayerPrefsUtility.GetEncryptedString("version"));
				Assert.Empty(EngineDriver.Exceptions);
			}
		}
		finally
		{
			if (Directory.Exists(dir))
				Directory.Delete(dir, true);
		}
	}
}
