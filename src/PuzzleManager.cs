/*
 * Defines the serializable puzzle data. A PuzzleManager asset holds an ordered list of
 * PuzzleElement, each PuzzleElement holds StaffHolder entries, and each StaffHolder holds lists of
 * staff bird, flight bird, nest and repeat bar holders built through its Add methods. Each holder
 * type stores the type, position and value settings for laying out its object, plus a field that
 * references the object itself. PuzzleElement also carries level select stats; CompleteLevel
 * records a solve and writes the whole owning asset as JSON into the data folder.
 */
using System.Collections.Generic;
using UnityEngine;
using System.IO;
using System.Linq;

[System.Serializable]
public class PuzzleElement{
	/// <summary>
	/// Private and without SerializeField, so Unity serialization and JsonUtility skip it; it must
	/// be set through PuzzleManager or the second constructor before CompleteLevel runs.
	/// </summary>
	PuzzleManager puzzleManager;
	public enum ObjectColors{
		Normal,
		Inverted
	}
	// Puzzle Rating
	public enum PuzzleStatus{
		None,
		Bad,
		Eh,
		Maybe,
		Okay,
		Good,
		Great
	}
	public PuzzleStatus puzzleStatus;
	public PuzzleManager PuzzleManager{
		get{ return puzzleManager; }
		set{ puzzleManager = value; }
	}
	public List<StaffHolder> staffList = new List<StaffHolder>();

	public bool showPuzzleNotes;
	public string puzzleNotes;
	public bool isTutorialLevel;
	public ObjectColors objectColors;
	public TutorialManager.TutorialType tutorialType;

	// For Level Select Stats
	public bool showData;
	[SerializeField] public string levelTimeString = "---";
	public bool savedNotification;
	public string LevelName;
	[SerializeField] public bool levelIsSolved;
	[SerializeField] public int levelInt;
	[SerializeField] public float timeInSeconds;
	[SerializeField] public int attempts;
	public bool editStats;

	public PuzzleElement(){
	}

	public PuzzleElement(PuzzleManager m){
		puzzleManager = m;
	}

	public void AddStaff(StaffHolder h, Staff.StaffType t){
		// Sets the holder's type before adding it; the list accepts the same holder twice.
		h.StaffType = t;
		staffList.Add(h);
	}

	public void RemoveStaff(StaffHolder s){
		// List.Remove drops only the first matching entry, so a holder added twice remains in the
		// list once.
		if(staffList.Contains(s)){
			staffList.Remove(s);
		}
	}

	public void AddAttempt(){
		// Increments the stored count; CompleteLevel later replaces attempts with the value passed
		// to it.
		attempts++;
	}

	public void CompleteLevel(float t, string ts, int at){
		// Stores the given time, time text and attempt count, replacing earlier values rather than
		// adding to them, and marks the level solved.
		timeInSeconds = t;
		levelTimeString = ts;
		attempts = at;
		levelIsSolved = true;
		string path = Path.Combine(Application.dataPath, puzzleManager.name + ".json");
		// Pretty-printed JSON of the whole owning asset, so every puzzle in GamePuzzleList is
		// written, not only this one.
		string data = JsonUtility.ToJson(puzzleManager, true);
		// Writes to the data folder as the asset name plus ".json", replacing any existing file of
		// that name.
		File.WriteAllText(Application.dataPath + "/" + puzzleManager.name + ".json", data);
	}
}

[System.Serializable]
public class StaffHolder{
	public Staff staff;
	public Staff.StaffType staffType;
	public Staff.StaffType StaffType{
		get{ return staffType; }
		set{ staffType = value; }
	}

	public List<KeySignatureElement> keySignature = new List<KeySignatureElement>();
	public MusicScales.ScaleType musicScaleType;

	public List<StaffBirdHolder> staffBirdList = new List<StaffBirdHolder>();
	
	public List<FlightBirdHolder> flightBirdList = new List<FlightBirdHolder>();

	public List<BirdNestHolder> birdNestList = new List<BirdNestHolder>();

	public List<RepeatBarsHolder> repeatBarsList = new List<RepeatBarsHolder>();

	public bool hasVolanteSolution;
	public VolanteSolution volanteSolution;

	public bool birdBucketEnabled;	

	public StaffHolder(){
	}

	public StaffHolder(Staff.StaffType type){
		staffType = type;
	}

	public void AddStaffBird(StaffBird.BirdType t, int loc, float xpos, Color c, Staff.NoteSound ns, float r){
		staffBirdList.Add(new StaffBirdHolder(t, loc, xpos, c, ns, r));
	}

	public void AddStaffBird(StaffBird.BirdType t, int loc, float xpos, Color c, Staff.NoteSound ns, float r, Staff.NoteSound invs){
		// Same as the overload above, plus the sound stored as invisibleSound.
		staffBirdList.Add(new StaffBirdHolder(t, loc, xpos, c, ns, r, invs));
	}

	public void AddFlightBird(FlightBird.BirdType t, FlightBird.StartLocation st, int v, float nfd){
		flightBirdList.Add(new FlightBirdHolder(t, st, v, nfd));
	}

	public void AddBirdNest(BirdNest.BirdNestType bnt, BirdNest.NestLocation loc, int v, int bv, int tv){
		birdNestList.Add(new BirdNestHolder(bnt, loc, v, bv, tv));
	}

	public void AddRepeatBars(RepeatBars.RepeatBarsType t, float lp, float rp){
		repeatBarsList.Add(new RepeatBarsHolder(t, lp, rp));
	}
}


[System.Serializable]
public class StaffBirdHolder{
	public StaffBird bird;
	public StaffBird.BirdType birdType;
	public Staff.NoteSound noteSound;
	public int staffStartLocation;
	public float birdStartXPosition;
	public bool showData;
	/// <summary>
	/// These defaults stay only with the parameterless constructor; the other constructors
	/// overwrite both.
	/// </summary>
	public Color circleColor = Color.red;
	public float restPauseTime = 1f;
	public Staff.NoteSound invisibleSound;

	public StaffBirdHolder(){
	}

	public StaffBirdHolder(StaffBird.BirdType t, int loc, float xpos, Color c, Staff.NoteSound ns, float r){
		birdType = t;
		staffStartLocation = loc;
		noteSound = ns;
		birdStartXPosition = xpos;
		circleColor = c;
		restPauseTime = r;
	}

	public StaffBirdHolder(StaffBird.BirdType t, int loc, float xpos, Color c, Staff.NoteSound ns, float r, Staff.NoteSound invs){
		birdType = t;
		staffStartLocation = loc;
		noteSound = ns;
		birdStartXPosition = xpos;
		circleColor = c;
		restPauseTime = r;
		invisibleSound = invs;
	}
	public void blah(){
	}
}

[System.Serializable]
public class FlightBirdHolder{
	public FlightBird bird;
	public FlightBird.BirdType birdType;
	/// <summary>
	/// The default of 3 applies only when the holder is built with the parameterless constructor.
	/// </summary>
	public int birdValue = 3;
	public FlightBird.StartLocation startLocation;
	public float nextFlightDelay;
	public bool showData;

	public FlightBirdHolder(){
	}
	
	public FlightBirdHolder(FlightBird.BirdType t, FlightBird.StartLocation st, int v, float nfd){
		birdType = t;
		birdValue = v;
		startLocation = st;
		nextFlightDelay = nfd;
	}
}

[System.Serializable]
public class BirdNestHolder{
	public BirdNest birdNest;
	public BirdNest.BirdNestType birdNestType;
	public BirdNest.NestLocation nestLocation;
	public int nestValue;
	public int bottomValue;
	public int topValue;
	public bool showData;

	public BirdNestHolder(){
	}

	public BirdNestHolder(BirdNest.BirdNestType bnt, BirdNest.NestLocation loc, int v, int bv, int tv){
		birdNestType = bnt;
		nestLocation = loc;
		nestValue = v;
		bottomValue = bv;
		topValue = tv;
	}
}

[System.Serializable]
public class RepeatBarsHolder{
	public RepeatBars repeatBars;
	public RepeatBars.RepeatBarsType repeatBarsType;
	public bool showData;
	/// <summary>
	/// The defaults of -1.5 and 1.5 are replaced by the constructor arguments.
	/// </summary>
	public float leftBarXPosition = -1.5f;
	public float rightBarXPosition = 1.5f;

	public RepeatBarsHolder(){
	}

	public RepeatBarsHolder(RepeatBars.RepeatBarsType type, float lp, float rp){
		repeatBarsType = type;
		leftBarXPosition = lp;
		rightBarXPosition = rp;
	}
}

[System.Serializable]
public class PuzzleManager : ScriptableObject {
	// environmentType can be changed in inspector
	public EnvironmentManager.EnvironmentType environmentType = EnvironmentManager.EnvironmentType.City;	
	/// <summary>
	/// The order of this list is changed by MoveUp and MoveDown.
	/// </summary>
	[SerializeField] public List<PuzzleElement> GamePuzzleList = new List<PuzzleElement>();

	public Staff staffPrefab;
	public StaffBird staffBirdPrefab;
	public FlightBird fightBirdPrefab;
	public BirdNest birdNestPrefab;

	public int amountToUnlock;

	public string beatAllAchString = "";
	public string unlockNextWorldAchString = "";

	public PuzzleElement AddNewPuzzle(){
		// The new element has no PuzzleManager reference, so one must be set before its
		// CompleteLevel is called.
		PuzzleElement pz = new PuzzleElement();
		GamePuzzleList.Add(pz);
		return pz;
	}

	public void RemovePuzzle(PuzzleElement p){
		if(GamePuzzleList.Contains(p)){
			GamePuzzleList.Remove(p);
		}
	}
	
	public int CompletedLevels(){
		// Counts the elements whose levelIsSolved is true; an empty list gives 0.
		return GamePuzzleList.Count(t => t.levelIsSolved == true);
	}

	public void MoveUp(int a){
		// Index 0 is left alone; for example, MoveUp(2) passes 2 and 1 to Swap.
		if(a > 0){
			GamePuzzleList.Swap(a, a-1);
		}
	}

	public void MoveDown(int a){
		// The last index is left alone; with 5 entries MoveDown(4) does nothing and MoveDown(3)
		// passes 3 and 4 to Swap.
		if(a < GamePuzzleList.Count - 1){
			GamePuzzleList.Swap(a, a+1);
		}
	}
}
