/*
 * Plays the first level of WorldOne through GameSession and reads the rendered screen as text
 * lines to check the tutorial overlay. Seen returns the first line whose trimmed text starts with
 * an object name followed by a space, or null when there is none. The tests then look for text,
 * alpha and sprite fragments in that line.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class TutorialTests
{
	static string Seen(List<string> screen, string name)
	{
		// The trailing space stops a name such as TutorialText1 from also matching a longer name
		// that begins with it.
		return screen.FirstOrDefault(l => l.TrimStart().StartsWith(name + " "));
	}

	[Fact]
	public void TheFirstValueGainedPausesTheFlightAndShowsTheSumWithATick()
	{
		using (var game = new GameSession())
		{
			// WorldOne "First Flight": the staff bird up two rows (+2) for the flight bird's 3
			game.OpenLevel(0);
			game.Play("key UpArrow", "key UpArrow", "key Space", "wait 3");
			Assert.True(game.Logged("Run basic tutorial"));
			FlightBird bird = game.Find<FlightBird>();
			float pausedAt = bird.transform.position.x;

			game.Play("wait 2.8");
			List<string> screen = game.Screen();
			// The bird's x is unchanged after 2.8 more seconds, which shows the flight stays
			// paused while the sum is on screen.
			Assert.Equal(pausedAt, bird.transform.position.x);
			string[] sum = { "3", " + ", "2", " = ", "5" };
			for (int i = 0; i < sum.Length; i++)
				Assert.Contains("text \"" + sum[i] + "\" alpha 1.00", Seen(screen, "TutorialText" + i));
			Assert.Contains("sprite tutorial_correct", Seen(screen, "TutorialCheck"));

			game.Play("wait 8");
			Assert.True(bird.transform.position.x > pausedAt + 5f);
			Assert.Null(Seen(game.Screen(), "TutorialCheck"));
			Assert.True(game.Logged("Bird value: 5. Nest Value: 5 **SUCCESS**"));
			Assert.Empty(EngineDriver.Exceptions);
		}
	}

	[Fact]
	public void AWrongSumShowsTheCrossAndTheTutorialCannotBePaused()
	{
		using (var game = new GameSession())
		{
			game.OpenLevel(0);
			game.Play("key UpArrow", "key Space", "wait 3.5", "key Escape", "wait 2.3");
			List<string> screen = game.Screen();
			Assert.Contains("text \"4\"", Seen(screen, "TutorialText4"));
			Assert.Contains("sprite tutorial_wrong", Seen(screen, "TutorialCheck"));
			// Escape during the tutorial logs no pause, and the state stays BirdFlight.
			Assert.False(game.Logged("PAUSING GAME"));
			Assert.Equal(GameStateManager.GameState.BirdFlight, game.State);

			game.Play("wait 8");
			Assert.True(game.Logged("Bird value: 4. Nest Value: 5 **FAILURE**"));
			Assert.Empty(EngineDriver.Exceptions);
		}
	}
}
