/*
 * Shows a next-level button after a puzzle ends and raises OnStartNextALevelLoad when the player
 * releases the mouse on it or presses Space. ShowButtonRoutine waits for the sprite fade-in and
 * enables the collider. Half a second later it starts the particles and the Space-key poll.
 * HideButton resets all of this, and the waiting flag is the poll loop's condition.
 */
using UnityEngine;
using System.Collections;


public class NextLevelButton : SPBehavior
{

	public delegate void StartNextLevelLoad();
	public static event StartNextLevelLoad OnStartNextALevelLoad;

	SpriteRenderer spriteRenderer;
	Collider2D collider;


	/// <summary>
	/// Guards both triggers; it is true only between the end of the fade-in and the next
	/// HideButton.
	/// </summary>
	bool buttonIsEnabled = false;

	public ParticleSystem particleSystem;

	bool waiting = false;

	void OnEnable()
	{
		GameManager.OnPostPuzzle += OnPostPuzzle; 
		GameManager.OnLoadPuzzle += OnLoadPuzzle;
	}

	void OnDisable()
	{
		GameManager.OnPostPuzzle -= OnPostPuzzle;
		GameManager.OnLoadPuzzle -= OnLoadPuzzle;
	}

	void OnPostPuzzle()
	{
		ShowButton();
	}

	void OnLoadPuzzle(PuzzleElement p)
	{
		// Only the particles are stopped here; the sprite and collider are left untouched.
		particleSystem.Stop();
	}

	void Awake()
	{
		spriteRenderer = GetComponent<SpriteRenderer>();
		collider = GetComponent<Collider2D>();
	}



	void Start()
	{
		HideButton();
	}

	void ShowButton()
	{
		StartCoroutine(ShowButtonRoutine());
	}

	IEnumerator ShowButtonRoutine()
	{
		// Yielding on the nested coroutine holds the rest of the sequence until the fade-in
		// completes.
		yield return StartCoroutine(spriteRenderer.FadeInRoutine(0f, 1f, 1f, 0f, null));
		
		buttonIsEnabled = true;
		collider.enabled = true;
		
		yield return new WaitForSeconds(.5f);
		
		waiting = true;
		particleSystem.Play();
		StartCoroutine(ReadInputRoutine());
	}

	void HideButton()
	{
		particleSystem.Stop();
		buttonIsEnabled = false;
		spriteRenderer.enabled = false;
		collider.enabled = false;
	}

	void OnMouseDown()
	{
		
	}



	void OnMouseUp()
	{
		// Needs both a listener and an enabled button; otherwise the click does nothing and the
		// Space poll continues.
		if (OnStartNextALevelLoad != null && buttonIsEnabled)
		{
			waiting = false;
			HideButton();
			OnStartNextALevelLoad();
		}
	}

	/// <summary>
	/// While waiting stays true, pulses the sprite alpha from its current value down to 0 and back
	/// up at .35 per second, about 2.9 seconds each way, with a half-second pause per cycle. The
	/// colour is black with that alpha.
	/// </summary>
	IEnumerator GlowButton()
	{
		float t = spriteRenderer.color.a;
		while (waiting)
		{
			while (t > 0f)
			{
				t -= Time.smoothDeltaTime * .35f;
				spriteRenderer.color = new Color(0f, 0f, 0f, t);
				yield return null;
			}
			while (t < 1f)
			{
				t += Time.smoothDeltaTime * .35f;
				spriteRenderer.color = new Color(0f, 0f, 0f, t);
				yield return null;
			}
			yield return new WaitForSeconds(.5f);
		}
	}

	IEnumerator ReadInputRoutine()
	{
		while (waiting)
		{
			if (Input.GetKeyDown(KeyCode.Space))
			{
				// waiting is cleared before the listener check, so Space ends the poll even when
				// no event can be raised.
				waiting = false;
				if (OnStartNextALevelLoad != null && buttonIsEnabled)
				{
					HideButton();
					OnStartNextALevelLoad();
				}
			}
			yield return null;
		}
	}
}
