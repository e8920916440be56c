using UnityEngine;
using UnityEngine.Audio;
using System.Collections.Generic;

[System.Serializable]
public class MusicScales
{
	public enum ScaleType
	{
		HarpBell,
		Guitar,
		Pianos,
		Creek,
		Harpsichord,
		Other
    }
    public ScaleType scaleType;
    public List<AudioClip> audioClipList = new List<AudioClip>();
}

public class StaffAudioManager : SPBehavior 
{
	public List<MusicScales> musicScalesList = new List<MusicScales>();
	
	[Header("Pitch Shifters")]
	[Space]
	public AudioMixer flatBirdPitch;
	public AudioMixer sharpBirdPitch;
	
	private void OnEnable()
	{
		GameManager.OnStaffSetup += OnStaffSetup;
	}

	private void OnDisable()
	{
		GameManager.OnStaffSetup -= OnStaffSetup;
	}

	private void OnStaffSetup()
	{

	}
	
	private void Start() 
	{
		// Determine the correct amount to flat and sharpen the audio clips by
		// With a 12-TET scale, you raise or lower a note by multiplying or dividing it by the 12th root of 2
		float birdModifier = 0.059460044f;
		// Worked values: the flat ratio is 1 / 1.05946 = 0.94387 and the sharp ratio is 1.05946.
		// SetFloat only takes effect if the mixers expose parameters named exactly "flatbird" and
		// "sharpbird".
		flatBirdPitch.SetFloat("flatbird", (1f / (1f + birdModifier)));
		sharpBirdPitch.SetFloat("sharpbird", (1f + birdModifier));
	}
}
