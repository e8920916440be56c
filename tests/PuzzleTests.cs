// A puzzle's setup, its flight, the outcome and the way on to the next level,
// played through the start.
using System.Linq;
using UnityEngine;
using Xunit;

public class PuzzleTests
{
	static StaffBird[] StaffBirds() { return Object.FindObjectsOfType<StaffBird>().OrderBy(b => b.name).ToArray(); }

	static string At(Component c) { return "mouse " + c.transform.position.x + " " + c.transform.position.y; }

	[Fact]
	public void SetupBuildsTheLevelAndTheKeysArrowsAndDragMoveTheBirdsButAStaticBirdRefuses()
	{
		using (var game = new GameSession())
		{
			// WorldOne level 2: Normal (row 6, x -3), Static (row 9, x 0), Normal (row 6, x 3); flight bird 1; nest 10.
			game.OpenLevel(1);
			Assert.Equal(GameStateManager.GameState.StaffSetup, game.State);
			StaffBird[] birds = StaffBirds();
			Assert.Equal(new[] { StaffBird.BirdType.Normal, StaffBird.BirdType.Static, StaffBird.BirdType.Normal }, birds.Select(b => b.birdType));
			Assert.Equal(new[] { 6, 9, 6 }, birds.Select(b => b.currentStaffLocation));
			Assert.Equal(new[] { -3f, 0f, 3f }, birds.Select(b => b.transform.position.x));
			Assert.Single(Object.FindObjectsOfType<Staff>());
			FlightBird flight = Assert.Single(Object.FindObjectsOfType<FlightBird>());
			Assert.Equal(1, flight.BirdValue);
			Assert.True(flight.transform.position.x < -7f);
			BirdNest nest = Assert.Single(Object.FindObjectsOfType<BirdNest>());
			Assert.Equal(10, nest.NestValue);
			Assert.True(nest.transform.position.x > 8f);
			Assert.Empty(Object.FindObjectsOfType<RepeatBars>());

			// Right selects the Static bird: Up only flashes it red.
			game.Play("key RightArrow", "key UpArrow");
			Assert.Equal(9, birds[1].currentStaffLocation);
			Assert.True(birds[1].birdSprite.color.r > 0.8f);
			// Left back to bird 0; Up, Up, Down with the keys, then its up arrow clicked.
			game.Play("key LeftArrow", "key UpArrow", "key W", "key DownArrow");
			Assert.Equal(7, birds[0].currentStaffLocation);
			game.Play(At(birds[0].upArrow), "click");
			Assert.Equal(8, birds[0].currentStaffLocation);
			// A click on the Static bird does not select it: the keys still move bird 0.
			game.Play("wait 1.5", At(birds[1]), "click", "key DownArrow");
			Assert.True(birds[1].birdSprite.color.r > 0.8f);
			Assert.Equal(7, birds[0].currentStaffLocation);
			// Bird 2 dragged up to row 11.
			Transform row11 = birds[2].staff.musicRows[11].transform;
			game.Play(At(birds[2]), "press", "mouse 3 " + (row11.position.y - 0.3f), "mouse 3 " + row11.position.y, "release");
			Assert.Equal(11, birds[2].currentStaffLocation);
			Assert.Equal(row11.position.y, birds[2].transform.position.y);
			Assert.Empty(EngineDriver.Exceptions);
		}
	}

	[Fact]
	public void AStaffBirdReusedOnTheOtherStaffMovesOverThatStaffsRowsOnly()
	{
		using (var game = new GameSession(dataDir: Saves.WithAllUnlocked()))
		{
			// WorldFour level 1 solved, Space on to level 2: a staff bird on each staff, taken from the pool.
			game.OpenLevel(0, 3);
			game.Play("key UpArrow", "key UpArrow", "key RightArrow", "key UpArrow", "key UpArrow", "key Space", "wait 12", "key Space", "wait 8");
			StaffBird bird = StaffBirds().Single(b => b.staff.staffPagePosition == Staff.StaffPagePosition.PageBottom);
			// Dragged up two rows, then Down one; R sets it back.
			game.Play(At(bird), "press", "wait 0.2", "mouse 0 " + bird.staff.musicRows[8].transform.position.y, "wait 0.5", "release", "key DownArrow");
			Assert.Equal(7, bird.currentStaffLocation);
			Assert.Equal(bird.staff.musicRows[7].transform.position.y, bird.transform.position.y);
			game.Play("key R", "wait 2");
			Assert.Equal(GameStateManager.GameState.StaffSetup, game.State);
			Assert.Equal(6, bird.currentStaffLocation);
			Assert.Empty(EngineDriver.Exceptions);
		}
	}

	// One row a bird type or bar (data/levels notes give the keys): each flight bird gains each staff bird's value as it passes.
	[Theory]
	[InlineData(0, 2, "UpArrow UpArrow UpArrow", "Bird value: 5. Nest Value: 5 **SUCCESS**|Bird value: 6. Nest Range: 6 - 8 ||  **SUCCESS**")] // MoveUp, Inbetween
	[InlineData(1, 0, "UpArrow RightArrow UpArrow UpArrow UpArrow UpArrow", "Bird value: 4. Nest Value: 4 **SUCCESS**|Bird value: 8. Nest Value: 8 **SUCCESS**")] // FlyAway, MoveDown, Growing
	[InlineData(2, 0, "UpArrow UpArrow UpArrow UpArrow", "Bird value: 9. Nest Value: 9 **SUCCESS**")] // SoleLine row skipped (bass)
	[InlineData(2, 1, "UpArrow UpArrow RightArrow UpArrow", "Bird value: 12. Nest Value: 12 **SUCCESS**")] // Rest parks the first bird, multiplies the second
	[InlineData(3, 0, "UpArrow UpArrow RightArrow UpArrow UpArrow", "Bird on secret spot|Bird value: 7. Nest Range: 6 - 8 ||  **SUCCESS**")] // Invisible on its row, Double bars
	[InlineData(2, 0, "DownArrow DownArrow DownArrow DownArrow DownArrow RightArrow DownArrow DownArrow DownArrow DownArrow DownArrow DownArrow DownArrow DownArrow", "Bird value: -8. Nest Value: 9 **FAILURE**")] // SoleLine onto the bass bottom row pushes the other bird up
	[InlineData(3, 0, "UpArrow RightArrow UpArrow UpArrow", "Bird *not* on secret spot|!Bird on secret spot|**FAILURE**")] // Invisible off its row, passed twice
	public void FlightAddsEachStaffBirdsValueAsItsTypeSays(int world, int level, string keys, string expected)
	{
		using (var game = new GameSession(dataDir: Saves.WithAllUnlocked()))
		{
			game.OpenLevel(level, world);
			foreach (string k in keys.Split(' '))
				game.Play("key " + k);
			game.Play("key Space", "wait 12");
			// A line starting with ! must not be logged.
			foreach (string line in expected.Split('|'))
				Assert.True(game.Logged(line.TrimStart('!')) != line.StartsWith("!"), line);
			Assert.Equal(!expected.Contains("FAILURE"), game.Logged("LEVEL IS COMPLETE"));
			Assert.Empty(EngineDriver.Exceptions);
		}
	}

	[Fact]
	public void AWrongValueFailsAndResetsToThePreFlightRowsDeleteCutsAFlightShortRResetsFully()
	{
		EngineDriver.LogSounds = true;
		try
		{
			using (var game = new GameSession())
			{
				// WorldOne level 1: flight bird 3, Normal nest 5, staff bird on row 6 (+0).
				game.OpenLevel(0);
				StaffBird bird = StaffBirds()[0];
				FlightBird flight = game.Find<FlightBird>();
				float start = flight.transform.position.x;
				game.Play("key UpArrow", "key Space", "wait 12");
				Assert.True(game.Logged("Bird value: 4. Nest Value: 5 **FAILURE**"));
				Assert.True(game.Logged("Sound: GameManager plays erase_"));
				Assert.Equal(GameStateManager.GameState.StaffSetup, game.State);
				Assert.Equal(7, bird.currentStaffLocation);
				Assert.Equal(3, flight.BirdValue);
				Assert.Equal(start, flight.transform.position.x);

				// Delete just after the flight bird has passed the staff bird: the reset stops the bird's
				// circle animation, so the circle stays clear once the level is set up again.
				SpriteRenderer circle = bird.colorCircle.GetComponent<SpriteRenderer>();
				game.Play("key Return");
				for (int i = 0; i < 200 && circle.color.a == 0f; i++)
					game.Play("wait 0.05");
				game.Play("key Delete", "wait 0.8");
				Assert.True(game.Logged("Short circuiting puzzle"));
				Assert.Equal(GameStateManager.GameState.StaffSetup, game.State);
				Assert.Equal(0f, circle.color.a);
				game.Play("wait 0.7");
				Assert.Equal(GameStateManager.GameState.StaffSetup, game.State);
				Assert.Equal(7, bird.currentStaffLocation);
				Assert.Equal(start, flight.transform.position.x);

				game.Play("key R", "wait 1.5");
				Assert.Equal(6, bird.currentStaffLocation);
				game.Play("key UpArrow", "key UpArrow", "key Space", "wait 14");
				Assert.True(game.Logged("LEVEL IS COMPLETE"));
				Assert.Equal(GameStateManager.GameState.PostPuzzle, game.State);
				Assert.Empty(EngineDriver.Exceptions);
			}
		}
		finally
		{
			EngineDriver.LogSounds = false;
		}
	}

	[Fact]
	public void AClickOnTheNextLevelButtonRunsTheTransitionAndSetsUpTheNextPuzzle()
	{
		using (var game = new GameSession())
		{
			game.OpenLevel(0);
			game.Play("key UpArrow", "key UpArrow", "key Space", "wait 14");
			game.Play(At(game.Find<NextLevelButton>()), "click", "wait 1");
			Assert.True(game.Find<LevelTransitionScreen>().background.enabled);
			game.Play("wait 7");
			GameManager manager = game.Find<GameManager>();
			Assert.Equal(GameStateManager.GameState.StaffSetup, game.State);
			Assert.Equal(1, manager.puzzleToLoad);
			Assert.Equal("Sleepy Neighbour", manager.loadedPuzzle.LevelName);
			Assert.Equal(3, StaffBirds().Length);
			Assert.Empty(EngineDriver.Exceptions);
		}
	}

	// GameManager raised OnBackToLevelSelect a second time after the last puzzle, so level select ran two
	// input loops and every key stepped twice.
	[Fact]
	public void AfterAWorldsLastPuzzleSpaceReturnsToLevelSelectWhereAKeyStepsOneLevel()
	{
		using (var game = new GameSession())
		{
			game.OpenLevel(2);
			game.Play("key UpArrow", "key UpArrow", "key UpArrow", "key Space", "wait 10", "key Space", "wait 8");
			Assert.Equal(GameStateManager.GameState.LevelSelect, game.State);
			game.Play("key RightArrow");
			Assert.Equal(0, game.Find<LevelSelectManager>().HighlightedLevel);
			Assert.Empty(EngineDriver.Exceptions);
		}
	}
}
