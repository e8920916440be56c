/*
 * Plays a one-shot pulse in which the circle grows from zero to full scale while its colour fades
 * from startColor to a transparent copy, and both halves stop advancing while the game is paused.
 * The circle starts invisible and is cleared again on staff setup, and a level reset halts a pulse
 * that is still running.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class StaffBirdColorCircle : SPBehavior 
{
	private SpriteRenderer spriteRenderer;

	public Color StartColor
	{
		get { return startColor; }
		set { startColor = value; }
	}
	
	public Color startColor;
	public Color targetColor;
	
	private void OnEnable()
	{
		GameManager.OnResetLevel += OnResetLevel;
		GameManager.OnStaffSetup += OnStaffSetup;
		GameManager.OnPauseGame += OnPauseGame;
	}

	private void OnDisable()
	{
		GameManager.OnResetLevel -= OnResetLevel;
		GameManager.OnStaffSetup -= OnStaffSetup;
		GameManager.OnPauseGame -= OnPauseGame;
	}
	
	private void OnStaffSetup()
	{
		spriteRenderer.color = Color.clear;
	}

	private void OnResetLevel()
	{
		StopAllCoroutines();
	}

	private void OnPauseGame(GameStateManager.GameState ps, GameStateManager.GameState gs)
	{
		if (gs == GameStateManager.GameState.Paused)
		{
			gamePaused = true;
		}
		else
		{
			gamePaused = false;
		}
	}
	
	private void Awake()
	{
		spriteRenderer = GetComponent<SpriteRenderer>();
	}
	
	private void Start()
	{
		spriteRenderer.color = Color.clear;
	}

	[ExecuteInEditMode]
	public void SetupCircle(Color c)
	{
		startColor = c;
		targetColor = new Color(c.r, c.g, c.b, 0f);
	}
	
	/// <summary>
	/// Stopping first means a repeated call restarts the pulse from zero scale instead of running
	/// alongside the old one.
	/// </summary>
	public void AnimateCircle()
	{
		StopAllCoroutines();
	
		StartCoroutine(GrowCircleRoutine());
		StartCoroutine(AnimateCircleColor());
	}
	
	/// <summary>
	/// The colour advances 0.75 per second, so the fade takes about 1.33 s, while the grow routine
	/// runs at 2.5 per second and finishes in 0.4 s.
	/// </summary>
	IEnumerator AnimateCircleColor()
	{	
		float t = 0f;
		
		while (t < 1f)
		{
			if (gamePaused)
			{
				yield return null;
			}
			else
			{
				spriteRenderer.color = Color.Lerp(startColor, targetColor, t);
				t += Time.deltaTime * 0.75f;
				yield return null;
			}
		}
	}
	
	IEnumerator GrowCircleRoutine()
	{
		transform.localScale = Vector3.zero;
		float t = 0f;
		
		while (t < 1f)
		{
			if (gamePaused)
			{
				yield return null;
			}
			else
			{
				transform.localScale = Vector3.Lerp(Vector3.zero, Vector3.one, t);
				t += Time.deltaTime * 2.5f;
				yield return null;
			}
		}
	}
}
