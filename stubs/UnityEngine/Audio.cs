// Stand-in for the Unity engine (not Unity itself): audio sources, clips and mixers as state holders; nothing is heard.
using System.Collections.Generic;
using UnityEngine.Audio;

namespace UnityEngine
{
	public class AudioClip : Object
	{
		float length_;

		/// <summary>Not part of Unity: the start makes blank named clips of a given length.</summary>
		public AudioClip(string name, float length) { this.name = name; length_ = length; }

		public float length { get { return length_; } }
	}

	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public float volume = 1f;
		public float pitch = 1f;
		public bool loop;
		public AudioMixerGroup outputAudioMixerGroup;
		bool playing;
		float endsAt;

		public bool isPlaying
		{
			get { return playing && (loop || clip == null || Time.time < endsAt); }
		}

		public void Play()
		{
			playing = true;
			endsAt = Time.time + (clip != null ? clip.length : 0f);
			Played(clip);
		}

		public void Stop() { playing = false; }

		public void PlayOneShot(AudioClip oneShot) { Played(oneShot); }

		void Played(AudioClip c)
		{
			if (EngineDriver.LogSounds)
				EngineDriver.Print("Sound: " + name + " plays " + (c != null ? c.name : "none")
					+ (outputAudioMixerGroup != null ? " via " + outputAudioMixerGroup.name : ""));
		}
	}
}

namespace UnityEngine.Audio
{
	public class AudioMixer : Object
	{
		readonly Dictionary<string, float> parameters = new Dictionary<string, float>();

		/// <summary>Not part of Unity: the start makes named mixers.</summary>
		public AudioMixer(string name) { this.name = name; }

		public bool SetFloat(string name, float value) { parameters[name] = value; return true; }
		public bool GetFloat(string name, out float value) { return parameters.TryGetValue(name, out value); }
	}

	public class AudioMixerGroup : Object
	{
		/// <summary>Not part of Unity: the start makes named groups.</summary>
		public AudioMixerGroup(string name) { this.name = name; }
	}
}
