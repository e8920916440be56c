/*
 * Runs a city bus that crosses the screen on a loop while the city environment is active. A level
 * transition resets the bus and starts NewDriveBusRoutine, which on each pass picks a random side
 * and either drives straight across or halts at the bus stop, then hides for a while. Movement
 * tweens run through a CoroutineController so pause events can freeze them. The hand-written wait
 * loops stop counting whenever gamePaused is set.
 */
using System;
using System.Collections;
using UnityEngine;

public class CityBus : SPBehavior
{
	private enum BusMoveDirection
	{
		Left,
		Right
	}

	private enum TargetSpot
	{
		None,
		OffScreen,
		BusStop
	}

	private BusMoveDirection busMoveDirection;

	private EnvironmentManager environmentManager;

	private EnvironmentManager.EnvironmentType environomentType;

	private float targetXSpot;

	private TargetSpot target = TargetSpot.OffScreen;

	private float startX = 20f;

	private float leftTarget = -17f;

	private float rightTarget = 17f;

	public SpriteRenderer busStopSprite;

	private SpriteRenderer spriteRenderer;

	private bool busIsDriving;

	private bool environmentActive;

	private CoroutineController controller;

	private void OnEnable()
	{
		GameManager.OnPreSetup += OnPreSetup;
		GameManager.OnPauseGame += OnPauseGame;
		GameManager.OnBackToLevelSelect += OnBackToLevelSelect;
		EnvironmentManager.OnEnvironmentSetup += OnEnvironmentSetup;
		LevelLoadingManager.OnMoveToLevel += OnMoveToLevel;
		LevelTransitionScreen.OnTransitionOver += OnTransitionOver;
	}

	private void OnDisable()
	{
		GameManager.OnPreSetup -= OnPreSetup;
		GameManager.OnPauseGame -= OnPauseGame;
		GameManager.OnBackToLevelSelect -= OnBackToLevelSelect;
		EnvironmentManager.OnEnvironmentSetup -= OnEnvironmentSetup;
		LevelLoadingManager.OnMoveToLevel -= OnMoveToLevel;
		LevelTransitionScreen.OnTransitionOver -= OnTransitionOver;
	}

	private void OnPreSetup()
	{
	}

	/// <summary>
	/// Only Paused freezes the bus, and only BirdFlight or StaffSetup resume it; any other state
	/// leaves the controller and gamePaused unchanged.
	/// </summary>
	private void OnPauseGame(GameStateManager.GameState ps, GameStateManager.GameState gs)
	{
		if (gs == GameStateManager.GameState.Paused)
		{
			gamePaused = true;
			if (controller != null && controller.state == CoroutineState.Running)
			{
				controller.Pause();
			}
		}
		else if (gs == GameStateManager.GameState.BirdFlight || gs == GameStateManager.GameState.StaffSetup)
		{
			gamePaused = false;
			if (controller != null && controller.state == CoroutineState.Paused)
			{
				controller.Resume();
			}
		}
	}

	private void OnEnvironmentSetup(EnvironmentManager.EnvironmentType t)
	{
		environomentType = t;
		// Activation reads the parent EnvironmentManager's environmentType, and environmentActive
		// is cleared only by OnBackToLevelSelect.
		if (environmentManager.environmentType == EnvironmentManager.EnvironmentType.City)
		{
			environmentActive = true;
		}
	}

	private void OnMoveToLevel()
	{
	}

	private void OnBackToLevelSelect()
	{
		environmentActive = false;
		DisableBus();
	}

	private void OnTransitionOver()
	{
		// Resetting first stops any running drive loop, so the restart leaves a single
		// NewDriveBusRoutine running.
		DisableBus();
		StartBusRoutine();
	}

	private void Awake()
	{
		spriteRenderer = GetComponent<SpriteRenderer>();
		environmentManager = GetComponentInParent<EnvironmentManager>();
	}

	private void Start()
	{
		transform.SetX(startX);
		busStopSprite.enabled = false;
		DisableBus();
	}

	private void DisableBus()
	{
		// Stopping by name works only because StartBusRoutine starts the routine by name; the
		// tween held in controller is stopped separately.
		StopCoroutine("NewDriveBusRoutine");
		if (controller != null && controller.state != CoroutineState.Finished)
		{
			controller.Stop();
		}
		transform.SetX(startX);
		spriteRenderer.enabled = false;
		busStopSprite.enabled = false;
	}

	private void SetTargetSpot()
	{
		// Random.Range(0, 100) yields 0 to 99, and the roll against 0..49 picks the side. A left
		// drive starts at x 20 and heads for -20 with the sprite unflipped; a right drive is the
		// mirror image.
		if (IntExtension.Between(UnityEngine.Random.Range(0, 100), 0, 50 - 1))
		{
			targetXSpot = -20f;
			busMoveDirection = BusMoveDirection.Left;
			transform.SetX(Mathf.Abs(startX));
			spriteRenderer.flipX = false;
		}
		else
		{
			transform.SetX(Mathf.Abs(startX) * -1f);
			busMoveDirection = BusMoveDirection.Right;
			targetXSpot = 20f;
			spriteRenderer.flipX = true;
		}
		if (IntExtension.Between(UnityEngine.Random.Range(0, 100), 0, 50 - 1))
		{
			target = TargetSpot.OffScreen;
		}
		else
		{
			target = TargetSpot.BusStop;
		}
	}

	private IEnumerator NewDriveBusRoutine()
	{
		yield return new WaitForSeconds(4f);
		busIsDriving = true;
		// The condition is checked once per pass, so clearing environmentActive lets the current
		// pass, including its wait, finish before the routine ends.
		while (environmentActive)
		{
			SetTargetSpot();
			spriteRenderer.enabled = true;
			switch (target)
			{
			case TargetSpot.OffScreen:
				yield return StartCoroutineEx(transform.ExtraSmoothStep(transform.position, new Vector3(targetXSpot, transform.position.y), RandomFloat(0.1f, 0.2f)), out controller);
				break;
			case TargetSpot.BusStop:
			{
				float speed = RandomFloat(0.1f, 0.2f);
				// Approach and departure share one random speed. Each new tween replaces the
				// controller out-parameter, so OnPauseGame and DisableBus act on the current one.
				yield return StartCoroutineEx(transform.EaseIn(transform.position, new Vector3(busStopSprite.transform.position.x, transform.position.y), speed), out controller);
				float time = UnityEngine.Random.Range(3f, 10f);
				// While gamePaused, the loop yields without subtracting time, so a 3 to 10 second
				// stop counts only unpaused frames.
				while (time > 0f)
				{
					if (gamePaused)
					{
						yield return null;
						continue;
					}
					time -= Time.deltaTime;
					yield return null;
				}
				yield return StartCoroutineEx(transform.EaseOut(transform.position, new Vector3(targetXSpot, transform.position.y), speed), out controller);
				break;
			}
			}
			spriteRenderer.enabled = false;
			busIsDriving = false;
			float waitTime = UnityEngine.Random.Range(15f, 25f);
			while (waitTime > 0f)
			{
				if (gamePaused)
				{
					yield return null;
					continue;
				}
				waitTime -= Time.deltaTime;
				yield return null;
			}
		}
	}

	public void StartBusRoutine()
	{
		if (environmentActive)
		{
			// The bus stop gets a random x in -8 to 8 each time the routine starts, and stays
			// there for every pass of that run.
			busStopSprite.transform.SetX(UnityEngine.Random.Range(-8f, 8f));
			spriteRenderer.enabled = true;
			busStopSprite.enabled = true;
			spriteRenderer.enabled = true;
			StartCoroutine("NewDriveBusRoutine");
		}
	}
}
