using UnityEngine;
using System;
using System.Collections;

/// <summary>
/// Position helpers and movement coroutines for transforms. SetX, SetY and Set work on the world
/// position, SetLocalX and SetLocalY on the local one. The movement coroutines move the world
/// position; speed is a rate, so a move takes about 1/speed seconds.
/// </summary>
public static class TransformExtension
{
	public static void SetX(this Transform t, float x)
	{
		Vector3 p = t.position;
		t.position = new Vector3(x, p.y, p.z);
	}

	public static void SetY(this Transform t, float y)
	{
		Vector3 p = t.position;
		t.position = new Vector3(p.x, y, p.z);
	}

	public static void SetLocalX(this Transform t, float x)
	{
		Vector3 p = t.localPosition;
		t.localPosition = new Vector3(x, p.y, p.z);
	}

	public static void SetLocalY(this Transform t, float y)
	{
		Vector3 p = t.localPosition;
		t.localPosition = new Vector3(p.x, y, p.z);
	}

	public static void Set(this Transform t, float x, float y, float z)
	{
		t.position = new Vector3(x, y, z);
	}

	/// <summary>
	/// Starts slowly and speeds up (1 - cos).
	/// </summary>
	public static IEnumerator EaseIn(this Transform t, Vector3 start, Vector3 end, float speed)
	{
		return Move(start, end, speed, 0f, null, Ease.In, v => t.position = v);
	}

	/// <summary>
	/// Starts fast and slows down towards the end (sin).
	/// </summary>
	public static IEnumerator EaseOut(this Transform t, Vector3 start, Vector3 end, float speed, float delay = 0f, Action onComplete = null)
	{
		return Move(start, end, speed, delay, onComplete, Ease.Out, v => t.position = v);
	}

	/// <summary>
	/// Slow at both ends (smootherstep, 6p^5 - 15p^4 + 10p^3).
	/// </summary>
	public static IEnumerator ExtraSmoothStep(this Transform t, Vector3 start, Vector3 end, float speed, float delay = 0f, Action onComplete = null)
	{
		return Move(start, end, speed, delay, onComplete, Ease.ExtraSmooth, v => t.position = v);
	}

	/// <summary>
	/// Eases the local scale from startScale to endScale.
	/// </summary>
	public static IEnumerator EaseOutScale(this Transform t, Vector3 startScale, Vector3 endScale, float speed, float delay)
	{
		return Move(startScale, endScale, speed, delay, null, Ease.Out, v => t.localScale = v);
	}

	internal enum Ease
	{
		In,
		Out,
		ExtraSmooth
	}

	/// <summary>
	/// The eased share of the way done at progress p (0..1).
	/// </summary>
	internal static float Apply(Ease ease, float p)
	{
		p = Mathf.Clamp(p, 0f, 1f);

		switch (ease)
		{
			case Ease.In:
				return 1f - Mathf.Cos(p * Mathf.PI * 0.5f);
			case Ease.Out:
				return Mathf.Sin(p * Mathf.PI * 0.5f);
			default:
				return p * p * p * (p * (p * 6f - 15f) + 10f);
		}
	}

	/// <summary>
	/// One frame of progress at the given rate; a rate of zero or less finishes at once.
	/// </summary>
	internal static float Step(float p, float rate)
	{
		if (rate <= 0f)
		{
			return 1f;
		}

		return p + Time.deltaTime * rate;
	}

	/// <summary>
	/// Eases a vector (a position or a scale, through set) from start to end.
	/// </summary>
	private static IEnumerator Move(Vector3 start, Vector3 end, float speed, float delay, Action onComplete, Ease ease, Action<Vector3> set)
	{
		if (delay > 0f)
		{
			yield return new WaitForSeconds(delay);
		}

		float p = 0f;

		while (p < 1f)
		{
			yield return null;
			p = Step(p, speed);
			set(Vector3.Lerp(start, end, Apply(ease, p)));
		}

		set(end);

		if (onComplete != null)
		{
			onComplete();
		}
	}
}
