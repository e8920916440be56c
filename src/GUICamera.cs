/*
 * Switches image effects on the GUI camera. Pausing blurs the view through TiltShift and turns on
 * NoiseAndScratches, and the exit/quit prompt turns on only the noise. Any non-paused state, or
 * leaving a level, clears them.
 */
using UnityEngine;
using UnityStandardAssets.ImageEffects;

public class GUICamera : SPBehavior
{
	private TiltShift tiltShift;

	private NoiseAndScratches noiseAndScratches;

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
		// Any state other than Paused, including BirdFlight and StaffSetup, clears both effects.
		if (gs == GameStateManager.GameState.Paused)
		{
			tiltShift.blurArea = 10f;
			noiseAndScratches.enabled = true;
		}
		else
		{
			tiltShift.blurArea = 0f;
			noiseAndScratches.enabled = false;
		}
	}

	private void OnPreLeaveLevel()
	{
		tiltShift.blurArea = 0f;
		noiseAndScratches.enabled = false;
	}

	private void OnExitQuitButton(GameStateManager.GameState ps, GameStateManager.GameState gs)
	{
		noiseAndScratches.enabled = true;
	}

	private void OnHideExitQuit()
	{
		noiseAndScratches.enabled = false;
	}

	private void Awake()
	{
		tiltShift = GetComponent<TiltShift>();
		noiseAndScratches = GetComponent<NoiseAndScratches>();
		// Noise is switched off in Awake so it is already off before the first frame.
		noiseAndScratches.enabled = false;
	}

	private void Start()
	{
		tiltShift.blurArea = 0f;
	}
}
