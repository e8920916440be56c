using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Base of the game's behaviours: a pause flag each subclass keeps from GameManager.OnPauseGame,
/// delayed and pausable coroutines, and small timing helpers.
/// </summary>
public class SPBehavior : MonoBehaviour
{
	protected bool gamePaused;

	// Starts by name that are still waiting out their delay, so StopCoroutine(name) can cancel them.
	private class DelayedNamedStart
	{
		public string methodName;
		public IEnumerator routine;
	}
	private List<DelayedNamedStart> delayedNamedStarts = new List<DelayedNamedStart>();

	public void StartCoroutineWithDelay(IEnumerator routine, float delay)
	{
		StartCoroutine(DelayedStartRoutine(routine, delay));
	}

	/// <summary>
	/// After the delay the routine is started by name, so StopCoroutine(name) stops it. A
	/// StopCoroutine(name) during the delay cancels the start.
	/// </summary>
	public void StartCoroutineWithDelay(string methodName, float delay)
	{
		DelayedNamedStart start = new DelayedNamedStart();
		start.methodName = methodName;
		start.routine = DelayedNamedStartRoutine(start, delay);
		delayedNamedStarts.Add(start);
		StartCoroutine(start.routine);
	}

	/// <summary>
	/// Stops the routines started by this name, and any start of it still waiting in
	/// StartCoroutineWithDelay.
	/// </summary>
	public new void StopCoroutine(string methodName)
	{
		for (int i = delayedNamedStarts.Count - 1; i >= 0; i--)
		{
			if (delayedNamedStarts[i].methodName == methodName)
			{
				base.StopCoroutine(delayedNamedStarts[i].routine);
				delayedNamedStarts.RemoveAt(i);
			}
		}

		base.StopCoroutine(methodName);
	}

	/// <summary>
	/// Runs the routine under a controller that can pause, resume and stop it. The returned
	/// Coroutine finishes when the routine ends (or is stopped).
	/// </summary>
	public Coroutine StartCoroutineEx(IEnumerator routine, out CoroutineController controller)
	{
		controller = new CoroutineController(routine);
		return StartCoroutine(controller.Run());
	}

	public float RandomFloat(float min, float max)
	{
		return UnityEngine.Random.Range(min, max);
	}

	/// <summary>
	/// Counts game time frame by frame, so under a paused CoroutineController the wait holds too.
	/// </summary>
	public IEnumerator Wait(float seconds)
	{
		float t = 0f;

		while (t < seconds)
		{
			yield return null;
			t += Time.deltaTime;
		}
	}

	/// <summary>
	/// After delay, shows the text and lerps its colour from one colour to the other over duration
	/// seconds, then calls onComplete.
	/// </summary>
	public IEnumerator FadeTypogenicText(TypogenicText text, Color from, Color to, float duration, float delay, Action onComplete)
	{
		if (delay > 0f)
		{
			yield return new WaitForSeconds(delay);
		}

		text.ColorTopLeft = from;

		Renderer textRenderer = text.GetComponent<Renderer>();
		if (textRenderer)
		{
			textRenderer.enabled = true;
		}

		float t = 0f;

		while (t < 1f)
		{
			yield return null;
			t = duration > 0f ? t + Time.deltaTime / duration : 1f;
			text.ColorTopLeft = Color.Lerp(from, to, Mathf.Clamp(t, 0f, 1f));
		}

		text.ColorTopLeft = to;

		if (onComplete != null)
		{
			onComplete();
		}
	}

	private IEnumerator DelayedStartRoutine(IEnumerator routine, float delay)
	{
		yield return new WaitForSeconds(delay);

		StartCoroutine(routine);
	}

	private IEnumerator DelayedNamedStartRoutine(DelayedNamedStart start, float delay)
	{
		yield return new WaitForSeconds(delay);

		delayedNamedStarts.Remove(start);
		StartCoroutine(start.methodName);
	}
}
