/*
 * Builds puzzles in code and plays them through GameSession, and checks how GameManager creates
 * staves in the live scene. Each test opens its own session, which resets the engine on dispose.
 * Most tests end by asserting that EngineDriver recorded no exceptions.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class LevelAuthoringTests
{
	[Fact]
	public void APuzzleBuiltInCodeLoadsAndPlays()
	{
		var world = ScriptableObject.CreateInstance<PuzzleManager>();
		world.name = "Authored";
		PuzzleElement puzzle = world.AddNewPuzzle();
		var top = new StaffHolder();
		// Treble staff: a flight bird of 3 and a nest of 5, so moving the bird up two rows gives 3
		// + 2 = 5. On the bass staff, a flight bird of 1 needs one row to reach its nest of 2.
		top.AddStaffBird(StaffBird.BirdType.Normal, 6, 0f, Color.red, Staff.NoteSound.B4, 1f);
		top.AddFlightBird(FlightBird.BirdType.Normal, FlightBird.StartLocation.TopLeft, 3, 0f);
		top.AddBirdNest(BirdNest.BirdNestType.Normal, BirdNest.NestLocation.TopRight, 5, 0, 0);
		var bottom = new StaffHolder();
		bottom.AddStaffBird(StaffBird.BirdType.Normal, 6, 0f, Color.blue, Staff.NoteSound.D3, 1f);
		bottom.AddFlightBird(FlightBird.BirdType.Normal, FlightBird.StartLocation.BottomLeft, 1, 0f);
		bottom.AddBirdNest(BirdNest.BirdNestType.Normal, BirdNest.NestLocation.BottomRight, 2, 0, 0);
		puzzle.AddStaff(top, Staff.StaffType.Treble);
		puzzle.AddStaff(bottom, Staff.StaffType.Bass);

		using (var game = new GameSession())
		{
			// LoadPuzzleData acts only in the None, LevelSelect or PostPuzzle state, so not on the title.
			game.OpenWorld();
			// Index 0 is the only puzzle added to the authored world.
			game.Find<GameManager>().LoadPuzzleData(world, 0);
			// top bird up two rows (+2), the bottom staff's bird selected and up one row (+1)
			game.Play("wait 3", "key UpArrow", "key UpArrow", "key RightArrow", "key UpArrow", "key Space", "wait 7");

			Assert.True(game.Logged("Bird value: 5. Nest Value: 5 **SUCCESS**"));
			Assert.True(game.Logged("Bird value: 2. Nest Value: 2 **SUCCESS**"));
			Assert.True(game.Logged("LEVEL IS COMPLETE"));
			Assert.True(puzzle.levelIsSolved);
			Assert.Empty(EngineDriver.Exceptions);
		}
	}

	static GameManager OpenGameScene(GameSession game)
	{
		game.Play("wait 2");
		return game.Find<GameManager>();
	}

	/// <summary>
	/// Sorted by descending height, so the top staff comes first.
	/// </summary>
	static Staff[] Staves() { return Object.FindObjectsOfType<Staff>().OrderBy(s => -s.transform.position.y).ToArray(); }

	[Fact]
	public void NewStavesGoTopThenBottomEachWithANestAFlightBirdAndAStaffBird()
	{
		using (var game = new GameSession())
		{
			GameManager manager = OpenGameScene(game);

			manager.CreateNewStaff();
			manager.CreateNewStaff();
			game.Play("wait 0.5");

			Staff[] staves = Staves();
			// Created staves alternate position: the first goes to the page top at 1.71 and the
			// second to the bottom at −3.
			Assert.Equal(new[] { ("Staff - 0", 1.71f, Staff.StaffPagePosition.PageTop), ("Staff - 1", -3f, Staff.StaffPagePosition.PageBottom) },
				staves.Select(s => (s.name, s.transform.position.y, s.staffPagePosition)));
			foreach (Staff staff in staves)
			{
				float y = staff.transform.position.y;
				BirdNest nest = Assert.Single(staff.birdNestlist);
				FlightBird flight = Assert.Single(staff.flightBirdList);
				StaffBird bird = Assert.Single(staff.staffBirdList);
				// the prefabs' own settings: a nest at the top right, a flight bird of 3 from the top left, a bird on the middle line
				Assert.Equal((staff, 8.4f, y + 3.5f), (nest.staff, nest.transform.position.x, nest.transform.position.y));
				Assert.Equal((staff, 3, -7.6f, y + 3.5f), (flight.Staff, flight.BirdValue, flight.transform.position.x, flight.transform.position.y));
				Assert.Equal((Staff.NoteValue.Zero, y + 1f), (bird.noteValue, bird.transform.position.y));
				Assert.Single(staff.volanteSolution.noteSounds);
			}
			Assert.Empty(EngineDriver.Exceptions);
		}
	}

	[Fact]
	public void AThirdStaffIsRefusedUntilThePuzzleIsUnloaded()
	{
		using (var game = new GameSession())
		{
			GameManager manager = OpenGameScene(game);
			// The third call is refused, which leaves two staves.
			for (int i = 0; i < 3; i++)
				manager.CreateNewStaff();
			Assert.Equal(2, Staves().Length);

			manager.UnloadPuzzle();
			manager.CreateNewStaff();

			Assert.Equal(GameStateManager.GameState.None, game.State);
			// After the unload, the next staff's numbering starts again at 0, and the two earlier
			// staves are still found beside it.
			Assert.Equal(new[] { "Staff - 0", "Staff - 0", "Staff - 1" }, Staves().Select(s => s.name));
		}
	}

	[Fact]
	public void ANewPuzzleStartsWithOneBareTopStaff()
	{
		using (var game = new GameSession())
		{
			OpenGameScene(game).CreateNewPuzzle();

			Staff staff = Assert.Single(Staves());
			Assert.Equal(("Staff - 0", 1.71f), (staff.name, staff.transform.position.y));
			// Concat<Object> joins three lists of different element types, so one Assert.Empty
			// covers birds, flight birds and nests.
			Assert.Empty(staff.staffBirdList.Concat<Object>(staff.flightBirdList).Concat(staff.birdNestlist));
		}
	}
}
