/*
 * Fades a rain overlay's sprite and looping audio in or out. The isRaining flag gates both
 * directions, so repeated start or stop calls do nothing. Returning to level select stops the
 * rain.
 */
using UnityEngine;

public class BackgroundRain : SPBehavior
{
	private SpriteRenderer spriteRenderer;

	private Animator animator;

	private bool isRaining;

	private AudioSource audioSource;

	[SerializeField]
	private float rainAlpha;

	[SerializeField]
	private float rainSpeed;

	private void OnEnable()
	{
		GameManager.OnBackToLevelSelect += OnBackToLevelSelect;
	}

	private void OnDisable()
	{
		GameManager.OnBackToLevelSelect -= OnBackToLevelSelect;
	}

	private void OnBackToLevelSelect()
	{
		StopRain();
	}

	private void Awake()
	{
		spriteRenderer = GetComponent<SpriteRenderer>();
		animator = GetComponent<Animator>();
		audioSource = GetComponent<AudioSource>();
	}

	private void Start()
	{
		spriteRenderer.enabled = false;
		audioSource.loop = true;
		animator.SetTrigger("StopRain");
		isRaining = false;
	}

	public void StartRain()
	{
		if (!isRaining)
		{
			isRaining = true;
			animator.SetTrigger("StartRain");
			StartCoroutine(spriteRenderer.FadeInRoutine(0f, rainAlpha, 0.5f, 0f));
			StartCoroutine(audioSource.FadeInRoutine(0f, 1f, 1f, 0.5f));
		}
	}

	public void StopRain()
	{
		if (isRaining)
		{
			StartCoroutine(audioSource.FadeOutRoutine(audioSource.volume, 0f, 1f, 0.5f));
			// isRaining stays true until the sprite fade-out finishes and this callback runs, so a
			// StartRain call made during the fade-out is ignored.
			StartCoroutine(spriteRenderer.FadeOutRoutine(rainAlpha, 0f, 1f, 0f, delegate
			{
				animator.SetTrigger("StopRain");
				isRaining = false;
			}));
		}
	}
}
