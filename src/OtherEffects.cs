/*
 * Runs two screen effects. The first is a colour tint overlay that the player cycles through and
 * that is saved. The second is a volante effect that swells and relaxes the GUI camera's
 * tilt-shift blur while a text fades in and out. Start hides the text, zeroes the blur, applies
 * the saved tint and starts a per-frame key poll: key 0 and key 9 step the tint, and key 5
 * triggers the volante effect, as does the game manager's volantes-completed event.
 * volanteEffectRunning lets the effect start only once until the next pre-setup event clears it.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using UnityStandardAssets.ImageEffects;

public class OtherEffects : SPBehavior 
{
	public List<string> tintNames = new List<string>();
	/// <summary>
	/// By default the list holds a single clear colour, so tint index 0 shows no tint.
	/// </summary>
	public List<Color> tintColors = new List<Color>{Color.clear};

	public SpriteRenderer colorTint;
	/// <summary>
	/// Index into tintColors; it is read from the encrypted pref "tint" (default 0) and written
	/// back on every change.
	/// </summary>
	int selectedTint;

	public int SelectedTintNumber
	{
		get { return selectedTint; }
	}

	TiltShift tiltShift;
	public TypogenicText volanteText;
	Renderer volanteTextRenderer;

	bool volanteEffectRunning = false;
	bool inputIsEnabled = false;

	void OnEnable()
	{
		GameManager.OnVolantesCompleted += OnVolantesCompleted;
		GameManager.OnPreSetup += OnPresetup;
	}

	void OnDisable()
	{
		GameManager.OnVolantesCompleted -= OnVolantesCompleted;
		GameManager.OnPreSetup -= OnPresetup;
	}

	void OnPresetup()
	{
		volanteEffectRunning = false;
	}

	void OnVolantesCompleted()
	{
		VolanteEffect();
	}

	void Awake()
	{
		// Requires an object tagged GUICamera with a TiltShift component in the scene.
		tiltShift = GameObject.FindGameObjectWithTag("GUICamera").GetComponent<TiltShift>();
		volanteTextRenderer = volanteText.GetComponent<Renderer>();
	}

	void Start()
	{
		volanteText.ColorTopLeft = Color.clear;
		volanteTextRenderer.material.SetColor("_OutlineColor", Color.clear);
		StartCoroutine(ReadInputRoutine());
		volanteTextRenderer.enabled = false;
		tiltShift.blurArea = 0f;

		selectedTint = PlayerPrefsUtility.GetEncryptedInt("tint", 0);
		colorTint.color = tintColors[selectedTint];
		
	}

	public void NextTint()
	{
		selectedTint++;
		// Wraps past the end; with three colours, index 2 steps to 0.
		if (selectedTint > tintColors.Count - 1)
		{
			selectedTint = 0;
		}

		
		colorTint.color = tintColors[selectedTint];

		PlayerPrefsUtility.SetEncryptedInt("tint", selectedTint);
	}

	public void PreviousTint()
	{
		selectedTint--;
		// With three colours, index 0 steps back to 2.
		if (selectedTint < 0)
		{
			selectedTint = tintColors.Count - 1;
		}
		
		colorTint.color = tintColors[selectedTint];

		PlayerPrefsUtility.SetEncryptedInt("tint", selectedTint);
	}

	void VolanteEffect()
	{
		// The flag stays set after the routines finish; only OnPresetup clears it.
		if (!volanteEffectRunning)
		{
			volanteEffectRunning = true;
			StartCoroutine(VolanteEffectRoutine());
			StartCoroutine(FadeVolanteText());
		}
	}

	/// <summary>
	/// Fades the text and its outline in over about 1.33 seconds (.75 per second) with the ease-in
	/// 1 − cos(t·π/2), while letter tracking closes from 10 to 1.35. After half a second it fades
	/// both out with the ease-out sin(t·π/2) and hides the renderer. Tracking stays at 1.35 until
	/// the next run sets it from 10 again.
	/// </summary>
	IEnumerator FadeVolanteText()
	{
		Color startColor = Color.clear;
		Color endColor = Color.black;

		float currentLerpTime = 0f;
		float lerpTime =  1f;
		float t = 0f;

		volanteTextRenderer.enabled = true;

		while (t < 1f)
		{
			
			currentLerpTime += Time.deltaTime * .75f;
			if (currentLerpTime > lerpTime)
				currentLerpTime = lerpTime;
			t = currentLerpTime/lerpTime;
			t = 1 - Mathf.Cos(t * Mathf.PI * .5f);

			volanteText.ColorTopLeft = Color.Lerp(startColor, endColor, t);

			volanteTextRenderer.material.SetColor("_OutlineColor", Color.Lerp(Color.clear, Color.white, t));

			volanteText.Tracking = Mathf.Lerp(10f, 1.35f, t);
			
			yield return null;
		}

		yield return new WaitForSeconds(.5f);

		startColor = Color.black;
		endColor = Color.clear;
		
		currentLerpTime = 0f;
		lerpTime =  1f;
		float tt = 0f;
		
		while (tt < 1f)
		{
			
			currentLerpTime += Time.deltaTime * .75f;
			if (currentLerpTime > lerpTime)
				currentLerpTime = lerpTime;
			tt = currentLerpTime/lerpTime;
			tt = Mathf.Sin(tt * Mathf.PI * .5f);
			
			volanteText.ColorTopLeft = Color.Lerp(startColor, endColor, tt);

			volanteTextRenderer.material.SetColor("_OutlineColor", Color.Lerp(Color.white, Color.clear, tt));
			
			yield return null;
		}

		volanteTextRenderer.enabled = false;
	}

	/// <summary>
	/// Raises blurArea from its current value to 15 over 2 seconds, then lowers it to 0 over about
	/// 1.54 seconds (.65 per second). Both phases use smootherstep 6t⁵ − 15t⁴ + 10t³, which gives
	/// .5 at t = .5, so halfway through a phase the blur is halfway.
	/// </summary>
	IEnumerator VolanteEffectRoutine()
	{
		float startValue = tiltShift.blurArea;
		float endValue = 15f;
		
		float currentLerpTime = 0f;
		float lerpTime =  1f;
		float t = 0f;
		while (t < 1f)
		{
			currentLerpTime += Time.deltaTime * .5f;
			if (currentLerpTime > lerpTime)
				currentLerpTime = lerpTime;
			t = currentLerpTime/lerpTime;
			t = t*t*t*(t * (6f*t - 15f) + 10f);	
			tiltShift.blurArea = Mathf.Lerp(startValue, endValue, t);
			yield return null;
		}

		// The second phase starts from the value actually reached, so it eases down from 15.
		startValue = tiltShift.blurArea;
		endValue = 0f;
		currentLerpTime = 0f;
		lerpTime =  1f;
		t = 0f;
		
		while (t < 1f)
		{
			currentLerpTime += Time.deltaTime * .65f;
			if (currentLerpTime > lerpTime)
				currentLerpTime = lerpTime;
			t = currentLerpTime/lerpTime;
			t = t*t*t*(t * (6f*t - 15f) + 10f);	
			tiltShift.blurArea = Mathf.Lerp(startValue, endValue, t);
			yield return null;
		}

		
		
	}

	void ManageInput()
	{
		if (Input.GetKeyDown(KeyCode.Alpha0))
		{
			NextTint();
		}
		
		if (Input.GetKeyDown(KeyCode.Alpha9))
		{
			PreviousTint();
		}

		if (Input.GetKeyDown(KeyCode.Alpha5))
		{
			VolanteEffect();
		}
	}

	IEnumerator ReadInputRoutine()
	{
		inputIsEnabled = true;
		// inputIsEnabled is not cleared anywhere in this class, so the key poll runs for the
		// object's lifetime.
		while(inputIsEnabled)
		{

			ManageInput();
			
			yield return null;
		}
	}
}
