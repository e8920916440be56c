/*
 * Walks an umbrella sprite leftward across the screen in a loop while bobbing it up and down with
 * footstep sounds. MoveUmbrellaRoutine moves x and starts or stops BounceRoutine for each
 * crossing. Each routine is tracked by its own CoroutineController so pause events can freeze
 * both. StartUmbrellaRoutine and StopUmbrellaRoutine toggle umbrellaEnabled, which the walk loop
 * checks once per pass.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Umbrella : SPBehavior
{
	private EnvironmentManager environmentManager;

	private AudioSource audioSource;

	private SpriteRenderer spriteRenderer;

	[SerializeField]
	private float spread = 2f;

	[SerializeField]
	private float bounceSpeed = 1f;

	private Vector3 umbrellaStartLocation = new Vector3(11f, -5.2f, 0f);

	private bool bounceEnabled;

	private bool umbrellaEnabled;

	private float startY;

	private float yTop;

	private float yBottom;

	private CoroutineController moveUmbrellaController;

	private CoroutineController bounceController;

	[SerializeField]
	public float apexDelay = 0.1f;

	public float umspeed = 1f;

	public List<AudioClip> feetSounds = new List<AudioClip>();

	/// <summary>
	/// Setting this directly bypasses Start/StopUmbrellaRoutine: clearing it ends the walk loop at
	/// its next pass check without hiding the sprite.
	/// </summary>
	public bool UmbrellaEnabled
	{
		get
		{
			return umbrellaEnabled;
		}
		set
		{
			umbrellaEnabled = value;
		}
	}

	private void OnEnable()
	{
		GameManager.OnPreSetup += OnPreSetup;
		GameManager.OnPauseGame += OnPauseGame;
		GameManager.OnBackToLevelSelect += OnBackToLevelSelect;
		GameManager.OnLoadEnvironment += OnLoadEnvironment;
		LevelLoadingManager.OnMoveToLevel += OnMoveToLevel;
	}

	private void OnDisable()
	{
		GameManager.OnPreSetup -= OnPreSetup;
		GameManager.OnPauseGame -= OnPauseGame;
		GameManager.OnBackToLevelSelect -= OnBackToLevelSelect;
		GameManager.OnLoadEnvironment -= OnLoadEnvironment;
		LevelLoadingManager.OnMoveToLevel -= OnMoveToLevel;
	}

	private void OnPreSetup()
	{
	}

	private void OnPauseGame(GameStateManager.GameState ps, GameStateManager.GameState gs)
	{
		if (gs == GameStateManager.GameState.Paused)
		{
			gamePaused = true;
			if (moveUmbrellaController != null && moveUmbrellaController.state == CoroutineState.Running)
			{
				moveUmbrellaController.Pause();
			}
			if (bounceController != null && bounceController.state == CoroutineState.Running)
			{
				bounceController.Pause();
			}
		}
		else if (gs == GameStateManager.GameState.BirdFlight || gs == GameStateManager.GameState.StaffSetup)
		{
			gamePaused = false;
			if (moveUmbrellaController != null && moveUmbrellaController.state == CoroutineState.Paused)
			{
				moveUmbrellaController.Resume();
			}
			if (bounceController != null && bounceController.state == CoroutineState.Paused)
			{
				bounceController.Resume();
			}
		}
	}

	private void OnBackToLevelSelect()
	{
		StopUmbrellaRoutine();
	}

	private void OnLoadEnvironment()
	{
	}

	private void OnMoveToLevel()
	{
	}

	private void Awake()
	{
		spriteRenderer = GetComponent<SpriteRenderer>();
		environmentManager = GetComponentInParent<EnvironmentManager>();
		audioSource = GetComponent<AudioSource>();
	}

	private void Start()
	{
		spriteRenderer.enabled = false;
		startY = transform.position.y;
		// The bounce band is centred on the starting y; with spread 2 it runs from startY + 1 down
		// to startY - 1.
		yTop = startY + spread / 2f;
		yBottom = startY - spread / 2f;
	}

	public void StartMoving()
	{
		bounceEnabled = true;
		StartCoroutineEx(BounceRoutine(), out bounceController);
	}

	public void StopMoving()
	{
		// Only clears the flag; a running BounceRoutine exits after finishing its current
		// up-and-down cycle.
		bounceEnabled = false;
	}

	private IEnumerator BounceRoutine()
	{
		bounceEnabled = true;
		while (bounceEnabled)
		{
			float y = transform.position.y;
			// Each half moves bounceSpeed units per second. With bounceSpeed 1 and spread 2, a
			// full rise takes about two seconds, then a footstep plays and the apex holds for
			// apexDelay.
			while (y < yTop)
			{
				y += Time.deltaTime * bounceSpeed;
				transform.SetY(y);
				yield return null;
			}
			PlayFeetSound();
			yield return new WaitForSeconds(apexDelay);
			while (y > yBottom)
			{
				y -= Time.deltaTime * bounceSpeed;
				transform.SetY(y);
				yield return null;
			}
			PlayFeetSound();
			yield return new WaitForSeconds(apexDelay);
		}
	}

	private IEnumerator MoveUmbrellaRoutine()
	{
		yield return new WaitForSeconds(1f);
		while (umbrellaEnabled)
		{
			StartMoving();
			float x = transform.position.x;
			// With umspeed 1, a crossing from 14 to -14 takes about 28 unpaused seconds; paused
			// frames leave x unchanged.
			while (x > -14f)
			{
				if (gamePaused)
				{
					yield return null;
					continue;
				}
				x -= Time.deltaTime * umspeed;
				transform.SetX(x);
				yield return null;
			}
			StopMoving();
			// After each crossing the umbrella rests at the left for 15 to 25 seconds, then jumps
			// back to x 14 for the next pass.
			yield return Wait(UnityEngine.Random.Range(15f, 25f));
			transform.SetX(14f);
		}
		transform.SetX(14f);
	}

	private void PlayFeetSound()
	{
		int roll = UnityEngine.Random.Range(0, 100);
		float pitch = UnityEngine.Random.Range(0.9f, 1f);
		audioSource.pitch = pitch;
		// feetSounds must hold at least two clips; the roll picks index 0 or 1, and the pitch
		// varies between 0.9 and 1.
		if (IntExtension.Between(roll, 0, 50))
		{
			audioSource.PlayOneShot(feetSounds[0]);
		}
		else
		{
			audioSource.PlayOneShot(feetSounds[1]);
		}
	}

	public void StartUmbrellaRoutine()
	{
		if (!umbrellaEnabled)
		{
			spriteRenderer.enabled = true;
			umbrellaEnabled = true;
			StartCoroutineEx(MoveUmbrellaRoutine(), out moveUmbrellaController);
		}
	}

	public void StopUmbrellaRoutine()
	{
		// Acts only when enabled: it hides the sprite, returns x to 14 and stops both routines
		// through their controllers.
		if (umbrellaEnabled)
		{
			umbrellaEnabled = false;
			spriteRenderer.enabled = false;
			transform.SetX(14f);
			if (moveUmbrellaController != null && moveUmbrellaController.state != CoroutineState.Finished)
			{
				moveUmbrellaController.Stop();
			}
			if (bounceController != null && bounceController.state != CoroutineState.Finished)
			{
				bounceController.Stop();
			}
		}
	}
}
