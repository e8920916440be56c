using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>Reaching later worlds as a player does: unlock all in the settings, then world and level select.</summary>
public static class UnlockedWorlds
{
	/// <summary>From the loader into level `level` (0-based) of world `world` (0-based), in staff setup.</summary>
	public static void OpenLevel(GameSession game, int world, int level)
	{
		// settings button, down to "unlock all", four presses of Return; the scene reloads
		game.Play("wait 2", "key Space", "wait 5", "mouse 8.1 4.3", "click", "key DownArrow", "key DownArrow",
			"key Return", "key Return", "key Return", "key Return", "wait 6");
		game.OpenLevel(level, world);
		Assert.Equal(GameStateManager.GameState.StaffSetup, game.State);
	}
}

public class RepeatBarsTests
{
	[Fact]
	public void ASingleBarSendsTheBirdBackToItsStartOnce()
	{
		using (var game = new GameSession())
		{
			// WorldTwo "Once More": the bird before the bar (+2) counts twice, the one after it (+3) once
			UnlockedWorlds.OpenLevel(game, 1, 1);
			game.Play("key UpArrow", "key UpArrow", "key RightArrow", "key UpArrow", "key UpArrow", "key UpArrow", "key Space", "wait 12");

			Assert.True(game.Logged("Bird value: 7. Nest Value: 7 **SUCCESS**"));
			Assert.True(game.Logged("LEVEL IS COMPLETE"));
			Assert.Empty(EngineDriver.Exceptions);
		}
	}

	[Fact]
	public void ADoubleBarSendsTheBirdToTheLeftBarAgainAfterAReset()
	{
		using (var game = new GameSession())
		{
			// WorldFour "Hidden Stone". First flight: the Invisible bird is off its secret row, so the
			// bird is garbled and fails; it has passed the right bar, which must forget it on the reset.
			UnlockedWorlds.OpenLevel(game, 3, 0);
			game.Play("key RightArrow", "key UpArrow", "key UpArrow", "key Space", "wait 12");
			Assert.True(game.Logged("Flight bird failed. Resetting"));
			Assert.Equal(GameStateManager.GameState.StaffSetup, game.State);

			// Second flight: the Invisible bird (selected again after the reset) on its secret D5.
			int start = game.Log.Count;
			game.Play("key UpArrow", "key UpArrow", "key Space", "wait 3.3");
			FlightBird bird = game.Find<FlightBird>();
			// sent back from the right bar (x 2) to the left bar (x -3)
			Assert.InRange(bird.transform.position.x, -3.1f, -2f);
			game.Play("wait 8");

			Assert.Equal(2, game.Log.Skip(start).Count(l => l.Contains("Bird on secret spot")));
			Assert.True(game.Logged("Bird value: 7. Nest Range: 6 - 8 ||  **SUCCESS**"));
			Assert.Empty(EngineDriver.Exceptions);
		}
	}
}
