/*
 * Runs a pickup truck that, once started, repeatedly enters from a random side, drives to a random
 * pit stop, waits, leaves by the far side and stays hidden for a while. NewDriveTruckRoutine owns
 * that loop, while TruckRumbleRoutine jitters the sprite vertically and FadeAudio ramps the engine
 * sound. Both loops run only while truckIsActive, which StartTruck sets and DisableTruck clears.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PickupTruck : SPBehavior
{
	private enum TruckMoveDirection
	{
		Left,
		Right
	}

	private TruckMoveDirection truckMoveDirection;

	private EnvironmentManager environmentManager;

	private EnvironmentManager.EnvironmentType environomentType;

	private float targetXSpot;

	private float startX = 15f;

	private float leftTarget = -17f;

	private float rightTarget = 17f;

	public SpriteRenderer truckSpriteRenderer;

	public SpriteRenderer cargoSpriteRenderer;

	public List<Sprite> cargoSpriteList = new List<Sprite>();

	private bool truckIsActive;

	private bool truckIsDriving;

	private bool environmentActive;

	public float rumbleVelocity = 0.005f;

	public float rumbleSpeed = 0.15f;

	private int truckRumbleDir = 1;

	private CoroutineController controller;

	private Vector3 targetPosition = Vector3.zero;

	private Vector3 targetPitStop = Vector3.zero;

	private AudioSource audioSource;

	private void OnEnable()
	{
		GameManager.OnPauseGame += OnPauseGame;
		GameManager.OnBackToLevelSelect += OnBackToLevelSelect;
		EnvironmentManager.OnEnvironmentSetup += OnEnvironmentSetup;
		LevelTransitionScreen.OnTransitionOver += OnTransitionOver;
	}

	private void OnDisable()
	{
		GameManager.OnPauseGame -= OnPauseGame;
		GameManager.OnBackToLevelSelect -= OnBackToLevelSelect;
		EnvironmentManager.OnEnvironmentSetup -= OnEnvironmentSetup;
		LevelTransitionScreen.OnTransitionOver -= OnTransitionOver;
	}

	/// <summary>
	/// Only Paused freezes the current tween, and only BirdFlight or StaffSetup resume it; other
	/// states change nothing.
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
		if (environmentManager.environmentType == EnvironmentManager.EnvironmentType.MountainField)
		{
			environmentActive = true;
		}
	}

	private void OnBackToLevelSelect()
	{
		environmentActive = false;
		DisableTruck();
	}

	private void OnTransitionOver()
	{
		// A transition resets the truck and clears truckIsActive, so the truck stays idle until
		// StartTruck is called again.
		DisableTruck();
	}

	private void Awake()
	{
		environmentManager = GetComponentInParent<EnvironmentManager>();
		audioSource = GetComponent<AudioSource>();
	}

	private void Start()
	{
		DisableTruck();
		audioSource.volume = 0f;
	}

	private IEnumerator TruckRumbleRoutine()
	{
		// The base position is captured once, so each jitter is measured from the original local y
		// rather than compounding.
		Vector3 truckPosition = truckSpriteRenderer.transform.localPosition;
		while (truckIsActive)
		{
			float rumbleY = 0f;
			// truckRumbleDir flips every step, starting at 1, so the offsets alternate below and
			// above the base. With the default rumbleVelocity of 0.005, y lands within 0.005 under
			// the base, then within 0.005 over it, every rumbleSpeed seconds.
			if (truckRumbleDir < 0)
			{
				rumbleY = UnityEngine.Random.Range(truckPosition.y, truckPosition.y + rumbleVelocity);
			}
			else
			{
				rumbleY = UnityEngine.Random.Range(truckPosition.y, truckPosition.y - rumbleVelocity);
			}
			truckRumbleDir *= -1;
			truckSpriteRenderer.transform.SetLocalY(rumbleY);
			yield return new WaitForSeconds(rumbleSpeed);
		}
	}

	private void DisableTruck()
	{
		// Stopping by name only reaches routines started by name, which StartTruckRoutine does;
		// the active tween is stopped through controller.
		StopCoroutine("NewDriveTruckRoutine");
		if (controller != null && controller.state != CoroutineState.Finished)
		{
			controller.Stop();
		}
		truckIsActive = false;
		truckIsDriving = false;
		transform.Set(startX, -4.75f, 0f);
		truckSpriteRenderer.enabled = false;
		cargoSpriteRenderer.enabled = false;
		if (audioSource.isPlaying)
		{
			StartCoroutine(FadeAudio(audioSource.volume, 0f, 0.5f, delegate
			{
				audioSource.Stop();
			}));
		}
	}

	private void SetTargetSpot()
	{
		if (IntExtension.Between(UnityEngine.Random.Range(0, 100), 0, 50 - 1))
		{
			targetXSpot = -15f;
			truckMoveDirection = TruckMoveDirection.Left;
			transform.SetX(Mathf.Abs(startX));
			truckSpriteRenderer.flipX = false;
			cargoSpriteRenderer.transform.SetLocalX(1.8f);
		}
		else
		{
			transform.SetX(Mathf.Abs(startX) * -1f);
			truckMoveDirection = TruckMoveDirection.Right;
			targetXSpot = 15f;
			truckSpriteRenderer.flipX = true;
			cargoSpriteRenderer.transform.SetLocalX(-1.8f);
		}
		// The pit stop is a random x in -8 to 8 at the truck's current y, and the exit point is
		// the far side at x ±15.
		targetPitStop = new Vector3(UnityEngine.Random.Range(-8f, 8f), transform.position.y, 0f);
		targetPosition = new Vector3(targetXSpot, transform.position.y, 0f);
	}

	private IEnumerator NewDriveTruckRoutine()
	{
		truckIsDriving = true;
		while (truckIsActive)
		{
			SetTargetSpot();
			truckSpriteRenderer.enabled = true;
			cargoSpriteRenderer.enabled = true;
			float speed = RandomFloat(0.125f, 0.2f);
			// Integer Random.Range excludes its upper bound, so r is a valid index, but
			// cargoSpriteList needs at least one sprite.
			int r = UnityEngine.Random.Range(0, cargoSpriteList.Count);
			cargoSpriteRenderer.sprite = cargoSpriteList[r];
			audioSource.Play();
			StartCoroutine(FadeAudio(0f, 0.1f, 0.5f));
			yield return StartCoroutineEx(transform.ExtraSmoothStep(transform.position, targetPitStop, speed), out controller);
			float waitTime = UnityEngine.Random.Range(4f, 15f);
			// Wait of 4 to 15 seconds at the pit stop, in which paused frames are skipped rather
			// than counted.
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
			yield return StartCoroutineEx(transform.ExtraSmoothStep(transform.position, targetPosition, speed), out controller);
			StartCoroutine(FadeAudio(audioSource.volume, 0f, 0.5f, delegate
			{
				audioSource.Stop();
			}));
			truckSpriteRenderer.enabled = false;
			cargoSpriteRenderer.enabled = false;
			truckIsDriving = false;
			float time = UnityEngine.Random.Range(15f, 25f);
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
		}
	}

	public void StopTruck()
	{
		truckIsActive = false;
		DisableTruck();
	}

	public void StartTruck()
	{
		// The rumble starts after a random 4 to 7 second delay. It then loops on truckIsActive,
		// which StartTruckRoutine sets immediately below.
		StartCoroutineWithDelay(TruckRumbleRoutine(), UnityEngine.Random.Range(4f, 7f));
		StartTruckRoutine();
	}

	private void StartTruckRoutine()
	{
		if (!truckIsActive)
		{
			truckSpriteRenderer.enabled = true;
			cargoSpriteRenderer.enabled = false;
			truckIsActive = true;
			StartCoroutine("NewDriveTruckRoutine");
		}
	}

	/// <summary>
	/// Smoothstep volume ramp. currentLerpTime grows by fadeSpeed per second up to 1, so a
	/// fadeSpeed of 0.5 takes two seconds. t is eased as t*t*(3-2t): at one second t is 0.5 and
	/// stays 0.5, so a 0 to 0.1 fade reaches 0.05. onComplete runs once the ramp ends.
	/// </summary>
	private IEnumerator FadeAudio(float startVol, float endVolume, float fadeSpeed, Action onComplete = null)
	{
		float currentLerpTime = 0f;
		float lerpTime = 1f;
		float t = 0f;
		// Volume is reset to 0 before the first step, and the lerp then starts from startVol,
		// which callers capture before this reset.
		audioSource.volume = 0f;
		while (t < 1f)
		{
			currentLerpTime += Time.deltaTime * fadeSpeed;
			if (currentLerpTime > lerpTime)
			{
				currentLerpTime = lerpTime;
			}
			t = currentLerpTime / lerpTime;
			t = t * t * (3f - 2f * t);
			audioSource.volume = Mathf.Lerp(startVol, endVolume, t);
			yield return null;
		}
		onComplete?.Invoke();
	}
}
