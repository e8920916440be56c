/*
 * Zooms the orthographic camera to a fixed size of 4.25 while paused or while the exit/quit prompt
 * is up. It restores the size the camera had at Start on unpause, level leave or prompt hide.
 */
using UnityEngine;

public class MainCamera : SPBehavior
{
	private Camera thisCamera;

	private float normalSize;

	private void OnEnable()
	{
		GameManager.OnPauseGame += OnPauseGame;
		GameManager.OnPreLeaveLevel += OnPreLeaveLevel;
		ExitButton.OnExitQuitButton += OnExitQuitButton;
		ExitButton.OnHideExitQuit += OnHideExitQuit;
	}

	private void OnDisable()
	{
		GameManager.OnPauseGame -= OnPauseGame;
		GameManager.OnPreLeaveLevel -= OnPreLeaveLevel;
		ExitButton.OnExitQuitButton -= OnExitQuitButton;
		ExitButton.OnHideExitQuit -= OnHideExitQuit;
	}

	private void OnPauseGame(GameStateManager.GameState ps, GameStateManager.GameState gs)
	{
		if (gs == GameStateManager.GameState.Paused)
		{
			thisCamera.orthographicSize = 4.25f;
		}
		else
		{
			thisCamera.orthographicSize = normalSize;
		}
	}

	private void OnPreLeaveLevel()
	{
		thisCamera.orthographicSize = normalSize;
	}

	private void OnExitQuitButton(GameStateManager.GameState ps, GameStateManager.GameState gs)
	{
		thisCamera.orthographicSize = 4.25f;
	}

	private void OnHideExitQuit()
	{
		thisCamera.orthographicSize = normalSize;
	}

	private void Awake()
	{
		thisCamera = GetComponent<Camera>();
	}

	private void Start()
	{
		// normalSize is captured in Start, after Awake has found the Camera; any restore that runs
		// before Start would apply 0.
		normalSize = thisCamera.orthographicSize;
	}
}
