/*
 * Exercises a PuzzleManager world and its PuzzleElement and StaffHolder entries without a scene:
 * list editing, staff and bird holders, and the save that completing a level writes. Each test
 * gets a fresh temporary EngineDriver.DataPath, which Dispose deletes and swaps back. Saved reads
 * WorldOne.json into a new PuzzleManager, so its assertions check the written file rather than the
 * world in memory.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

public class PuzzleListTests : IDisposable
{
	readonly PuzzleManager world;
	/// <summary>
	/// Field initializers run before the constructor body, so this holds the path in use before the
	/// temporary one replaces it.
	/// </summary>
	readonly string keptDataPath = EngineDriver.DataPath;

	public PuzzleListTests()
	{
		EngineDriver.Reset();
		EngineDriver.DataPath = Path.Combine(Path.GetTempPath(), "PuzzleListTests-" + Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(EngineDriver.DataPath);
		world = ScriptableObject.CreateInstance<PuzzleManager>();
		// The saved file takes this name: Saved and the last test look for WorldOne.json.
		world.name = "WorldOne";
	}

	public void Dispose()
	{
		Directory.Delete(EngineDriver.DataPath, true);
		EngineDriver.DataPath = keptDataPath;
	}

	List<PuzzleElement> Puzzles(int count)
	{
		var list = new List<PuzzleElement>();
		for (int i = 0; i < count; i++)
		{
			PuzzleElement puzzle = world.AddNewPuzzle();
			puzzle.LevelName = "Level " + (i + 1);
			list.Add(puzzle);
		}
		return list;
	}

	string[] Names()
	{
		return world.GamePuzzleList.ConvertAll(p => p.LevelName).ToArray();
	}

	PuzzleManager Saved()
	{
		var saved = ScriptableObject.CreateInstance<PuzzleManager>();
		JsonUtility.FromJsonOverwrite(File.ReadAllText(Path.Combine(EngineDriver.DataPath, "WorldOne.json")), saved);
		return saved;
	}

	[Fact]
	public void TheDesignerArrangesThePuzzleList()
	{
		List<PuzzleElement> puzzles = Puzzles(3);

		// Trace: [1, 2, 3]; MoveUp(2) gives [1, 3, 2]; MoveDown(0) gives [3, 1, 2]; removing Level
		// 1 leaves [3, 2].
		world.MoveUp(2);
		world.MoveDown(0);
		world.RemovePuzzle(puzzles[0]);

		Assert.Equal(new[] { "Level 3", "Level 2" }, Names());
	}

	[Theory]
	[InlineData("up", 0)]
	[InlineData("down", 2)]
	[InlineData("remove", -1)]
	public void TheEndsOfTheListAndStrangersStayPut(string change, int index)
	{
		Puzzles(3);

		// Moving the first up, moving the last down, or removing a puzzle not in the list leaves
		// the order as it was.
		if (change == "up")
			world.MoveUp(index);
		else if (change == "down")
			world.MoveDown(index);
		else
			world.RemovePuzzle(new PuzzleElement());

		Assert.Equal(new[] { "Level 1", "Level 2", "Level 3" }, Names());
	}

	[Fact]
	public void APuzzleTakesAndDropsStaves()
	{
		PuzzleElement puzzle = world.AddNewPuzzle();
		StaffHolder top = new StaffHolder(), bottom = new StaffHolder();

		puzzle.AddStaff(top, Staff.StaffType.Treble);
		puzzle.AddStaff(bottom, Staff.StaffType.Bass);
		puzzle.AddStaff(bottom, Staff.StaffType.Bass);
		// Trace: the second add of bottom is kept, giving [top, bottom, bottom], and RemoveStaff
		// takes out one, leaving [top, bottom]. Bottom keeps the Bass type that AddStaff gave it.
		puzzle.RemoveStaff(bottom);

		Assert.Equal(new[] { top, bottom }, puzzle.staffList);
		Assert.Equal(Staff.StaffType.Bass, bottom.StaffType);
	}

	[Fact]
	public void AStaffHolderCollectsItsBirdsNestsAndBars()
	{
		var staff = new StaffHolder();

		staff.AddStaffBird(StaffBird.BirdType.MoveUp, 4, -1.5f, Color.green, Staff.NoteSound.C4, 2f);
		staff.AddStaffBird(StaffBird.BirdType.Invisible, 6, 1f, Color.blue, Staff.NoteSound.E4, 0.5f, Staff.NoteSound.G4);
		staff.AddFlightBird(FlightBird.BirdType.Persistant, FlightBird.StartLocation.TopRight, 5, 1.5f);
		staff.AddBirdNest(BirdNest.BirdNestType.Inbetween, BirdNest.NestLocation.BottomLeft, 0, 3, 7);
		staff.AddRepeatBars(RepeatBars.RepeatBarsType.Double, -2f, 2.5f);

		StaffBirdHolder first = staff.staffBirdList[0], second = staff.staffBirdList[1];
		// The first bird was added with no invisible sound and is expected to get E2.
		Assert.Equal((StaffBird.BirdType.MoveUp, 4, -1.5f, Color.green, Staff.NoteSound.C4, 2f, Staff.NoteSound.E2),
			(first.birdType, first.staffStartLocation, first.birdStartXPosition, first.circleColor, first.noteSound, first.restPauseTime, first.invisibleSound));
		Assert.Equal((StaffBird.BirdType.Invisible, 6, 1f, Color.blue, Staff.NoteSound.E4, 0.5f, Staff.NoteSound.G4),
			(second.birdType, second.staffStartLocation, second.birdStartXPosition, second.circleColor, second.noteSound, second.restPauseTime, second.invisibleSound));
		FlightBirdHolder flight = staff.flightBirdList[0];
		Assert.Equal((FlightBird.BirdType.Persistant, FlightBird.StartLocation.TopRight, 5, 1.5f),
			(flight.birdType, flight.startLocation, flight.birdValue, flight.nextFlightDelay));
		BirdNestHolder nest = staff.birdNestList[0];
		Assert.Equal((BirdNest.BirdNestType.Inbetween, BirdNest.NestLocation.BottomLeft, 0, 3, 7),
			(nest.birdNestType, nest.nestLocation, nest.nestValue, nest.bottomValue, nest.topValue));
		RepeatBarsHolder bars = staff.repeatBarsList[0];
		Assert.Equal((RepeatBars.RepeatBarsType.Double, -2f, 2.5f), (bars.repeatBarsType, bars.leftBarXPosition, bars.rightBarXPosition));
	}

	[Fact]
	public void CompletingALevelSavesTheWholeWorld()
	{
		PuzzleElement puzzle = Puzzles(2)[1];
		// CompleteLevel saves through this link, so the test sets it by hand.
		puzzle.PuzzleManager = world;
		var staff = new StaffHolder();
		staff.AddFlightBird(FlightBird.BirdType.Normal, FlightBird.StartLocation.BottomLeft, 4, 0.5f);
		puzzle.AddStaff(staff, Staff.StaffType.Bass);
		puzzle.AddAttempt();
		puzzle.AddAttempt();

		// The attempts passed are the two counted by the AddAttempt calls.
		puzzle.CompleteLevel(42.5f, "0:42", puzzle.attempts);

		PuzzleManager saved = Saved();
		// The file holds the whole world, including the untouched first puzzle, and the completed
		// puzzle's staff and flight bird come back too.
		Assert.Equal(new[] { "Level 1", "Level 2" }, saved.GamePuzzleList.ConvertAll(p => p.LevelName));
		PuzzleElement level = saved.GamePuzzleList[1];
		Assert.Equal((true, 42.5f, "0:42", 2), (level.levelIsSolved, level.timeInSeconds, level.levelTimeString, level.attempts));
		Assert.Equal(Staff.StaffType.Bass, level.staffList[0].staffType);
		Assert.Equal(4, level.staffList[0].flightBirdList[0].birdValue);
	}

	[Fact]
	public void EachCompletionRewritesTheFileAndCountsTowardsCompletedLevels()
	{
		List<PuzzleElement> puzzles = Puzzles(3);
		foreach (PuzzleElement p in puzzles)
			p.PuzzleManager = world;

		// Each completion rewrites the file: one solved after the first call and two after the
		// second, matching the count in memory.
		puzzles[0].CompleteLevel(10f, "0:10", 1);
		Assert.Equal(1, Saved().CompletedLevels());
		puzzles[2].CompleteLevel(20f, "0:20", 2);

		Assert.Equal(2, Saved().CompletedLevels());
		Assert.Equal(2, world.CompletedLevels());
	}

	[Fact]
	public void ANewPuzzleIsNotTiedToItsWorldSoCannotBeCompleted()
	{
		PuzzleElement puzzle = world.AddNewPuzzle();

		// With PuzzleManager unset, CompleteLevel throws and no file is written.
		Assert.Throws<NullReferenceException>(() => puzzle.CompleteLevel(1f, "0:01", 1));
		Assert.False(File.Exists(Path.Combine(EngineDriver.DataPath, "WorldOne.json")));
	}
}
