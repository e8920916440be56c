/*
 * Checks that the cursor shows after mouse moves and hides after keys. Visibility is read from the
 * first screen line and from Cursor.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class MouseCursorTests
{
	/// <summary>
	/// A screen line, with its indent stripped, must begin with the name followed by a space.
	/// </summary>
	static bool Shows(List<string> screen, string name) { return screen.Any(l => l.TrimStart().StartsWith(name + " ")); }

	[Fact]
	public void AKeyHidesTheCursorAndAMouseMoveShowsItAndClearsTheHighlight()
	{
		using (var game = new GameSession())
		{
			game.Play("wait 2", "key Space", "wait 6");
			Assert.Equal(GameStateManager.GameState.WorldSelect, game.State);
			Assert.EndsWith("cursor shown", game.Screen()[0]);

			game.Play("key RightArrow", "wait 0.5");
			List<string> screen = game.Screen();
			Assert.EndsWith("cursor hidden", screen[0]);
			Assert.True(Shows(screen, "LevelInfoText")); // world one highlighted: "0/3 completed"

			// The move shows the cursor, hides the info text and sets world 0 back to scale one.
			game.Play("mouse 0.5 4.6", "wait 0.5");
			screen = game.Screen();
			Assert.EndsWith("cursor shown", screen[0]);
			Assert.False(Shows(screen, "LevelInfoText"));
			Assert.Equal(Vector3.one, game.Find<LevelSelectManager>().levelSelectWorldList[0].transform.localScale);
			Assert.Empty(EngineDriver.Exceptions);
		}
	}

	[Fact]
	public void ClicksAndUpwardMovesLeaveTheCursorAsItIsAndThePauseMenuHighlightClears()
	{
		using (var game = new GameSession())
		{
			game.OpenLevel(0);
			game.Play("mouse 6 -3", "click");
			Assert.True(Cursor.visible); // a mouse button is no key

			// Going from (6, −3) to (6, −2) changes only Y, so the cursor stays hidden after the
			// key.
			game.Play("key UpArrow", "mouse 6 -2", "wait 0.2");
			Assert.False(Cursor.visible); // only a sideways move counts

			game.Play("key Escape", "key RightArrow");
			TypogenicText resume = game.Find<PauseMenuManager>().optionList[0].GetComponent<TypogenicText>();
			Assert.Equal(GameStateManager.GameState.Paused, game.State);
			Assert.Equal(Color.white, resume.ColorTopLeft);

			// This move changes X, so the cursor shows and unlocks, and Resume turns back to
			// black.
			game.Play("mouse 7 -2", "wait 0.2");
			Assert.True(Cursor.visible);
			Assert.Equal(CursorLockMode.None, Cursor.lockState);
			Assert.Equal(Color.black, resume.ColorTopLeft);
			Assert.Empty(EngineDriver.Exceptions);
		}
	}
}
