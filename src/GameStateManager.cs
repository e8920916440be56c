/*
 * Holds the current game phase in a public field; the pause menu reads it to route keyboard input
 * and writes PreQuit, PreLevelQuit and Paused into it directly.
 */
using UnityEngine;

public class GameStateManager : SPBehavior
{
	public GameState gameState;

	public enum GameState
	{
		None = 0,
		TitleScreen = 1,
		Settings = 2,
		WorldSelect = 3,
		LevelSelect = 4,
		PreSetup = 5,
		StaffSetup = 6,
		PreFlight = 7,
		BirdFlight = 8,
		Paused = 9,
		BirdSuccess = 10,
		Playback = 11,
		PostPuzzle = 12,
		BirdFailed = 13,
		Resetting = 14,
		PreQuit = 15,
		Quitting = 16,
		PreLevelQuit = 17,
	}

	void OnEnable()
	{
		GameManager.OnPostPuzzle 			+= OnPostPuzzle;
	}

	void OnDisable()
	{
		GameManager.OnPostPuzzle 			-= OnPostPuzzle;
	}

	void OnPostPuzzle()
	{
	}
}
