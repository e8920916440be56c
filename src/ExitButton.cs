using UnityEngine;
using System.Collections;

/// <summary>
/// Opens and closes the quit prompt from world select (on the object tagged ExitButton).
/// ShowPreQuit remembers the state it came from and HidePreQuit puts it back.
/// </summary>
public class ExitButton : SPBehavior
{
	public delegate void PreExitQuitButtonDelegate();
	public static event PreExitQuitButtonDelegate OnPreExitQuitButton;

	public delegate void ExitQuitButtonDelegate(GameStateManager.GameState previousState, GameStateManager.GameState currentState);
	public static event ExitQuitButtonDelegate OnExitQuitButton;

	public delegate void HideExitQuitDelegate();
	public static event HideExitQuitDelegate OnHideExitQuit;

	private GameStateManager gameStateManager;
	private GameStateManager.GameState previousGameState;
	private bool promptShowing;

	void Awake()
	{
		gameStateManager = GameObject.FindGameObjectWithTag("GameStateManager").GetComponent<GameStateManager>();
	}

	public void ShowPreQuit()
	{
		if (promptShowing)
		{
			return;
		}

		promptShowing = true;

		if (OnPreExitQuitButton != null)
		{
			OnPreExitQuitButton();
		}

		previousGameState = gameStateManager.gameState;
		gameStateManager.gameState = GameStateManager.GameState.PreQuit;

		StartCoroutine(ShowPromptRoutine());
	}

	public void HidePreQuit()
	{
		if (!promptShowing)
		{
			return;
		}

		promptShowing = false;

		if (OnHideExitQuit != null)
		{
			OnHideExitQuit();
		}

		StartCoroutine(RestoreStateRoutine());
	}

	/// <summary>
	/// The prompt opens on the next frame. The quit menu reads keys as soon as it opens, and would
	/// otherwise take the same Escape press that opened it as its own "resume".
	/// </summary>
	private IEnumerator ShowPromptRoutine()
	{
		yield return null;

		if (promptShowing && OnExitQuitButton != null)
		{
			OnExitQuitButton(previousGameState, GameStateManager.GameState.PreQuit);
		}
	}

	/// <summary>
	/// The remembered state comes back on the next frame, for the same reason: the key press that
	/// closed the prompt must not reach world select and open it again.
	/// </summary>
	private IEnumerator RestoreStateRoutine()
	{
		yield return null;

		if (!promptShowing)
		{
			gameStateManager.gameState = previousGameState;
		}
	}
}
