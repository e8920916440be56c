/*
 * Tracks per-level statistics from GameManager events: the time spent in a level, counted by a
 * coroutine that skips paused frames, and attempts, added at each flight start while the level is
 * unsolved. A successful flight stops counting and, for a level not yet solved, hands the time, a
 * minutes:seconds string and the attempts to the PuzzleElement, then checks achievements against
 * the PuzzleManager last sent by LevelSelectWorld, which must arrive before a first solve. A
 * static total of distance flown is shared by all instances and written to encrypted player prefs
 * on every addition.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class StatisticsManager : SPBehavior {
    #region events
    private void OnEnable()
    {
        GameManager.OnLoadPuzzle += OnLoadPuzzle;
        GameManager.OnPauseGame += OnPauseGame;
        GameManager.OnStartFlight += OnStartFlight;
        GameManager.OnSuccessfulFlight += OnSuccessfulFlight;
        GameManager.OnResetLevel += OnResetLevel;
        LevelSelectWorld.OnSendPuzzleManager += OnSendPuzzleManager;
    }
    private void OnDisable()
    {
        GameManager.OnLoadPuzzle -= OnLoadPuzzle;
        GameManager.OnPauseGame -= OnPauseGame;
        GameManager.OnStartFlight -= OnStartFlight;
        GameManager.OnSuccessfulFlight -= OnSuccessfulFlight;
        GameManager.OnResetLevel -= OnResetLevel;
        LevelSelectWorld.OnSendPuzzleManager -= OnSendPuzzleManager;
    }
    private void OnLoadPuzzle(PuzzleElement p)
    {
        // The timer is zeroed before counting is turned on and a new counting coroutine starts; the
        // one of a level left unsolved is stopped first, so time is not counted twice.
        ResetCounters();
        enableCounting = true;
        LoadStats(p);
        StopAllCoroutines();
        StartCoroutine(CountTimeRoutine());
    }
    void OnPauseGame(GameStateManager.GameState previousState, GameStateManager.GameState state)
    {
        // Any state other than Paused lets the timer count again.
        if (state == GameStateManager.GameState.Paused)
            gamePaused = true;
        else
            gamePaused = false;
    }
    void OnStartFlight()
    {
        AddAttempt();
    }
    void OnSuccessfulFlight()
    {
        SaveData();
    }
    void OnSendPuzzleManager(PuzzleManager p)
    {
        // The only place puzzleManager is set; AchievementChecks reads it.
        puzzleManager = p;
    }
    void OnResetLevel()
    {
        // Copies the static total into this instance at each level reset.
        totalDistFlown = TotalDistanceFlown;
    }
    #endregion

    private void Awake()
    {
        gameManager = GetComponent<GameManager>();
    }

	// Use this for initialization
	void Start () {
	}
    /// <summary>
    /// Adds Time.deltaTime once per unpaused frame; SaveData clears enableCounting, which ends the
    /// loop at its next check.
    /// </summary>
    IEnumerator CountTimeRoutine()
    {
        while (enableCounting)
        {
            if (gamePaused)
                yield return null;
            else
                levelTime += Time.deltaTime;
            yield return null;
        }
    }
    void LoadStats(PuzzleElement pz)
    {
        puzzle = pz;
    }
    void SaveData()
    {
        enableCounting = false;
        // Whole minutes and zero-padded seconds: 125.7 s gives 2 and 5, so "2:05"; minutes are not
        // capped at 59, so 3700 s gives "61:40".
        TimeSpan t = TimeSpan.FromSeconds(levelTime);
        string styledTime = string.Format("{0}:{1:00}", (int)t.TotalMinutes, t.Seconds);
        Debug.LogWarning("*** Saving stats *** Attemps: " + puzzle.attempts + " --- Time: " + styledTime);
        // Only a first solve passes time and attempts to CompleteLevel and runs the achievement
        // checks.
        if (!puzzle.levelIsSolved)
        {
            puzzle.CompleteLevel(levelTime, styledTime, puzzle.attempts);
            AchievementChecks();
        }
    }
    private void AchievementChecks()
    {
        int beatenLevelsCount = 0;
        // Counts solved levels across the whole world's puzzle list.
        for (int i = 0; i < puzzleManager.GamePuzzleList.Count; i++)
        {
            if (puzzleManager.GamePuzzleList[i].levelIsSolved)
                beatenLevelsCount++;
        }
        // Next-world achievement: the solved count reaches amountToUnlock, its flag is still 0 and
        // the world is not SnowyPlace; the flag is set to 1 before unlocking, so later solves skip
        // it.
        if (beatenLevelsCount >= puzzleManager.amountToUnlock && (PlayerPrefsUtility.GetEncryptedInt(puzzleManager.unlockNextWorldAchString) == 0 && puzzleManager.environmentType != EnvironmentManager.EnvironmentType.SnowyPlace))
        {
            Debug.Log(puzzleManager.name + " " + puzzleManager.unlockNextWorldAchString);
            PlayerPrefsUtility.SetEncryptedInt(puzzleManager.unlockNextWorldAchString, 1);
            GameManager.UnlockAchievement(puzzleManager.unlockNextWorldAchString);
        }
        // All-levels achievement, guarded by its own saved flag in the same way.
        if (beatenLevelsCount >= puzzleManager.GamePuzzleList.Count && PlayerPrefsUtility.GetEncryptedInt(puzzleManager.beatAllAchString) == 0)
        {
            PlayerPrefsUtility.SetEncryptedInt(puzzleManager.beatAllAchString, 1);
            GameManager.UnlockAchievement(puzzleManager.beatAllAchString);
        }
    }
    void AddAttempt()
    {
        // Flights on a solved level add no attempts.
        if (!puzzle.levelIsSolved)
            puzzle.AddAttempt();
    }
    void ResetCounters()
    {
        levelTime = 0f;
    }

    /// <summary>
    /// Static, so it needs no instance; each call saves the running total, so adding 10 and then
    /// 2.5 saves 12.5.
    /// </summary>
    public static void AddToTotalDistance(float x)
    {
        TotalDistanceFlown += x;
        PlayerPrefsUtility.SetEncryptedFloat("totaldistanceflown", TotalDistanceFlown);
    }
    float levelTime;
    bool enableCounting;
    GameManager gameManager;
    public LevelLoadingManager levelLoadingmanager;
    PuzzleManager puzzleManager;
    PuzzleElement puzzle;
    public static float TotalDistanceFlown;

    private float totalDistFlown;
}
