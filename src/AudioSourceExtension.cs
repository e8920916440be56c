using UnityEngine;
using System.Collections;

/// <summary>
/// Volume fades for audio sources, at a steady rate (speed: about 1/speed seconds). A fade in
/// starts the source if it is not playing; a fade out to silence stops it.
/// </summary>
public static class AudioSourceExtension
{
	public static IEnumerator FadeInRoutine(this AudioSource source, float fromVol, float toVol, float speed, float delay = 0f)
	{
		return Fade(source, fromVol, toVol, speed, delay, true);
	}

	public static IEnumerator FadeOutRoutine(this AudioSource source, float fromVol, float toVol, float speed, float delay = 0f)
	{
		return Fade(source, fromVol, toVol, speed, delay, false);
	}

	private static IEnumerator Fade(AudioSource source, float fromVol, float toVol, float speed, float delay, bool fadingIn)
	{
		if (delay > 0f)
		{
			yield return new WaitForSeconds(delay);
		}

		source.volume = fromVol;

		if (fadingIn && !source.isPlaying)
		{
			source.Play();
		}

		float p = 0f;

		while (p < 1f)
		{
			yield return null;
			p = TransformExtension.Step(p, speed);
			source.volume = Mathf.Lerp(fromVol, toVol, Mathf.Clamp(p, 0f, 1f));
		}

		source.volume = toVol;

		if (!fadingIn && toVol <= 0f)
		{
			source.Stop();
		}
	}
}
