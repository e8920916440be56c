/*
 * Plays level music chosen by environment. Selecting a world stores its environment type, and
 * moving to a level copies the first matching LevelAudio entry's clips into a pool. Clips are then
 * drawn at random without repeats until the pool is empty, and then it is refilled. PlayClip fades
 * in, waits out the clip's length, then calls PlayNextTrack, which starts another PlayClip; this
 * chain runs until the return to level select stops all coroutines. Awake needs an AudioSource on
 * the same object and an object tagged EnvironmentManager.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class LevelAudioManager : SPBehavior {

    EnvironmentManager environmentManager;
    AudioSource audioSource;
    public List<AudioClip> clipList = new List<AudioClip>();
    /// <summary>
    /// Holds the clips not yet played in the current cycle, while clipList keeps the full set for
    /// refilling.
    /// </summary>
    List<AudioClip> runningClips = new List<AudioClip>();
    public List<LevelAudio> levelAudioList = new List<LevelAudio>();
    EnvironmentManager.EnvironmentType environmentType;

    bool levelAudioPlaying;
    float playTime;

    void OnEnable () {
        LevelSelectManager.OnSelectWorld += OnSelectWorld;
        LevelLoadingManager.OnMoveToLevel += OnMoveToLevel;
        GameManager.OnPreBackToLevelSelect += OnPreBackToLevelSelect;

    }

    void OnDisable () {
        LevelSelectManager.OnSelectWorld -= OnSelectWorld;
        LevelLoadingManager.OnMoveToLevel -= OnMoveToLevel;
        GameManager.OnPreBackToLevelSelect -= OnPreBackToLevelSelect;
    }

    //Choose our playlist
    void OnSelectWorld (LevelSelectWorld w)
    {
        environmentType = w.environmentType;
    }
    // start playing the level
    void OnMoveToLevel()
    {
        ChooseAudioGroup();
        int randomClip = Random.Range(0, runningClips.Count);
        audioSource.clip = runningClips[randomClip];
        // Takes the chosen clip out of the pool so it cannot play again until the pool refills.
        runningClips.Remove(runningClips[randomClip]);
        StartCoroutine(PlayClip());
    }

    //stop when we return to level select
    void OnPreBackToLevelSelect()
    {
        // Ends the PlayClip chain, so no next track starts after the fade.
        StopAllCoroutines();
        StartCoroutine(audioSource.FadeOutRoutine(audioSource.volume, 0.0f, 0.2f));
    }
   	void Awake()
    {
        audioSource = GetComponent<AudioSource>();
        environmentManager = GameObject.FindGameObjectWithTag("EnvironmentManager").GetComponent<EnvironmentManager>();
    }
    
    void ChooseAudioGroup()
    {
        clipList.Clear();
        runningClips.Clear();

        bool foundEnvironment = false;
        int foundIndex = 0;
        // Takes the first entry whose environment type matches and ignores any later entries for
        // the same type.
        for (int i = 0; i < levelAudioList.Count; i++)
        {
            if (environmentType == levelAudioList[i].environmentType)
            {
                foundEnvironment = true;
                foundIndex = i;
                break;
            }
            else if(foundEnvironment)
            {
                break;
            }
        }
        if(foundEnvironment)
        {
            for (int j = 0; j < levelAudioList[foundIndex].audioClips.Count; j++)
            {
                clipList.Add(levelAudioList[foundIndex].audioClips[j]);
                runningClips.Add(levelAudioList[foundIndex].audioClips[j]);
            }
        }
    }
    

    void PlayNextTrack()
    {
        int nextClipIndex;
        // Once every clip in the cycle has played, refills the pool so a new random cycle begins.
        if (runningClips.Count == 0)
        {
            for (int i = 0; i < clipList.Count; i++)
            {
                runningClips.Add(clipList[i]);
            }
        }

        nextClipIndex = Random.Range(0, runningClips.Count);
        audioSource.clip = runningClips[nextClipIndex];
        playTime = runningClips[nextClipIndex].length;
        runningClips.Remove(runningClips[nextClipIndex]);
        StartCoroutine(PlayClip());
    }

    IEnumerator PlayClip()
    {
        levelAudioPlaying = true;
        // Starts the fade as a separate coroutine, so the countdown below begins at once instead
        // of after the fade.
        StartCoroutine(audioSource.FadeInRoutine(0.0f, 0.65f, 0.35f));
        playTime = audioSource.clip.length;
        if (levelAudioPlaying)
        {
            // Counts down the clip length in scaled time, one frame per step. A 120 s clip waits
            // about 120 s of game time.
            while (playTime > 0)
            {
                playTime -= Time.deltaTime * 1.0f;
                yield return null;
            }
        }
        // Starts the next track from here, which keeps the music looping.
        PlayNextTrack();
    }
}

/// <summary>
/// Each entry links one environment type to its clips and is edited through levelAudioList.
/// </summary>
[System.Serializable]
    public class LevelAudio
    {
        public EnvironmentManager.EnvironmentType environmentType;
        public List<AudioClip> audioClips = new List<AudioClip>();
    }
