// The pause menu, back to level select, and the quit prompt, played through the start.
using System.Linq;
using UnityEngine;
using UnityStandardAssets.ImageEffects;
using Xunit;

public class PauseMenuTests
{
	static bool Shown(Component c) { return c.GetComponent<Renderer>().enabled; }

	static float[] FlightBirdXs() { return Object.FindObjectsOfType<FlightBird>().Select(b => b.transform.position.x).ToArray(); }

	[Fact]
	public void EscapeOrIPausesSetupAndFlightAndResumeGoesOnWhereItWas()
	{
		using (var game = new GameSession())
		{
			// WorldOne level 3 "Climbing Song": MoveUp bird up three rows solves it.
			game.OpenLevel(2);
			game.Play("key UpArrow", "key Escape");
			Assert.Equal(GameStateManager.GameState.Paused, game.State);
			game.Play("key UpArrow", "key Escape", "wait 0.1");
			Assert.Equal(GameStateManager.GameState.StaffSetup, game.State);
			game.Play("key UpArrow", "key UpArrow", "key Space", "wait 1.5", "key I");

			PauseMenuManager menu = game.Find<PauseMenuManager>();
			Assert.Equal(GameStateManager.GameState.Paused, game.State);
			Assert.True(menu.background.enabled);
			Assert.All(menu.optionList, b => Assert.True(Shown(b)));
			Assert.Equal(4.25f, Camera.main.orthographicSize);
			float[] birds = FlightBirdXs();
			float bus = game.Find<CityBus>().transform.position.x;
			game.Play("wait 2");
			Assert.Equal(birds, FlightBirdXs());
			Assert.Equal(bus, game.Find<CityBus>().transform.position.x);

			// Down, Down, Up: Resume highlighted; Return acts.
			game.Play("key DownArrow", "key DownArrow", "key UpArrow");
			Assert.Equal(Color.white, menu.optionList[0].GetComponent<TypogenicText>().ColorTopLeft);
			game.Play("key Return", "wait 0.1");
			Assert.Equal(GameStateManager.GameState.BirdFlight, game.State);
			Assert.False(menu.background.enabled);
			Assert.Equal(SceneBuilder.CameraSize, Camera.main.orthographicSize);
			game.Play("wait 10");
			Assert.True(game.Logged("Bird value: 6. Nest Range: 6 - 8"));
			Assert.True(game.Logged("LEVEL IS COMPLETE"));
			Assert.Empty(EngineDriver.Exceptions);
		}
	}

	[Fact]
	public void LevelSelectAsksThenBackReturnsToPauseAndLevelsLeavesTheLevel()
	{
		using (var game = new GameSession())
		{
			game.OpenLevel(0);
			BackToLvlsManager ask = game.Find<BackToLvlsManager>();
			PauseMenuManager menu = game.Find<PauseMenuManager>();
			game.Play("key Escape", "key DownArrow", "key DownArrow", "key Return");
			Assert.Equal(GameStateManager.GameState.PreLevelQuit, game.State);
			Assert.All(ask.buttonList, b => Assert.True(Shown(b)));
			Assert.All(menu.optionList, b => Assert.False(Shown(b)));

			// Escape is Back: the pause menu again, still paused (the same key does not also resume).
			game.Play("key Escape", "wait 0.1");
			Assert.Equal(GameStateManager.GameState.Paused, game.State);
			Assert.All(ask.buttonList, b => Assert.False(Shown(b)));
			Assert.All(menu.optionList, b => Assert.True(Shown(b)));

			// A click on Level select, then on "levels".
			game.Play("mouse 0 0", "click", "mouse 1.75 -0.3", "click", "wait 6");
			Assert.Equal(GameStateManager.GameState.LevelSelect, game.State);
			Assert.Empty(Object.FindObjectsOfType<StaffBird>());
			// WorldOne's three level birds are shown again.
			Assert.Equal(3, Object.FindObjectsOfType<LevelSelectBird>().Count(b => b.GetComponent<SpriteRenderer>().enabled));
			CityBus bus = game.Find<CityBus>();
			Umbrella umbrella = game.Find<Umbrella>();
			Vector3 at = umbrella.transform.position;
			game.Play("wait 2");
			Assert.False(bus.GetComponent<SpriteRenderer>().enabled);
			Assert.Equal(at, umbrella.transform.position);
			Assert.False(umbrella.GetComponent<SpriteRenderer>().enabled);
			Assert.Equal(SceneBuilder.CameraSize, Camera.main.orthographicSize);

			// The tutorial was left unsolved; level 2 has none, so Escape pauses its flight.
			game.Play("key RightArrow", "key RightArrow", "key Return", "wait 5", "key Space", "wait 3", "key Escape", "wait 0.1");
			Assert.Equal(GameStateManager.GameState.Paused, game.State);
			Assert.Empty(EngineDriver.Exceptions);
		}
	}

	[Fact]
	public void QuitPromptFromWorldSelectAndFromThePauseMenu()
	{
		using (var game = new GameSession())
		{
			game.Play("wait 2", "key Space", "wait 5", "key Escape", "wait 0.1");
			QuitMenuManager quit = game.Find<QuitMenuManager>();
			NoiseAndScratches noise = game.Find<NoiseAndScratches>();
			Assert.Equal(GameStateManager.GameState.PreQuit, game.State);
			Assert.True(quit.quitHeaderRenderer.enabled);
			Assert.All(quit.quitOptionList, b => Assert.True(Shown(b)));
			Assert.True(noise.enabled);
			Assert.Equal(4.25f, Camera.main.orthographicSize);

			// A press on "quit" dragged off it and released there does not quit.
			game.Play("mouse 1.75 -0.3", "press", "mouse 1.75 2", "release", "wait 1");
			Assert.Equal(GameStateManager.GameState.PreQuit, game.State);
			Assert.False(EngineDriver.QuitRequested);

			// Escape is Resume: the prompt closes and world select takes keys again.
			game.Play("key Escape", "wait 0.1");
			Assert.Equal(GameStateManager.GameState.WorldSelect, game.State);
			Assert.False(quit.quitHeaderRenderer.enabled);
			Assert.False(noise.enabled);
			Assert.Equal(SceneBuilder.CameraSize, Camera.main.orthographicSize);
			game.Play("key RightArrow", "key Return", "wait 4", "key RightArrow", "key Return", "wait 5");
			Assert.Equal(GameStateManager.GameState.StaffSetup, game.State);

			// Pause menu Quit (Up from nothing wraps to it); Escape back to the pause menu.
			game.Play("key Escape", "key UpArrow", "key Return");
			Assert.Equal(GameStateManager.GameState.PreQuit, game.State);
			Assert.All(quit.quitOptionList, b => Assert.True(Shown(b)));
			Assert.True(noise.enabled);
			game.Play("key Escape", "wait 0.1");
			Assert.Equal(GameStateManager.GameState.Paused, game.State);
			Assert.All(quit.quitOptionList, b => Assert.False(Shown(b)));
			Assert.False(EngineDriver.QuitRequested);

			// Quit again, Right Right highlights "quit", Return: fade out, then Application.Quit.
			game.Play("key UpArrow", "key Return", "key RightArrow", "key RightArrow", "key Return", "wait 1");
			Assert.True(game.Logged("Application.Quit"));
			Assert.True(EngineDriver.QuitRequested);
			Assert.Equal(1f, game.Find<GameManager>().fadeScreen.color.a, 2);
			Assert.Empty(EngineDriver.Exceptions);
		}
	}

	[Fact]
	public void ReturnWithNothingHighlightedAndEscapeDuringTheTutorialOrAfterTheLevelDoNothing()
	{
		using (var game = new GameSession())
		{
			// WorldOne level 1 "First Flight" (tutorial).
			game.OpenLevel(0);
			game.Play("key Escape", "key Return", "wait 0.1");
			Assert.Equal(GameStateManager.GameState.Paused, game.State);
			// A highlight, then a mouse move: the highlight is cleared but its place is kept.
			PauseMenuManager menu = game.Find<PauseMenuManager>();
			game.Play("key DownArrow", "mouse 3 -3");
			Assert.Equal(Color.black, menu.optionList[0].GetComponent<TypogenicText>().ColorTopLeft);
			Assert.Equal(0, menu.HighlightedPauseMenuOption);
			game.Play("key Escape", "wait 0.1");
			Assert.Equal(GameStateManager.GameState.StaffSetup, game.State);

			game.Play("key UpArrow", "key UpArrow", "key Space", "wait 4");
			Assert.True(game.Logged("Run basic tutorial"));
			game.Play("key Escape", "wait 0.1");
			Assert.Equal(GameStateManager.GameState.BirdFlight, game.State);
			game.Play("wait 10");
			Assert.True(game.Logged("LEVEL IS COMPLETE"));
			game.Play("key Escape", "wait 0.1");
			Assert.NotEqual(GameStateManager.GameState.Paused, game.State);
			Assert.False(menu.background.enabled);
			Assert.Empty(EngineDriver.Exceptions);
		}
	}
}
