using UnityEngine;
using System;
using System.Collections;

/// <summary>
/// Alpha and colour helpers for sprites. Every fade switches the renderer on when it starts (after
/// its delay), since several callers fade in a hidden sprite. FadeInRoutine and FadeOutRoutine
/// change the alpha at a steady rate (speed: about 1/speed seconds); FadeEaseIn and FadeEaseOut
/// take a duration in seconds.
/// </summary>
public static class SpriteRendererExtension
{
	/// <summary>
	/// Keeps the colour and changes only the alpha.
	/// </summary>
	public static void SetAlpha(this SpriteRenderer sr, float a)
	{
		Color c = sr.color;
		c.a = a;
		sr.color = c;
	}

	public static IEnumerator FadeInRoutine(this SpriteRenderer sr, float from, float to, float speed, float delay, Action onComplete = null)
	{
		return Fade(sr, from, to, speed, delay, onComplete, null);
	}

	public static IEnumerator FadeOutRoutine(this SpriteRenderer sr, float from, float to, float speed, float delay = 0f, Action onComplete = null)
	{
		return Fade(sr, from, to, speed, delay, onComplete, null);
	}

	/// <summary>
	/// Slow start (1 - cos) over time seconds.
	/// </summary>
	public static IEnumerator FadeEaseIn(this SpriteRenderer sr, float from, float to, float time, float delay, Action onComplete = null)
	{
		return Fade(sr, from, to, Rate(time), delay, onComplete, TransformExtension.Ease.In);
	}

	/// <summary>
	/// Slow end (sin) over duration seconds.
	/// </summary>
	public static IEnumerator FadeEaseOut(this SpriteRenderer sr, float static_alpha, float target_alpha, float duration, float delay = 0f, Action onCompleted = null)
	{
		return Fade(sr, static_alpha, target_alpha, Rate(duration), delay, onCompleted, TransformExtension.Ease.Out);
	}

	/// <summary>
	/// Lerps the whole colour (alpha included) over duration seconds, slow at both ends.
	/// </summary>
	public static IEnumerator ColorLerpExtraSmoothStep(this SpriteRenderer sr, Color from, Color to, float duration)
	{
		float p = 0f;
		float rate = Rate(duration);

		sr.color = from;

		while (p < 1f)
		{
			yield return null;
			p = TransformExtension.Step(p, rate);
			sr.color = Color.Lerp(from, to, TransformExtension.Apply(TransformExtension.Ease.ExtraSmooth, p));
		}

		sr.color = to;
	}

	private static float Rate(float duration)
	{
		return duration > 0f ? 1f / duration : 0f;
	}

	/// <summary>
	/// ease null means a linear fade.
	/// </summary>
	private static IEnumerator Fade(SpriteRenderer sr, float from, float to, float rate, float delay, Action onComplete, TransformExtension.Ease? ease)
	{
		if (delay > 0f)
		{
			yield return new WaitForSeconds(delay);
		}

		sr.SetAlpha(from);
		sr.enabled = true;

		float p = 0f;

		while (p < 1f)
		{
			yield return null;
			p = TransformExtension.Step(p, rate);
			float share = ease.HasValue ? TransformExtension.Apply(ease.Value, p) : Mathf.Clamp(p, 0f, 1f);
			sr.SetAlpha(Mathf.Lerp(from, to, share));
		}

		sr.SetAlpha(to);

		if (onComplete != null)
		{
			onComplete();
		}
	}
}
