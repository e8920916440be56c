// Time and attempts, the first solve saved into the world file, and the achievements.
using System.IO;
using System.Text.Json.Nodes;
using UnityEngine;
using Xunit;

public class StatisticsTests
{
	[Fact]
	public void TheFirstSolveSavesTimeAndAttemptsAndTheWorldsAchievementsReachSteam()
	{
		// WorldOne levels 1 and 2 solved before; level 3 ("Climbing Song") is failed once, then solved.
		using (var game = new GameSession(dataDir: Saves.WithSolved("WorldOne", 0, 1)))
		{
			// Level 2 is the third puzzle of WorldOne, the same one read from GamePuzzleList[2]
			// below; puzzles 0 and 1 are already solved in the save.
			game.OpenLevel(2);
			// Launching without moving the staff bird fails, and that flight counts as the first
			// attempt.
			game.Play("key Space", "wait 8");
			Assert.True(game.Logged("**FAILURE**"));
			// Three rows up makes the second flight succeed, which brings attempts to 2.
			game.Play("key UpArrow", "key UpArrow", "key UpArrow", "key Space", "wait 10");
			Assert.True(game.Logged("LEVEL IS COMPLETE"));

			PuzzleElement puzzle = game.Find<LevelLoadingManager>().puzzleLevelList[0].GamePuzzleList[2];
			Assert.True(puzzle.levelIsSolved);
			Assert.Equal(2, puzzle.attempts);
			// The waits alone add up to 18 seconds, so the range 15 to 25 expects the failed
			// flight's time to stay in the total.
			Assert.InRange(puzzle.timeInSeconds, 15f, 25f);
			Assert.Matches(@"^0:\d\d$", puzzle.levelTimeString);

			// Rereading the world file from disk checks what was saved rather than the puzzle in
			// memory.
			JsonNode saved = Saves.Puzzle(Saves.Read(Path.Combine(game.DataDir, "WorldOne.json")), 2);
			Assert.True((bool)saved["levelIsSolved"]);
			Assert.Equal(2, (int)saved["attempts"]);
			Assert.Equal(puzzle.levelTimeString, (string)saved["levelTimeString"]);

			Assert.True(game.Logged("Achievement unlocked: ACH_UNLOCK_WORLD_TWO"));
			Assert.True(game.Logged("Achievement unlocked: ACH_BEAT_WORLD_ONE"));
			// The achievement is also stored as an encrypted PlayerPrefs int with the value 1.
			Assert.Equal(1, PlayerPrefsUtility.GetEncryptedInt("ACH_BEAT_WORLD_ONE"));
			Assert.Empty(EngineDriver.Exceptions);
		}
	}

	[Fact]
	public void ALevelLeftUnsolvedDoesNotKeepCountingIntoTheNextOne()
	{
		using (var game = new GameSession())
		{
			game.OpenLevel(1);
			// Level 1 is left through the pause menu without being solved, and the state check
			// confirms the return to level select.
			game.Play("key Escape", "key DownArrow", "key DownArrow", "key Return", "mouse 1.75 -0.3", "click", "wait 6");
			Assert.Equal(GameStateManager.GameState.LevelSelect, game.State);
			game.Play("key RightArrow", "key RightArrow", "key Return", "wait 5");
			game.Play("key UpArrow", "key RightArrow", "key RightArrow");
			for (int i = 0; i < 5; i++)
				game.Play("key UpArrow");
			game.Play("key Space", "wait 10");
			Assert.True(game.Logged("LEVEL IS COMPLETE"));
			PuzzleElement puzzle = game.Find<LevelLoadingManager>().puzzleLevelList[0].GamePuzzleList[1];
			// The bound holds only if the time from the abandoned visit, with its 6 second wait,
			// is not added to this solving visit.
			Assert.InRange(puzzle.timeInSeconds, 6f, 13f);
		}
	}
}
