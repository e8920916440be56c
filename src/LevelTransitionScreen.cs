/*
 * Plays a transition curtain that rises from y -22 to 0 with bird particles and a bird sound that
 * fades in and out. On the game manager's next-level event it rises, raises OnTransitionOver at
 * the top, then fades the background sprite out and parks itself back below the view. On the
 * unlock-all event it rises the same way but reloads the active scene instead of fading. Both
 * routines share one AudioSource and start FadeBirdSounds as a separate coroutine, so each sound
 * fade runs alongside the movement.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine.SceneManagement;

public class LevelTransitionScreen : SPBehavior
{
	public float maxVolume = .5f;
	/// <summary>
	/// Rise rate in units per second; going from -22 to 0 at 5.5 takes 22 / 5.5 = 4 seconds.
	/// </summary>
	float speed = 5.5f;

	public SpriteRenderer background;
	public ParticleSystem movingBirds;
	public ParticleSystem baseBirds;

	AudioSource audioSource;

	public delegate void TransitionOverDelegate();
	/// <summary>
	/// Raised once the curtain reaches y 0 in the next-level transition, while it still covers the
	/// view; the unlock-all path does not raise it.
	/// </summary>
	public static event TransitionOverDelegate OnTransitionOver;

	void OnEnable()
	{
		// Each subscription is paired with a removal in OnDisable, so a disabled screen stops
		// reacting to these events.
		GameManager.OnPreSetup += OnPreSetup;
		GameManager.OnNextLevel += OnNextLevel;
		UnlockAllButton.OnUnlockAll += OnUnlockAll;
	}

	void OnDisable()
	{
		GameManager.OnPreSetup -= OnPreSetup;
		GameManager.OnNextLevel -= OnNextLevel;
		UnlockAllButton.OnUnlockAll -= OnUnlockAll;
	}

	void OnPreSetup()
	{
	}

	void OnNextLevel()
	{
		RunTransition();
	}

	void OnUnlockAll()
	{
		movingBirds.Play();
		baseBirds.Play();
		background.enabled = true;
		StartCoroutine(UnlockAllTransition());
	}

	void Awake()
	{
		audioSource = GetComponent<AudioSource>();
	}

	void Start()
	{
		HideBackground();

		// Volume starts at zero so the first fade-in begins silent.
		audioSource.volume = 0f;
	}

	void HideBackground()
	{
		movingBirds.Stop();
		baseBirds.Stop();
		// -22 is the parked position below the view and the starting value of both rise loops.
		transform.SetY(-22f);
	}

	void RunTransition()
	{
		movingBirds.Play();
		baseBirds.Play();
		background.enabled = true;

		StartCoroutine(RunTransitionRoutine());
	}

	IEnumerator RunTransitionRoutine()
	{
		float tr = -22f;

		background.enabled = true;

		background.SetAlpha(1f);
		// A fade-in at speed .35 reaches full volume after about 1 / .35 ≈ 2.9 seconds, inside the
		// 4-second rise.
		StartCoroutine(FadeBirdSounds(0f, maxVolume, .35f, null));
		audioSource.Play();
		// tr is advanced before the check, so the last step can land slightly above 0.
		while (tr < 0f)
		{
			tr = tr + (Time.deltaTime * speed);
			transform.SetY(tr);
			yield return null;
		}

		// The fade-out runs as its own coroutine, so the event and background fade below happen at
		// once. The source is stopped only after the volume reaches 0, about 2 seconds at speed
		// .5.
		StartCoroutine(FadeBirdSounds(maxVolume, 0f, .5f, () => {
			audioSource.Stop();
		}));

		movingBirds.Stop();
		baseBirds.Stop();

		if (OnTransitionOver != null)
			OnTransitionOver();

		// Once the background alpha reaches 0, HideBackground moves the screen back to -22 for the
		// next transition.
		StartCoroutine(background.FadeEaseOut(1f, 0f, 0.3f, 0f, ()=>{
			HideBackground(); 
		}));
	}

	/// <summary>
	/// Eases volume from startVol to endVolume with smoothstep t² (3 − 2t), so at half time (t =
	/// .5) the volume is halfway. fadeSpeed is progress per second, so the fade lasts 1 / fadeSpeed
	/// seconds. Progress is clamped to 1, so the loop ends with the volume exactly at endVolume
	/// before onComplete runs.
	/// </summary>
	IEnumerator FadeBirdSounds(float startVol, float endVolume, float fadeSpeed, System.Action onComplete)
	{
		float currentLerpTime = 0f;
		float lerpTime = 1f;
		float t = 0f;
		// Volume is set to 0 before the first frame, whatever startVol is.
		audioSource.volume = 0f;

		
		while (t < 1f)
		{
			currentLerpTime += Time.deltaTime * fadeSpeed;
			if (currentLerpTime > lerpTime)
				currentLerpTime = lerpTime;
			t = currentLerpTime/lerpTime;
			t = t * t * (3f - 2f * t);
			audioSource.volume = Mathf.Lerp (startVol, endVolume, t);
			yield return null;
		}

		if (onComplete != null)
			onComplete();
	}

	IEnumerator UnlockAllTransition()
	{
		float tr = -22f;
		
		background.enabled = true;
		background.SetAlpha(1f);
		StartCoroutine(FadeBirdSounds(0f, maxVolume, .35f, null));
		
		audioSource.Play();
		while (tr < 0f)
		{
			tr = tr + (Time.deltaTime * speed);
			transform.SetY(tr);
			yield return null;
		}
		
		StartCoroutine(FadeBirdSounds(maxVolume, 0f, .5f, () => {
			audioSource.Stop();
		}));
		
		movingBirds.Stop();
		baseBirds.Stop();

		// Reloading the active scene by name replaces this screen, so no background fade or
		// OnTransitionOver follows on this path.
		SceneManager.LoadScene(SceneManager.GetActiveScene().name);
	}
}
