/*
 * Collects audio clips through AddNote, and PlayMusic loops them as a short tune on the object's
 * AudioSource. It also holds an inspector list of VolanteSolution note sequences. The game manager
 * handlers are subscribed and removed but have empty bodies. VolanteSolution is a serializable
 * holder for a list of Staff.NoteSound values.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using System;

public class PostGameMusic : SPBehavior 
{
	AudioSource audioSource;

	List<AudioClip> clipList = new List<AudioClip>();
	public List<VolanteSolution> perfectSolutionList = new List<VolanteSolution>();

	bool musicIsEnabled = false;
	void OnEnable()
	{
		GameManager.OnPreSetup += OnPreSetup;
		GameManager.OnResetLevel += OnResetLevel;
		GameManager.OnSuccessfulFlight += OnSuccessfulFlight;
		GameManager.OnNextLevel += OnNextLevel;
		GameManager.OnBackToLevelSelect += OnBackToLevelSelect;
	}

	void OnDisable()
	{
		GameManager.OnPreSetup -= OnPreSetup;
		GameManager.OnResetLevel -= OnResetLevel;
		GameManager.OnSuccessfulFlight -= OnSuccessfulFlight;
		GameManager.OnNextLevel -= OnNextLevel;
		GameManager.OnBackToLevelSelect -= OnBackToLevelSelect;
	}

	void OnPreSetup()
	{

	}

	void OnResetLevel()
	{

	}

	void OnSuccessfulFlight()
	{

	}

	void OnNextLevel()
	{

	}

	void OnBackToLevelSelect()
	{

	}

	void Awake()
	{
		audioSource = GetComponent<AudioSource>();
	}

	public void AddNote(AudioClip c)
	{
		clipList.Add(c);
	}

	void PlayMusic()
	{
		StartCoroutine(PlayMusicRoutine());
	}

	/// <summary>
	/// Waits half a second, then plays the clips in order with a random .5 to 1.5 second gap
	/// between them, and 3.5 seconds after the last before starting over. With clips A, B, C the
	/// order is A, gap, B, gap, C, 3.5 s, A. clipList must hold at least one clip, since index 0 is
	/// read at once, and the loop runs until musicIsEnabled is cleared.
	/// </summary>
	IEnumerator PlayMusicRoutine()
	{
		musicIsEnabled = true;
		yield return new WaitForSeconds(.5f);
		int n = 0;
		
		while (musicIsEnabled)
		{
			audioSource.PlayOneShot(clipList[n]);
			n++;
			if (n > clipList.Count - 1)
			{
				n = 0;
				yield return new WaitForSeconds(3.5f);
			}
			else
			{
				// Fully qualified because the imported System namespace also has a Random type.
				yield return new WaitForSeconds(UnityEngine.Random.Range(.5f, 1.5f));
			}
		}
	}
}

[System.Serializable]
public class VolanteSolution
{
	public List<Staff.NoteSound> noteSounds = new List<Staff.NoteSound>();

	/// <summary>
	/// The parameterless form keeps the field's default empty list.
	/// </summary>
	public VolanteSolution()
	{

	}

	/// <summary>
	/// Copies the given list, so later adds or removes on snd don't change this solution.
	/// </summary>
	public VolanteSolution(List<Staff.NoteSound> snd)
	{
		noteSounds = new List<Staff.NoteSound>(snd);
	}
}
