/*
 * Keeps each world's puzzle data in a JSON file under the game's data folder and moves the player
 * from level select into a chosen puzzle. At start it reads every world's file over the matching
 * list entry, or writes the file from the inspector data when none exists. When an update is
 * requested it merges fresh data from a parallel updater list and keeps solved puzzles. A load
 * request from the level-select bird records the world and level, then a coroutine raises the
 * pre-move event, fades the screen, raises the move event and hands the world and level index to
 * the game manager.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.IO;

public class LevelLoadingManager : SPBehavior
{
	public delegate void PreMoveToLevelDelegate();
	public static event PreMoveToLevelDelegate OnPreMoveToLevel;

	public delegate void MoveToLevelDelegate();
	/// <summary>
	/// Raised after the fade and a half-second pause, 0.2 seconds before the puzzle data is handed
	/// over.
	/// </summary>
	public static event MoveToLevelDelegate OnMoveToLevel;

    /// <summary>
    /// One entry per world; MoveToLevelRoutine indexes it by the world enum cast to int, so the
    /// list order must match the enum's values.
    /// </summary>
    public List<PuzzleManager> puzzleLevelList = new List<PuzzleManager>();
    /// <summary>
    /// Must line up with puzzleLevelList index for index, and each entry's puzzle list must be at
    /// least as long as the loaded one, or the update pass indexes past its end.
    /// </summary>
    public List<PuzzleManager> puzzleUpdaterList = new List<PuzzleManager>();

	private LevelSelectWorld.LevelSelectEnum world;
	private int levelToLoad;
    private GameManager gameManager;
	public SpriteRenderer fadeScreen;
    /// <summary>
    /// Inspector switch that applies the updater data even when Loader.ApplyUpdate is false.
    /// </summary>
    public bool forceUpdate = false;

	void OnEnable()
	{
		LevelSelectBird.OnLoadLevel		+= OnLoadLevel;
        GameManager.OnBackToLevelSelect += OnBackToLevelSelect;
	}

	void OnDisable()
	{
		LevelSelectBird.OnLoadLevel		-= OnLoadLevel;
        GameManager.OnBackToLevelSelect -= OnBackToLevelSelect;
	}

	/// <summary>
	/// The stored world and level are read only at the end of the transition coroutine, about a
	/// second later.
	/// </summary>
	private void OnLoadLevel( LevelSelectWorld.LevelSelectEnum w, int i )
	{
		Debug.Log("Loading " + w + ", Level " + i);
		this.world = w;
		this.levelToLoad = i;

		MoveToLevel();
	}

    private void OnBackToLevelSelect()
    {
        
    }

    void Awake()
    {
        // Needs an object tagged GameManager in the scene; FindGameObjectWithTag returns null
        // otherwise and the GetComponent call throws.
        gameManager  = (GameObject.FindGameObjectWithTag("GameManager")).GetComponent<GameManager>();
    }

	// Use this for initialization
	void Start () 
	{
        LoadAllPuzzleData();
	}

    void LoadAllPuzzleData()
    {
        for (int worldIndex = 0; worldIndex < puzzleLevelList.Count; ++worldIndex )
        {
            // The file is named after the entry's Unity object name, so an entry named World1 maps
            // to World1.json directly in Application.dataPath.
            string filePath = System.IO.Path.Combine(Application.dataPath, puzzleLevelList[worldIndex].name + ".json");
            if (System.IO.File.Exists(filePath))
            {
                string dataAsJson = System.IO.File.ReadAllText(filePath);
                // Overwrites the fields of the existing list entry in place, so saved progress
                // replaces what was set in the inspector.
                JsonUtility.FromJsonOverwrite(dataAsJson, puzzleLevelList[worldIndex]);

                if (Loader.ApplyUpdate || forceUpdate)
                {
                    Debug.Log("Applying Update to levels");
                    // World-level settings come from the updater whether or not any puzzle in the
                    // world is solved.
                    puzzleLevelList[worldIndex].environmentType = puzzleUpdaterList[worldIndex].environmentType;
                    puzzleLevelList[worldIndex].amountToUnlock = puzzleUpdaterList[worldIndex].amountToUnlock;
                    puzzleLevelList[worldIndex].unlockNextWorldAchString = puzzleUpdaterList[worldIndex].unlockNextWorldAchString;
                    puzzleLevelList[worldIndex].beatAllAchString = puzzleUpdaterList[worldIndex].beatAllAchString;

                    for (int i = 0; i < puzzleLevelList[worldIndex].GamePuzzleList.Count; ++i)
                    {
                        
                        // Solved puzzles keep their saved layout; each unsolved one is rebuilt
                        // from the updater's puzzle at the same index, including that puzzle's
                        // levelIsSolved value.
                        if (puzzleLevelList[worldIndex].GamePuzzleList[i].levelIsSolved == false)
                        {
                            OverwritePuzzle(puzzleLevelList[worldIndex].GamePuzzleList[i], puzzleUpdaterList[worldIndex].GamePuzzleList[i]);
                            Debug.Log("Updating puzzle: World " + worldIndex + ", Level " + i);
                        }
                        else
                        {
                            Debug.Log("World " + worldIndex + ", Level " + i + " has been solved. Not updating");
                        }
                    }

                    // The merged result is written back, pretty-printed, so the next start reads
                    // it.
                    dataAsJson = JsonUtility.ToJson(puzzleLevelList[worldIndex], true);
                    System.IO.File.WriteAllText(Application.dataPath + "/" + puzzleLevelList[worldIndex].name + ".json", dataAsJson);
                }
                
            }
            else
            {
                // No saved file yet: the inspector data becomes the first file, and nothing is
                // merged on this run.
                string dataAsJson = JsonUtility.ToJson(puzzleLevelList[worldIndex], true);
                System.IO.File.WriteAllText(Application.dataPath + "/" + puzzleLevelList[worldIndex].name + ".json", dataAsJson);
            }
        }
    }

    private void MoveToLevel()
	{
	    StartCoroutine(MoveToLevelRoutine());
	}

    /// <summary>
    /// Transitions to the puzzle
    /// </summary>
    /// <returns></returns>
    private IEnumerator MoveToLevelRoutine()
    {
        // The null checks skip the raise when no listener is subscribed, since invoking a null
        // event throws.
        if (OnPreMoveToLevel != null)
        {
            OnPreMoveToLevel();
        }
        yield return StartCoroutine(fadeScreen.FadeEaseOut(0.0f, 1.0f, 0.3f));
        // Just a little dead time
        yield return new WaitForSeconds(0.5f);

        if(OnMoveToLevel != null)
		{
			OnMoveToLevel();
		}
        
        yield return new WaitForSeconds(0.2f);

        gameManager.LoadFromLevelSelect = true;
        // The enum's integer value picks the world, e.g. a world whose value is 2 passes
        // puzzleLevelList[2] with the stored level index.
        gameManager.LoadPuzzleData(puzzleLevelList[(int)world], levelToLoad);
    }

    /// <summary>
    /// Replaces the old puzzle's content with the new one's: fields are assigned, then the staff
    /// list is cleared and rebuilt staff by staff through the puzzle's own Add methods rather than
    /// by reusing the new staff objects.
    /// </summary>
    public void OverwritePuzzle(PuzzleElement oldPuzzle, PuzzleElement newPuzzleData)
    {
        oldPuzzle.staffList.Clear();
        oldPuzzle.puzzleStatus = newPuzzleData.puzzleStatus;
        oldPuzzle.puzzleNotes = newPuzzleData.puzzleNotes;
        oldPuzzle.isTutorialLevel = newPuzzleData.isTutorialLevel;
        oldPuzzle.objectColors = newPuzzleData.objectColors;
        oldPuzzle.tutorialType = newPuzzleData.tutorialType;
        oldPuzzle.savedNotification = newPuzzleData.savedNotification;
        oldPuzzle.LevelName = newPuzzleData.LevelName;
        oldPuzzle.levelIsSolved = newPuzzleData.levelIsSolved;
        
        for (int staffIndex = 0; staffIndex < newPuzzleData.staffList.Count; ++staffIndex )
        {
            StaffHolder staff = new StaffHolder();
            StaffHolder newStaff = newPuzzleData.staffList[staffIndex];
            oldPuzzle.AddStaff(staff, newStaff.staffType);

            staff.musicScaleType = newStaff.musicScaleType;

            for (int k = 0; k < newStaff.keySignature.Count; ++k)
            {
                // Key signature entries are copied field by field into new elements, so the two
                // puzzles don't share them.
                staff.keySignature.Add(new KeySignatureElement());
                staff.keySignature[k].note = newStaff.keySignature[k].note;
                staff.keySignature[k].tone = newStaff.keySignature[k].tone;
            }

            if (newStaff.hasVolanteSolution)
            {
                staff.hasVolanteSolution = true;
                staff.volanteSolution = newStaff.volanteSolution;
                // The staff ends up with a new VolanteSolution built from the source's note
                // sounds.
                staff.volanteSolution = new VolanteSolution(newStaff.volanteSolution.noteSounds);
            }
            
            staff.birdBucketEnabled = newStaff.birdBucketEnabled;

            //add staffbirds
            for (int staffBirdIndex = 0; staffBirdIndex < newStaff.staffBirdList.Count; ++staffBirdIndex)
            {
				StaffBirdHolder newStaffBird = newStaff.staffBirdList[staffBirdIndex];
				if (newStaffBird.birdType != StaffBird.BirdType.Invisible)
                {
					staff.AddStaffBird(newStaffBird.birdType, newStaffBird.staffStartLocation, newStaffBird.birdStartXPosition, newStaffBird.circleColor, newStaffBird.noteSound, newStaffBird.restPauseTime);

                }
                else
                {
					// Invisible birds pass the note sound a second time as AddStaffBird's extra
					// final argument.
					staff.AddStaffBird(newStaffBird.birdType, newStaffBird.staffStartLocation, newStaffBird.birdStartXPosition, newStaffBird.circleColor, newStaffBird.noteSound, newStaffBird.restPauseTime, newStaffBird.noteSound);
                }
            }

            //add Flightbirds
            for (int flightBirdIndex = 0; flightBirdIndex < newStaff.flightBirdList.Count; ++flightBirdIndex)
            {
                // Flight birds, nests and repeat bars are re-added from their holder fields in
                // list order.
                FlightBirdHolder newFlightBird = newStaff.flightBirdList[flightBirdIndex];
                staff.AddFlightBird(newFlightBird.birdType,
                                    newFlightBird.startLocation,
                                    newFlightBird.birdValue,
                                    newFlightBird.nextFlightDelay);
            }

            //birdNests
            for (int birdNestIndex = 0; birdNestIndex < newStaff.birdNestList.Count; ++birdNestIndex)
            {
                BirdNestHolder newBirdNest = newStaff.birdNestList[birdNestIndex];
                staff.AddBirdNest(newBirdNest.birdNestType,
                                    newBirdNest.nestLocation,
                                    newBirdNest.nestValue,
                                    newBirdNest.bottomValue, 
                                    newBirdNest.topValue);
            }

            //repeatBars
            for (int repeatBarsIndex = 0; repeatBarsIndex < newStaff.repeatBarsList.Count; ++repeatBarsIndex)
            {
                RepeatBarsHolder newRepeatBars = newStaff.repeatBarsList[repeatBarsIndex];
                staff.AddRepeatBars(newRepeatBars.repeatBarsType,
                                    newRepeatBars.leftBarXPosition,
                                    newRepeatBars.rightBarXPosition);
            }
            

        }

    }
}
