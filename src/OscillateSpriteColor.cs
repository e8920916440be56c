using UnityEngine;

/// <summary>
/// Pulses the alpha of this object's sprite between minAlpha and maxAlpha while started and not
/// paused. Used on the glow behind each world in world select.
/// </summary>
public class OscillateSpriteColor : MonoBehaviour
{
	public float minAlpha = 0.25f;
	public float maxAlpha = 1f;
	/// <summary>
	/// Full pulses per second.
	/// </summary>
	public float pulsesPerSecond = 0.5f;

	private SpriteRenderer spriteRenderer;
	private bool oscillating;
	private bool paused;
	private float time;

	void Awake()
	{
		spriteRenderer = GetComponent<SpriteRenderer>();
	}

	public void StartOscillateColor()
	{
		oscillating = true;
		paused = false;
		time = 0f;
	}

	public void StopOscillateColor()
	{
		oscillating = false;
		paused = false;
	}

	public void PauseOscillation()
	{
		paused = true;
	}

	public void ResumeOsciallation()
	{
		paused = false;
	}

	void Update()
	{
		if (!oscillating || paused || !spriteRenderer)
		{
			return;
		}

		time += Time.deltaTime;

		// Starts at maxAlpha and swings down to minAlpha and back once per pulse.
		float wave = (Mathf.Cos(time * pulsesPerSecond * 2f * Mathf.PI) + 1f) * 0.5f;
		spriteRenderer.SetAlpha(Mathf.Lerp(minAlpha, maxAlpha, wave));
	}
}
