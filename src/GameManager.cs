/*
 * Runs each puzzle level through its life by raising static events and writing
 * GameStateManager.gameState at every phase. A load call turns a PuzzleElement's holder data into
 * pooled staffs, birds, nests and repeat bars, then after a short delay SetupRoutine starts input
 * polling and moves the level to staff setup. StartFlightRoutine moves it to flight, nest
 * callbacks count arrivals, and a failure resets back through SetupRoutine. Advancing, returning
 * to level select and quitting each fade the screen and set exitingLevel or inputIsEnabled, so
 * pending setups and the per-frame input loop stop.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Most phases run as coroutines, so several can be alive at once. The flags levelResetting,
/// exitingLevel and waitingForTransition keep them from stepping on each other.
/// </summary>
public class GameManager : SPBehavior {
	/*
	GAME MANAGER
		Manages all states of the game.

	DETAILS:
		The game manager controls the setup, run, failure, and completion of each puzzle level. This class references PuzzleData in order to read all children
		values and store them in an instantiated puzzle (loadedPuzzle).
	*/

	#region Delegates
		public delegate void LoadEnvironmentDelegate();
		public delegate void UnloadEnvironmentDelegate();
		public delegate void SetTutorialDelegate(TutorialManager.TutorialType t);
		public delegate void RunTutorialDelegate(TutorialManager.TutorialType t);
		public delegate void EndTutorialDelegate();
		public delegate void OnLoadPuzzleDelegate(PuzzleElement p);
		public delegate void PreSetupDelegate();
		public delegate void StaffSetupDelegate();
		public delegate void LevelNowRunningDelegate();
		public delegate void PreFlightDelegate();
		public delegate void StartFlightDelegate();
		public delegate void BeginPlaybackDelegate();
		public delegate void EndPlaybackDelegate();
		public delegate void SuccessfulFlightDelegate();
		public delegate void FailedLevelDelegate();
		public delegate void OnPreResetDelegate();
		public delegate void ResetLevelDelegate();
		public delegate void NextLevelDelegate();
		public delegate void BackToLevelSelectDeleate();
		public delegate void PreLeaveLevelDelegate();
		public delegate void PreBackToLevelSelectDelegate();
		public delegate void BackToWorldSelectDelegate();
		public delegate void FullResetLevelDelegate();
		public delegate void PostPuzzleDelegate();
		public delegate void VolantesCompleteDelegate();
		/// <summary>
		/// The first argument is the state before the change and the second is the state after it.
		/// On resume both arguments are the state being restored.
		/// </summary>
		public delegate void PauseGameDelegate(GameStateManager.GameState ps, GameStateManager.GameState gs);
		public delegate void UnlockAchievementDelegate(string s);
		/// <summary>
		/// The events are static, so listeners need no reference to this manager. Every raise
		/// checks for null first, because raising an event with no subscribers would throw. Several
		/// state changes sit inside those checks, so they happen only while the event has
		/// subscribers.
		/// </summary>
		public static event LoadEnvironmentDelegate OnLoadEnvironment;
		public static event UnloadEnvironmentDelegate OnUnloadEnvironment;
		public static event SetTutorialDelegate OnSetTutorial;
		public static event RunTutorialDelegate OnRunTutorial;
		public static event EndTutorialDelegate OnEndTutorial;
		public static event OnLoadPuzzleDelegate OnLoadPuzzle;
		public static event PreSetupDelegate OnPreSetup;
		public static event StaffSetupDelegate OnStaffSetup;
		public static event LevelNowRunningDelegate OnLevelNowRunning;
		public static event PreFlightDelegate OnPreFlight;
		public static event StartFlightDelegate OnStartFlight;
		public static event BeginPlaybackDelegate OnBeginPlayback;
		public static event EndPlaybackDelegate OnEndPlayback;
		public static event SuccessfulFlightDelegate OnSuccessfulFlight;
		public static event FailedLevelDelegate OnFailedLevel;
		public static event OnPreResetDelegate OnPreReset;
		public static event ResetLevelDelegate OnResetLevel;
		public static event NextLevelDelegate OnNextLevel;
		public static event BackToLevelSelectDeleate OnBackToLevelSelect;
		public static event PreLeaveLevelDelegate OnPreLeaveLevel;
		public static event PreBackToLevelSelectDelegate OnPreBackToLevelSelect;
		public static event BackToWorldSelectDelegate OnBackToWorldSelect;
		public static event FullResetLevelDelegate OnFullReset;
		public static event PostPuzzleDelegate OnPostPuzzle;
		public static event VolantesCompleteDelegate OnVolantesCompleted;
		public static event PauseGameDelegate OnPauseGame;
		public static event UnlockAchievementDelegate OnUnlockAchievement;
	#endregion

	#region Variables
		private SteamManager steamManager;
		private GameStateManager gameStateManager;
		/// <summary>
		/// Saved by PauseGameSetup and written back by ResumeGameRoutine.
		/// </summary>
		private GameStateManager.GameState prePauseState;
		private List<GameObject> levelObjects = new List<GameObject>();
		private SelectionManager selectionManager;
		public PuzzleManager puzzleData;
		public PuzzleElement loadedPuzzle;
		/// <summary>
		/// Index into puzzleData.GamePuzzleList. NextLevelRoutine increments it before loading.
		/// </summary>
		public int puzzleToLoad;
		/// <summary>
		/// Every staff this manager has built or reused, without duplicates. Only UnloadPuzzle
		/// clears it.
		/// </summary>
		private List<Staff> staffList = new List<Staff>();
		/// <summary>
		/// Pool pair: active objects belong to the current level, and inactive ones are disabled
		/// and taken first (from index 0) before a new prefab is instantiated. The same pattern is
		/// used for birds, nests and repeat bars.
		/// </summary>
		private List<Staff> activeStaffList = new List<Staff>();
		private List<Staff> inactiveStafflist = new List<Staff>();
		public Staff staffPrefab;
		/// <summary>
		/// Rebuilt on each load in build order (staff by staff). selectedBird indexes into it for
		/// keyboard selection.
		/// </summary>
		private List<StaffBird> staffBirdList = new List<StaffBird>();
		private List<StaffBird> activeStaffBirdList = new List<StaffBird>();
		private List<StaffBird> inactiveStaffBirdList = new List<StaffBird>();
		public StaffBird staffBirdPrefab;
		private List<FlightBird> flightBirdList = new List<FlightBird>();
		private List<FlightBird> activeFlightBirdList = new List<FlightBird>();
		private List<FlightBird> inactiveFlightBirdList = new List<FlightBird>();
		public FlightBird flightBirdPrefab;
		private List<BirdNest> activeBirdNestList = new List<BirdNest>();
		private List<BirdNest> inactiveBirdNestList = new List<BirdNest>();
		public BirdNest birdNestPrefab;
		private List<RepeatBars> activeRepeatBarsList = new List<RepeatBars>();
		private List<RepeatBars> inactiveRepeatBarsList = new List<RepeatBars>();
		public RepeatBars repeatBarsPrefab;
		/// <summary>
		/// Seconds SetupRoutine waits between pre-setup and staff setup.
		/// </summary>
		private float staffSetupDelay = 0.5f;
		/// <summary>
		/// Seconds between the PreFlight and BirdFlight states.
		/// </summary>
		private float preFlightDelay = 0.1f;
		/// <summary>
		/// Seconds ResetLevelRoutine waits before raising the reset events.
		/// </summary>
		private float resetLevelDelay = 0.25f;
		[SerializeField]
		private int rowCount = 10;
		/// <summary>
		/// The first staff of a puzzle sits at topStaffY, and every later staff sits at
		/// bottomStaffY.
		/// </summary>
		private float topStaffY = 1.71f;
		private float bottomStaffY = -3f;
		/// <summary>
		/// Set back to -1 on each resume.
		/// </summary>
		private int highlightedPauseMenuOption = -1;
		private PauseMenuManager pauseMenuManager;
		public SpriteRenderer fadeScreen;
		/// <summary>
		/// When true, the next SetupRoutine fades in from the fade screen before it enables input.
		/// It is cleared after one use.
		/// </summary>
		private bool loadFromLevelSelect = false;
		public bool LoadFromLevelSelect{
			set{ loadFromLevelSelect = value; }
			get{ return loadFromLevelSelect; }
		}
		/// <summary>
		/// Loop condition of ReadInputRoutine. Setting it false ends that loop on its next frame;
		/// setting it true does not start a loop on its own.
		/// </summary>
		private bool inputIsEnabled = false;
		/// <summary>
		/// True from the moment a reset is requested until SetupRoutine or StartFlightRoutine runs.
		/// It keeps failure, short-circuit and full-reset paths from starting a second reset.
		/// </summary>
		private bool levelResetting = false;
		private bool isLastLevel = false;
		/// <summary>
		/// Makes OnLevelNowRunning fire once per run of a level rather than after every reset. A
		/// successful flight clears it.
		/// </summary>
		private bool levelIsRunning = false;
		//Sounds
		public List<AudioClip> eraseSoundList = new List<AudioClip>();
		//Tutorial stuff
		public List<TypogenicText> tutorialText = new List<TypogenicText>();
		public SpriteRenderer tutorialNest;
		public TypogenicText tutorialNestText;
		public SpriteRenderer tutorialCheck;
		public SpriteRenderer inversion;
		public Sprite correct;
		public Sprite wrong;
		private List<StaffBird> tutorialStaffBirdList = new List<StaffBird>();
		private List<FlightBird> tutorialFlightBirdList = new List<FlightBird>();
		private List<BirdNest> tutorialBirdNestList = new List<BirdNest>();
		[SerializeField]
		private int flightBirdsInLevel = 0;
		private int originalFlightBirdCount = 0;
		private int completedBirdCount = 0;
		/// <summary>
		/// Index into staffBirdList of the bird the keyboard currently controls.
		/// </summary>
		private int selectedBird = 0;
		public AudioSource eraseSound;
		/// <summary>
		/// Consumed by ResetLevelRoutine, which raises OnFullReset before the normal reset.
		/// </summary>
		private bool fullReset = false;
		/// <summary>
		/// NextLevelRoutine waits while this is true. OnTransitionOver clears it.
		/// </summary>
		private bool waitingForTransition = false;
		/// <summary>
		/// volantesReported counts ReportVolante calls in the current attempt. volantesInLevel
		/// counts the loaded staffs that have a volante solution.
		/// </summary>
		private int volantesReported = 0;
		private int volantesInLevel = 0;
		/// <summary>
		/// While true, neither a load nor a reset starts SetupRoutine.
		/// </summary>
		private bool exitingLevel = false;
		private bool isTutorialLevel = false;
		private bool runningTutorial = false;
		private TutorialManager.TutorialType tutorialType = TutorialManager.TutorialType.None;
	#endregion

	#region Event Subscriptions
		/// <summary>
		/// Each subscription has a matching removal in OnDisable. The source events are static, so
		/// without the removal they would keep calling into a disabled or destroyed manager.
		/// </summary>
		private void OnEnable(){
			BirdNest.OnSuccessfulBird += OnSuccessfulBird;
			BirdNest.OnFailedBird += OnFailedBird;
			SelectionManager.OnSetSelectedObject += OnSetSelectedObject;
			NextLevelButton.OnStartNextALevelLoad += OnStartNextALevelLoad;
			LevelTransitionScreen.OnTransitionOver += OnTransitionOver;
			FlightBird.OnMultiplyRemoval += OnMultiplyRemoval;
			FlightBird.OnCallTutorial += OnCallTutorial;
			QuitMenuButton.OnQuitGame += OnQuitGame;
		}

		private void OnDisable(){
			BirdNest.OnSuccessfulBird -= OnSuccessfulBird;
			BirdNest.OnFailedBird -= OnFailedBird;
			SelectionManager.OnSetSelectedObject -= OnSetSelectedObject;
			NextLevelButton.OnStartNextALevelLoad -= OnStartNextALevelLoad;
			LevelTransitionScreen.OnTransitionOver -= OnTransitionOver;
			FlightBird.OnMultiplyRemoval -= OnMultiplyRemoval;
			FlightBird.OnCallTutorial -= OnCallTutorial;
			QuitMenuButton.OnQuitGame -= OnQuitGame;
		}

		/// <summary>
		/// The level completes on the exact arrival that matches the target. For example, with two
		/// staffs of 3 flight birds each the target is 6, and the sixth success sets BirdSuccess,
		/// clears levelIsRunning and starts post-puzzle handling. This only happens while
		/// OnSuccessfulFlight has subscribers.
		/// </summary>
		private void OnSuccessfulBird(FlightBird b, BirdNest n){
			completedBirdCount++;
			if(completedBirdCount == flightBirdsInLevel){
				if(OnSuccessfulFlight != null){
					Debug.LogWarning("*** ALL BIRDS HAVE REACHED THE NEST; LEVEL IS COMPLETE! ***");
					gameStateManager.gameState = GameStateManager.GameState.BirdSuccess;
					levelIsRunning = false;
					OnSuccessfulFlight();
					PostPuzzleManagement();
				}
			}
		}

		/// <summary>
		/// Every failed bird starts its own routine. The levelResetting check at the end of that
		/// routine is what limits how many resets follow.
		/// </summary>
		private void OnFailedBird(FlightBird b){
			StartCoroutine(FailedBirdRoutine());
		}

		/// <summary>
		/// Keeps selectedBird in step when a staff bird is selected from outside this class, so the
		/// arrow keys continue from that bird.
		/// </summary>
		private void OnSetSelectedObject(GameObject o){
			if(o.GetComponent<StaffBird>()){
				selectedBird = staffBirdList.IndexOf(o.GetComponent<StaffBird>());
			}
		}

		private void OnStartNextALevelLoad(){
			GoToNextLevel();
		}

		/// <summary>
		/// Releases the wait loop in NextLevelRoutine.
		/// </summary>
		private void OnTransitionOver(){
			waitingForTransition = false;
		}

		/// <summary>
		/// A removal lowers the number of arrivals that OnSuccessfulBird needs to reach.
		/// </summary>
		private void OnMultiplyRemoval(){
			flightBirdsInLevel--;
		}

		/// <summary>
		/// OnRunTutorial is raised for any tutorial type, but only the Basic type starts a
		/// coroutine here.
		/// </summary>
		private void OnCallTutorial(){
			if(isTutorialLevel && OnRunTutorial != null){
				OnRunTutorial(tutorialType);
				runningTutorial = true;
				switch(tutorialType){
					case TutorialManager.TutorialType.Basic:
						Debug.LogWarning("Run basic tutorial");
						StartCoroutine(BasicTutorial());
					break;
				}
			}
		}

		/// <summary>
		/// Input stops first so that no key is handled during the fade. Application.Quit runs in
		/// the fade's completion callback.
		/// </summary>
		private void OnQuitGame(){
			inputIsEnabled = false;
			StartCoroutine(fadeScreen.FadeEaseIn(0, 1, 0.35f, 0, () => {
				Application.Quit();
			}));
		}
	#endregion

	#region System Functions
		/// <summary>
		/// The managers are found by tag. A missing tagged object makes FindGameObjectWithTag
		/// return null, and the GetComponent call then throws.
		/// </summary>
		private void Awake(){
			gameStateManager = GameObject.FindGameObjectWithTag("GameStateManager").GetComponent<GameStateManager>();
			selectionManager = GameObject.FindGameObjectWithTag("SelectionManager").GetComponent<SelectionManager>();
			pauseMenuManager = GameObject.FindGameObjectWithTag("PauseMenuManager").GetComponent<PauseMenuManager>();
		}

		/// <summary>
		/// The tutorial UI and the colour inversion overlay stay hidden until a puzzle asks for
		/// them.
		/// </summary>
		private void Start(){
			HideTutorialText();
			inversion.enabled = false;
		}
	#endregion

	#region Setup
		/// <summary>
		/// Runs 0.35 s after a load and straight after each reset. It waits one frame, ensures a
		/// single input loop, raises pre-setup, clears the attempt counters, waits staffSetupDelay,
		/// then enters StaffSetup and selects the first staff bird.
		/// </summary>
		private IEnumerator SetupRoutine(){
			yield return null;

			if(LoadFromLevelSelect){
				LoadFromLevelSelect = false;
				// Input is enabled in the fade callback, so the check below sees inputIsEnabled
				// true and does not start a second input loop, which would handle every key twice.
				yield return StartCoroutine(fadeScreen.FadeEaseOut(1, 0, 0.35f, 0, () => {
					inputIsEnabled = true;
					StartCoroutine(ReadInputRoutine());
				}));
			}

			if(!inputIsEnabled){
				inputIsEnabled = true;
				StartCoroutine(ReadInputRoutine());
			}

			if(OnPreSetup != null){
				Debug.LogWarning("*** PRESETUP ***");
				OnPreSetup();
				gameStateManager.gameState = GameStateManager.GameState.PreSetup;
			}

			levelResetting = false;

			// Counters are cleared before the player gets control, so arrivals and volantes from a
			// failed attempt do not carry over.
			ClearLevelData();

			yield return new WaitForSeconds(staffSetupDelay);

			if(OnStaffSetup != null){
				Debug.LogWarning("*** STAFF SETUP ***");
				OnStaffSetup();
				gameStateManager.gameState = GameStateManager.GameState.StaffSetup;
				selectedBird = 0;
				// Undoes the multiply removals made during the previous attempt.
				flightBirdsInLevel = originalFlightBirdCount;
				// The puzzle needs at least one staff bird, because index 0 of an empty list
				// throws.
				SelectBird(staffBirdList[selectedBird]);
				if(OnLevelNowRunning != null){
					if(!levelIsRunning){
						levelIsRunning = true;
						OnLevelNowRunning();
					}
				}
			}
		}

		/// <summary>
		/// The overloads chain down: no argument uses puzzleToLoad, (manager, index) stores both,
		/// an index looks up the element, and the PuzzleElement overload does the work.
		/// </summary>
		public void LoadPuzzleData(){
			LoadPuzzleData(puzzleToLoad);
		}

		public void LoadPuzzleData(PuzzleManager pz, int i){
			puzzleToLoad = i;
			puzzleData = pz;
			LoadPuzzleData(i);
		}

		public void LoadPuzzleData(int i){
			puzzleToLoad = i;
			LoadPuzzleData(puzzleData.GamePuzzleList[i]);
		}

		/// <summary>
		/// The environment and OnLoadPuzzle events fire in any state. The rebuild below runs only
		/// in None, PostPuzzle or LevelSelect, so a load during play raises the events and changes
		/// nothing else.
		/// </summary>
		public void LoadPuzzleData(PuzzleElement pz){
			LoadEnvironment();

			if(OnLoadPuzzle != null){
				OnLoadPuzzle(pz);
			}

			// Covers calls made before Awake has assigned the field.
			if(!gameStateManager){
				gameStateManager = GameObject.FindGameObjectWithTag("GameStateManager").GetComponent<GameStateManager>();
			}

			if(gameStateManager.gameState == GameStateManager.GameState.None || gameStateManager.gameState == GameStateManager.GameState.PostPuzzle || gameStateManager.gameState == GameStateManager.GameState.LevelSelect){
				loadedPuzzle = pz;
				loadedPuzzle.PuzzleManager = puzzleData;

				if(puzzleData){
					// With 5 puzzles, index 4 gives 5 > 4, so it is the last level. Index 3 gives
					// 4 > 4, which is false.
					if(puzzleToLoad + 1 > puzzleData.GamePuzzleList.Count - 1){
						isLastLevel = true;
						Debug.LogWarning("Last level");
					}else{
						isLastLevel = false;
					}
				}

				isTutorialLevel = loadedPuzzle.isTutorialLevel;

				tutorialType = TutorialManager.TutorialType.None;

				// Every object of the previous level goes back to its inactive pool disabled,
				// ready for reuse below.
				staffBirdList.Clear();

				for(int i = 0; i < activeStaffList.Count; i++){
					inactiveStafflist.Add(activeStaffList[i]);
					activeStaffList[i].gameObject.SetActive(false);
				}
				activeStaffList.Clear();

				flightBirdsInLevel = 0;
				originalFlightBirdCount = 0;

				for(int i = 0; i < activeStaffBirdList.Count; i++){
					inactiveStaffBirdList.Add(activeStaffBirdList[i]);
					activeStaffBirdList[i].gameObject.SetActive(false);
				}
				activeStaffBirdList.Clear();

				for(int i = 0; i < activeFlightBirdList.Count; i++){
					inactiveFlightBirdList.Add(activeFlightBirdList[i]);
					activeFlightBirdList[i].gameObject.SetActive(false);
				}
				activeFlightBirdList.Clear();

				for(int i = 0; i < activeBirdNestList.Count; i++){
					inactiveBirdNestList.Add(activeBirdNestList[i]);
					activeBirdNestList[i].gameObject.SetActive(false);
				}
				activeBirdNestList.Clear();

				for(int i = 0; i < activeRepeatBarsList.Count; i++){
					inactiveRepeatBarsList.Add(activeRepeatBarsList[i]);
					activeRepeatBarsList[i].gameObject.SetActive(false);
				}
				activeRepeatBarsList.Clear();
				volantesInLevel = 0;
				volantesReported = 0;

				for(int s = 0; s < loadedPuzzle.staffList.Count; s++){
					StaffHolder curStaff = loadedPuzzle.staffList[s];
					Staff newStaff;

					// A pooled staff is reactivated and moved to the active list. A new staff is
					// instantiated only when the pool is empty.
					if(inactiveStafflist.Count > 0){
						newStaff = inactiveStafflist[0];
						newStaff.gameObject.SetActive(true);
						inactiveStafflist.Remove(newStaff);
						activeStaffList.Add(newStaff);
					}else{
						newStaff = Instantiate(staffPrefab);
						activeStaffList.Add(newStaff);
					}

					// Reused staffs are already in staffList, so this keeps it free of duplicates.
					if(!staffList.Contains(newStaff)){
						staffList.Add(newStaff);
					}

					newStaff.name = "Staff - " + s;
					newStaff.staffType = curStaff.staffType;
					newStaff.musicScaleType = (Staff.MusicScaleType)curStaff.musicScaleType;

					// Staff 0 goes to the top page position and every other index goes to the
					// bottom one.
					if(s == 0){
						newStaff.transform.SetLocalY(topStaffY);
						newStaff.staffPagePosition = Staff.StaffPagePosition.PageTop;
					}else{
						newStaff.transform.SetLocalY(bottomStaffY);
						newStaff.staffPagePosition = Staff.StaffPagePosition.PageBottom;
					}

					// A pooled staff still holds the lists of its previous level, so they are
					// emptied before SetupStaff.
					newStaff.staffBirdList.Clear();
					newStaff.flightBirdList.Clear();
					newStaff.birdBucket.ClearList();
					newStaff.SetupStaff();
					newStaff.SetKeySignatureSymbols(curStaff.keySignature);
					newStaff.hasVolanteSolution = curStaff.hasVolanteSolution;
					newStaff.BirdBucketEnabled = curStaff.birdBucketEnabled;

					if(isLastLevel){
						newStaff.IsLastLevel = true;
					}else{
						newStaff.IsLastLevel = false;
					}

					if(newStaff.BirdBucketEnabled){
						newStaff.birdBucket.EnableBucket();
					}

					// A staff with a solution adds one to volantesInLevel and receives a
					// VolanteSolution built from the holder's notes. Otherwise one A2 entry is
					// added for each staff bird; for example, 3 staff birds add three entries.
					if(newStaff.hasVolanteSolution){
						Debug.LogWarning("*** Puzzle has Volante Solution ***");
						volantesInLevel++;
						newStaff.volanteSolution = new VolanteSolution(curStaff.volanteSolution.noteSounds);
					}else{
						for(int v = 0; v < curStaff.staffBirdList.Count; v++){
							newStaff.volanteSolution.noteSounds.Add(Staff.NoteSound.A2);
						}
					}

					// The totals add up across staffs. For example, staffs with 2 and 3 flight
					// birds give a target of 5.
					flightBirdsInLevel += curStaff.flightBirdList.Count;
					originalFlightBirdCount += curStaff.flightBirdList.Count;

					for(int i = 0; i < curStaff.staffBirdList.Count; i++){
						StaffBirdHolder curStaffBird = curStaff.staffBirdList[i];
						StaffBird newStaffBird;

						if(inactiveStaffBirdList.Count > 0){
							newStaffBird = inactiveStaffBirdList[0];
							newStaffBird.gameObject.SetActive(true);
							inactiveStaffBirdList.Remove(newStaffBird);
							activeStaffBirdList.Add(newStaffBird);
						}else{
							newStaffBird = Instantiate(staffBirdPrefab);
							activeStaffBirdList.Add(newStaffBird);
						}

						if(!newStaff.staffBirdList.Contains(newStaffBird)){
							newStaff.staffBirdList.Add(newStaffBird);
						}

						newStaffBird.SetupBird(newStaff, curStaffBird.birdType, curStaffBird.staffStartLocation, curStaffBird.birdStartXPosition, curStaffBird.circleColor, curStaffBird.restPauseTime, curStaffBird.invisibleSound);
						newStaffBird.name = "Staff - " + s + " || Staff Bird " + i + " (" + newStaffBird.birdType + ")";

						// The bucket either receives the bird or is disabled along with the bird's
						// bucket link.
						if(newStaff.BirdBucketEnabled){
							newStaff.birdBucket.AddBird(newStaffBird);
						}else{
							newStaff.birdBucket.DisableBucket();
							newStaffBird.DisableBirdBucket();
						}

						if(!staffBirdList.Contains(newStaffBird)){
							staffBirdList.Add(newStaffBird);
						}
					}

					// The bucket is arranged once, after all of this staff's birds have been
					// added.
					if(newStaff.BirdBucketEnabled){
						newStaff.birdBucket.OrganizeBucket();
					}

					for(int i = 0; i < curStaff.flightBirdList.Count; i++){
						FlightBirdHolder curFlight = curStaff.flightBirdList[i];
						FlightBird newFlight;

						if(inactiveFlightBirdList.Count > 0){
							newFlight = inactiveFlightBirdList[0];
							newFlight.gameObject.SetActive(true);
							inactiveFlightBirdList.Remove(newFlight);
							activeFlightBirdList.Add(newFlight);
						}else{
							newFlight = Instantiate(flightBirdPrefab);
							activeFlightBirdList.Add(newFlight);
						}

						newFlight.name = "Staff - " + s + " || Flight Bird " + i;

						if(!newStaff.flightBirdList.Contains(newFlight)){
							newStaff.flightBirdList.Add(newFlight);
						}

						newFlight.SetupBird(newStaff, curFlight.startLocation, curFlight.birdValue, curFlight.nextFlightDelay);
					}

					// Flight birds are positioned only after all of them are registered on the
					// staff. Nests follow the same order below.
					newStaff.PositionFlightBirds();

					for(int i = 0; i < curStaff.birdNestList.Count; i++){
						BirdNestHolder curNest = curStaff.birdNestList[i];
						BirdNest newNest;

						if(inactiveBirdNestList.Count > 0){
							newNest = inactiveBirdNestList[0];
							newNest.gameObject.SetActive(true);
							inactiveBirdNestList.Remove(newNest);
							activeBirdNestList.Add(newNest);
						}else{
							newNest = Instantiate(birdNestPrefab);
							activeBirdNestList.Add(newNest);
						}

						newNest.name = "Staff - " + s + " || Bird Nest " + i;

						if(!newStaff.birdNestlist.Contains(newNest)){
							newStaff.birdNestlist.Add(newNest);
						}

						newNest.SetupNest(newStaff, curNest.birdNestType, curNest.nestLocation, curNest.nestValue, curNest.bottomValue, curNest.topValue);
					}

					newStaff.PositionNests();

					for(int i = 0; i < curStaff.repeatBarsList.Count; i++){
						RepeatBarsHolder curBar = curStaff.repeatBarsList[i];
						RepeatBars newBar;

						if(inactiveRepeatBarsList.Count > 0){
							newBar = inactiveRepeatBarsList[0];
							newBar.gameObject.SetActive(true);
							inactiveRepeatBarsList.Remove(newBar);
							activeRepeatBarsList.Add(newBar);
						}else{
							newBar = Instantiate(repeatBarsPrefab);
							activeRepeatBarsList.Add(newBar);
						}

						newBar.name = "Staff - " + s + " || Repeat Bars " + i;

						if(!newStaff.repeatBarsList.Contains(newBar)){
							newStaff.repeatBarsList.Add(newBar);
						}

						newBar.SetupRepeatBars(newStaff, curBar.repeatBarsType, curBar.leftBarXPosition, curBar.rightBarXPosition);

						// The Y position is set after SetupRepeatBars, so it overrides whatever
						// height that call gives and depends only on the staff's page position.
						switch(newStaff.staffPagePosition){
							case Staff.StaffPagePosition.PageTop:
								newBar.transform.SetY(2.7f);
							break;
							case Staff.StaffPagePosition.PageBottom:
								newBar.transform.SetY(-2f);
							break;
						}
					}

				}

				// The tutorial lists take a snapshot of every active object in the level.
				// BasicTutorial reads element 0 of the staff-bird and flight-bird lists.
				if(isTutorialLevel){
					tutorialType = loadedPuzzle.tutorialType;

					tutorialFlightBirdList.Clear();
					tutorialStaffBirdList.Clear();
					tutorialBirdNestList.Clear();

					for(int i = 0; i < activeStaffBirdList.Count; i++){
						tutorialStaffBirdList.Add(activeStaffBirdList[i]);
					}

					for(int i = 0; i < activeFlightBirdList.Count; i++){
						tutorialFlightBirdList.Add(activeFlightBirdList[i]);
					}

					for(int i = 0; i < activeBirdNestList.Count; i++){
						tutorialBirdNestList.Add(activeBirdNestList[i]);
					}

					if(OnSetTutorial != null){
						OnSetTutorial(tutorialType);
					}
				}

				// Any colour mode other than Normal shows the inversion overlay.
				if(pz.objectColors == PuzzleElement.ObjectColors.Normal){
					inversion.enabled = false;
				}else{
					inversion.enabled = true;
				}

				// StartCoroutineWithDelay starts setup 0.35 s later, unless the player is leaving
				// the level.
				if(!exitingLevel){
					StartCoroutineWithDelay(SetupRoutine(), 0.35f);
				}
			}
		}

		/// <summary>
		/// Does the same pool recycling as a load, for leaving to level select. It leaves
		/// staffBirdList and the volante counters as they are.
		/// </summary>
		private void SetObjectsInactive(){
			for(int i = 0; i < activeStaffList.Count; i++){
				inactiveStafflist.Add(activeStaffList[i]);
				activeStaffList[i].gameObject.SetActive(false);
			}
			activeStaffList.Clear();

			flightBirdsInLevel = 0;
			originalFlightBirdCount = 0;

			for(int i = 0; i < activeStaffBirdList.Count; i++){
				inactiveStaffBirdList.Add(activeStaffBirdList[i]);
				activeStaffBirdList[i].gameObject.SetActive(false);
			}
			activeStaffBirdList.Clear();

			for(int i = 0; i < activeFlightBirdList.Count; i++){
				inactiveFlightBirdList.Add(activeFlightBirdList[i]);
				activeFlightBirdList[i].gameObject.SetActive(false);
			}
			activeFlightBirdList.Clear();

			for(int i = 0; i < activeBirdNestList.Count; i++){
				inactiveBirdNestList.Add(activeBirdNestList[i]);
				activeBirdNestList[i].gameObject.SetActive(false);
			}
			activeBirdNestList.Clear();

			for(int i = 0; i < activeRepeatBarsList.Count; i++){
				inactiveRepeatBarsList.Add(activeRepeatBarsList[i]);
				activeRepeatBarsList[i].gameObject.SetActive(false);
			}
			activeRepeatBarsList.Clear();
		}
	#endregion

	#region Instantiation
		/// <summary>
		/// Builds a single staff at the top position. It is not added to staffList or to any pool.
		/// </summary>
		public void CreateNewPuzzle(){
			Staff s = Instantiate(staffPrefab);
			s.name = "Staff - 0";
			s.transform.SetY(topStaffY);
		}

		/// <summary>
		/// Allows at most two staffs: the first created goes to the top and the second to the
		/// bottom. Each gets one nest, one flight bird, one staff bird and one E2 solution note.
		/// </summary>
		public void CreateNewStaff(){
			if(staffList.Count < 2){
				Staff s = Instantiate(staffPrefab);
				if(staffList.Count == 0){
					s.name = "Staff - 0";
					s.transform.SetY(topStaffY);
					s.staffPagePosition = Staff.StaffPagePosition.PageTop;
				}else if(staffList.Count == 1){
					s.name = "Staff - 1";
					s.transform.SetY(bottomStaffY);
					s.staffPagePosition = Staff.StaffPagePosition.PageBottom;
				}

				if(!staffList.Contains(s)){
					staffList.Add(s);
				}

				s.SetupStaff();
				s.CreateBirdNest();
				s.CreateFlightBird();
				s.CreateStaffBird();
				s.volanteSolution.noteSounds.Add(Staff.NoteSound.E2);
			}
		}

		[ExecuteInEditMode]
		public void UnloadPuzzle(){
			if(!gameStateManager){
				gameStateManager = GameObject.FindGameObjectWithTag("GameStateManager").GetComponent<GameStateManager>();
			}

			gameStateManager.gameState = GameStateManager.GameState.None;

			staffList.Clear();
			activeStaffList.Clear();
			inactiveStafflist.Clear();

			staffBirdList.Clear();
			activeStaffBirdList.Clear();
			inactiveStaffBirdList.Clear();

			flightBirdList.Clear();
			activeFlightBirdList.Clear();
			inactiveFlightBirdList.Clear();

			activeBirdNestList.Clear();
			inactiveBirdNestList.Clear();

			activeRepeatBarsList.Clear();
			inactiveRepeatBarsList.Clear();
		}
	#endregion

	#region Playing the Game
		public void StartFlight(){
			StartCoroutine(StartFlightRoutine());
		}

		/// <summary>
		/// Enters PreFlight, waits preFlightDelay, then enters BirdFlight. The state is written
		/// before OnStartFlight is raised, so listeners already see BirdFlight.
		/// </summary>
		private IEnumerator StartFlightRoutine(){
			if(OnPreFlight != null){
				OnPreFlight();
				gameStateManager.gameState = GameStateManager.GameState.PreFlight;
			}

			levelResetting = false;

			yield return new WaitForSeconds(preFlightDelay);

			if(OnStartFlight != null){
				Debug.LogWarning("*** STARTING BIRD FLIGHT ***");
				gameStateManager.gameState = GameStateManager.GameState.BirdFlight;
				OnStartFlight();
			}
		}

		/// <summary>
		/// Sets Playback after listeners have run.
		/// </summary>
		private void BeginPlayback(){
			if(OnBeginPlayback != null){
				OnBeginPlayback();
				Debug.LogWarning("*** BEGINNING PLAYBACK *** ");
				gameStateManager.gameState = GameStateManager.GameState.Playback;
			}
		}

		/// <summary>
		/// Sets PostPuzzle after listeners have run.
		/// </summary>
		private void EndPlayback(){
			if(OnEndPlayback != null){
				OnEndPlayback();
				Debug.LogWarning("*** PLAYBACK OVER *** ");
				gameStateManager.gameState = GameStateManager.GameState.PostPuzzle;
			}
		}

		private void ResetLevel(){
			// The flag is set before the coroutine starts, so guards that run in the same frame
			// already see the reset.
			levelResetting = true;
			StartCoroutine(ResetLevelRoutine());
		}

		/// <summary>
		/// Enters Resetting, waits resetLevelDelay, raises OnFullReset if it was requested, then
		/// clears the counters and raises OnResetLevel. Setup then restarts with no extra delay,
		/// unless the player is leaving.
		/// </summary>
		private IEnumerator ResetLevelRoutine(){
			gameStateManager.gameState = GameStateManager.GameState.Resetting;

			yield return new WaitForSeconds(resetLevelDelay);

			if(fullReset){
				fullReset = false;
				if(OnFullReset != null){
					OnFullReset();
				}
			}

			if(OnResetLevel != null){
				// The counters are cleared only when OnResetLevel has subscribers; SetupRoutine
				// clears them again in any case.
				ClearLevelData();
				OnResetLevel();
			}

			if(!exitingLevel){
				StartCoroutine(SetupRoutine());
			}
		}

		private void PostPuzzleManagement(){
			StartCoroutine(PostPuzzleRoutine());
		}

		/// <summary>
		/// Sets PostPuzzle, which is one of the states in which LoadPuzzleData will rebuild a
		/// level.
		/// </summary>
		private IEnumerator PostPuzzleRoutine(){
			gameStateManager.gameState = GameStateManager.GameState.PostPuzzle;
			if(OnPostPuzzle != null){
				Debug.LogWarning("Post Puzzle");
				OnPostPuzzle();
			}
			yield return null;
		}

		/// <summary>
		/// Works only during BirdFlight. It marks the flight failed and resets straight away,
		/// without the erase sound, OnPreReset or the delays of FailedBirdRoutine.
		/// </summary>
		public void ShortCircuitPuzzle(){
			if(gameStateManager.gameState == GameStateManager.GameState.BirdFlight){
				Debug.Log("Short circuiting puzzle");
				gameStateManager.gameState = GameStateManager.GameState.BirdFailed;
				if(OnFailedLevel != null){
					OnFailedLevel();
				}
				if(!levelResetting){
					ResetLevel();
				}
			}
		}

		/// <summary>
		/// If a reset is already running, the flag is taken by that reset when its delay has not
		/// yet ended, and by the next reset otherwise.
		/// </summary>
		public void FullResetPuzzle(){
			fullReset = true;
			Debug.LogWarning(" ** FULL RESET ** ");
			if(!levelResetting){
				ResetLevel();
			}
		}
	#endregion

	#region Pausing Game
		public void PauseResumePressed(){
			PauseOrResumeGame();
		}

		/// <summary>
		/// Only StaffSetup and BirdFlight can be paused and only Paused resumes. Every other state
		/// ignores the request.
		/// </summary>
		private void PauseOrResumeGame(){
			switch(gameStateManager.gameState){
				case GameStateManager.GameState.StaffSetup:
				case GameStateManager.GameState.BirdFlight:
					PauseGameSetup();
				break;
				case GameStateManager.GameState.Paused:
					ResumeGameSetup();
				break;
			}
		}

		/// <summary>
		/// Nothing happens, not even the state change, unless OnPauseGame has subscribers.
		/// </summary>
		private void PauseGameSetup(){
			if(OnPauseGame != null){
				gamePaused = true;
				prePauseState = gameStateManager.gameState;
				gameStateManager.gameState = GameStateManager.GameState.Paused;
				Debug.LogWarning("*** PAUSING GAME ***");

				OnPauseGame(prePauseState, gameStateManager.gameState);
			}
		}

		private void ResumeGameSetup(){
			StartCoroutine(ResumeGameRoutine());
		}

		/// <summary>
		/// Listeners hear the restored state at once, but gameState stays Paused until the end of
		/// the current frame.
		/// </summary>
		private IEnumerator ResumeGameRoutine(){
			if(OnPauseGame != null){
				gamePaused = false;

				Debug.LogWarning("*** RESUMING GAME ***");
				highlightedPauseMenuOption = -1;

				OnPauseGame(prePauseState, prePauseState);
				yield return new WaitForEndOfFrame();
				gameStateManager.gameState = prePauseState;
			}
		}
	#endregion

	#region Load Level
		private void LoadEnvironment(){
			if(OnLoadEnvironment != null){
				OnLoadEnvironment();
			}
		}

		private void UnloadEnvironment(){
			if(OnUnloadEnvironment != null){
				OnUnloadEnvironment();
			}
		}
	#endregion

	#region Advance Level
		private void GoToNextLevel(){
			StartCoroutine(NextLevelRoutine());
		}

		/// <summary>
		/// Moves to the next index. Past the end it returns to level select. For example, with 5
		/// puzzles index 4 becomes 5, 5 &gt; 4, and puzzleToLoad stays at 5.
		/// </summary>
		private IEnumerator NextLevelRoutine(){
			puzzleToLoad++;

			if(puzzleToLoad > puzzleData.GamePuzzleList.Count - 1){
				//Thing that will take us back to the menu
				yield return StartCoroutine(ReturnToLevelSelectRoutine());
				Debug.Log("Going back to menu");
				yield return new WaitForSeconds(1);
			}else{
				if(OnNextLevel != null){
					OnNextLevel();
				}

				// The load waits here until the transition screen reports OnTransitionOver.
				waitingForTransition = true;

				while(waitingForTransition){
					yield return null;
				}

				// Reloads with the incremented index. The rebuild happens only if the state is
				// PostPuzzle, None or LevelSelect at this point.
				LoadPuzzleData();
			}
		}
	#endregion

	#region Returning to Level Select
		public void ReturnToLevelSelect(){
			StartCoroutine(ReturnToLevelSelectRoutine());
		}

		/// <summary>
		/// exitingLevel is set first, so a reset started by the short circuit below waits
		/// resetLevelDelay (0.25 s) and finds it still true within the one-second wait, which means
		/// no new setup starts. Objects are recycled only after OnBackToLevelSelect is raised.
		/// </summary>
		private IEnumerator ReturnToLevelSelectRoutine(){
			exitingLevel = true;
			inputIsEnabled = false;
			if(OnPreBackToLevelSelect != null){
				OnPreBackToLevelSelect();
			}
			yield return StartCoroutine(fadeScreen.FadeEaseIn(0, 1, 0.35f, 0, null));
			if(OnPreLeaveLevel != null){
				OnPreLeaveLevel();
			}
			// Only a paused game resumes, and the resumed state is back before the short circuit
			// reads it.
			if(gamePaused){
				yield return StartCoroutine(ResumeGameRoutine());
			}
			// Ends a flight in progress. Outside BirdFlight this does nothing.
			ShortCircuitPuzzle();
			yield return StartCoroutine(Wait(1));
			exitingLevel = false;
			if(OnBackToLevelSelect != null){
				OnBackToLevelSelect();
			}
			SetObjectsInactive();
		}
	#endregion

	#region Tutorial Stuff
		/// <summary>
		/// Turns off the renderers of every tutorial text, the tutorial nest, its label and the
		/// check mark.
		/// </summary>
		private void HideTutorialText(){
			for(int i = 0; i < tutorialText.Count; i++){
				tutorialText[i].GetComponent<Renderer>().enabled = false;
			}

			tutorialNest.enabled = false;
			tutorialNestText.GetComponent<Renderer>().enabled = false;
			tutorialCheck.enabled = false;
		}

		/// <summary>
		/// Writes the equation "flight value + note value = sum" and fades its parts in at 0, 0.5,
		/// 1, 1.5 and 1.75 s, with the nest at 2.5 s. For example, a flight value of 2 and a note
		/// value of 3 give "2 + 3 = 5" with the correct sprite, while 2 and 4 give "2 + 4 = 6" with
		/// the wrong one. tutorialText needs at least five entries.
		/// </summary>
		private IEnumerator BasicTutorial(){
			int n = (int)tutorialStaffBirdList[0].noteValue;
			int f = tutorialFlightBirdList[0].BirdValue;

			tutorialText[0].Text = f.ToString();
			tutorialText[1].Text = " + ";
			tutorialText[2].Text = n.ToString();
			tutorialText[3].Text = " = ";
			tutorialText[4].Text = (n + f).ToString();

			StartCoroutine(FadeTypogenicText(tutorialText[0], Color.clear, Color.black, 0.4f, 0, null));
			StartCoroutine(FadeTypogenicText(tutorialText[1], Color.clear, Color.black, 0.4f, 0.5f, null));
			StartCoroutine(FadeTypogenicText(tutorialText[2], Color.clear, Color.black, 0.4f, 1f, null));
			StartCoroutine(FadeTypogenicText(tutorialText[3], Color.clear, Color.black, 0.4f, 1.5f, null));
			StartCoroutine(FadeTypogenicText(tutorialText[4], Color.clear, Color.black, 0.5f, 1.75f, null));

			//Show Nest
			StartCoroutine(FadeTypogenicText(tutorialNestText, Color.clear, Color.black, 0.5f, 2.5f, null));
			StartCoroutine(tutorialNest.FadeEaseIn(0, 1, 0.5f, 2.5f, null));

			//Show Checkmark or X
			if(n + f == 5){
				tutorialCheck.sprite = correct;
			}else{
				tutorialCheck.sprite = wrong;
			}

			// Waits until the check mark has finished fading in, which takes its 2.85 s delay plus
			// 0.5 s, before everything fades out.
			yield return StartCoroutine(tutorialCheck.FadeEaseIn(0, 1, 0.5f, 2.85f, null));

			StartCoroutine(tutorialCheck.FadeEaseIn(1, 0, 0.5f, 0, null));
			StartCoroutine(FadeTypogenicText(tutorialText[0], Color.black, Color.clear, 1, 0, null));
			StartCoroutine(FadeTypogenicText(tutorialText[1], Color.black, Color.clear, 1, 0, null));
			StartCoroutine(FadeTypogenicText(tutorialText[2], Color.black, Color.clear, 1, 0, null));
			StartCoroutine(FadeTypogenicText(tutorialText[3], Color.black, Color.clear, 1, 0, null));
			StartCoroutine(FadeTypogenicText(tutorialText[4], Color.black, Color.clear, 1, 0, null));

			//Hide Nest
			StartCoroutine(FadeTypogenicText(tutorialNestText, Color.black, Color.clear, 0.5f, 0, null));
			// The wait covers only the nest's half-second fade, after which all tutorial renderers
			// are switched off.
			yield return StartCoroutine(tutorialNest.FadeEaseIn(1, 0, 0.5f, 0, null));

			HideTutorialText();

			if(OnEndTutorial != null){
				runningTutorial = false;
				OnEndTutorial();
			}
		}
	#endregion

	#region Volante Journal
		/// <summary>
		/// Clears the counters of one attempt. volantesInLevel belongs to the puzzle, so it is
		/// kept.
		/// </summary>
		private void ClearLevelData(){
			completedBirdCount = 0;
			volantesReported = 0;
		}

		/// <summary>
		/// Fires OnVolantesCompleted on the report that matches the count. For example, with 2
		/// staffs that have solutions, the second report fires it. A level with no solutions never
		/// matches, because the first report makes the count 1.
		/// </summary>
		public void ReportVolante(){
			volantesReported++;
			if(volantesReported == volantesInLevel){
				Debug.LogWarning("*** Found All Volvantes ***");
				if(OnVolantesCompleted != null){
					OnVolantesCompleted();
				}
			}
		}
	#endregion

	#region Input
		/// <summary>
		/// Keys are read by state. In StaffSetup, Space or Return starts flight, R does a full
		/// reset, and selection wraps around: with 4 birds, left from 0 goes to 3 and right from 3
		/// goes to 0. In BirdFlight, Ctrl+C, Backspace or Delete abort the flight.
		/// </summary>
		private void ManageInput(){
			switch(gameStateManager.gameState){
				case GameStateManager.GameState.StaffSetup:
					if(Input.GetKeyDown(KeyCode.Space) || Input.GetKeyDown(KeyCode.Return)){
						StartFlight();
					}

					if(Input.GetKeyDown(KeyCode.LeftArrow) || Input.GetKeyDown(KeyCode.H) || Input.GetKeyDown(KeyCode.A)){
						selectedBird--;
						if(selectedBird < 0){
							selectedBird = staffBirdList.Count - 1;
						}
						SelectBird(staffBirdList[selectedBird]);
					}

					if(Input.GetKeyDown(KeyCode.RightArrow) || Input.GetKeyDown(KeyCode.L) || Input.GetKeyDown(KeyCode.D)){
						selectedBird++;
						if(selectedBird > staffBirdList.Count - 1){
							selectedBird = 0;
						}
						SelectBird(staffBirdList[selectedBird]);
					}

					if(Input.GetKeyDown(KeyCode.R)){
						FullResetPuzzle();
					}

					if(Input.GetKeyDown(KeyCode.Escape) || Input.GetKeyDown(KeyCode.I)){
						PauseResumePressed();
					}
				break;
				case GameStateManager.GameState.BirdFlight:
					if(Input.GetKeyDown(KeyCode.Escape) || Input.GetKeyDown(KeyCode.I)){
						if(!runningTutorial){
							PauseResumePressed();
						}
					}

					if(Input.GetKey(KeyCode.LeftControl) || Input.GetKey(KeyCode.RightControl)){
						if(Input.GetKeyDown(KeyCode.C)){
							Debug.Log("Short circuit puzzle keys hit");
							ShortCircuitPuzzle();
						}
					}

					if(Input.GetKeyDown(KeyCode.Backspace) || Input.GetKeyDown(KeyCode.Delete)){
						ShortCircuitPuzzle();
					}

					if(Input.GetKeyDown(KeyCode.G)){
						Debug.Log("Okay");
					}
				break;
				case GameStateManager.GameState.Paused:
					if(Input.GetKeyDown(KeyCode.Escape) || Input.GetKeyDown(KeyCode.I)){
						PauseResumePressed();
					}
				break;
			}
		}

		private void SelectBird(StaffBird b){
			selectionManager.SelectObject(b.gameObject);
		}

		/// <summary>
		/// Polls once per frame and ends on the first frame after inputIsEnabled turns false.
		/// </summary>
		private IEnumerator ReadInputRoutine(){
			while(inputIsEnabled){
				ManageInput();
				yield return null;
			}
		}
	#endregion

	#region Failed Bird Routine
		/// <summary>
		/// Timeline: BirdFailed, a random erase clip (Random.Range with int bounds excludes the
		/// upper bound, so any index from 0 to Count-1 can be chosen), OnFailedLevel, 1 s,
		/// OnPreReset, 0.5 s, then a reset unless one is already running.
		/// </summary>
		private IEnumerator FailedBirdRoutine(){
			gameStateManager.gameState = GameStateManager.GameState.BirdFailed;

			int whichSound = Random.Range(0, eraseSoundList.Count);
			eraseSound.PlayOneShot(eraseSoundList[whichSound]);
			if(OnFailedLevel != null){
				OnFailedLevel();
			}

			yield return new WaitForSeconds(1);

			if(OnPreReset != null){
				OnPreReset();
			}

			yield return new WaitForSeconds(0.5f);

			if(!levelResetting){
				ResetLevel();
			}
		}
	#endregion

	#region Achievements
		/// <summary>
		/// Static, so any script can request an unlock without a manager reference. The request is
		/// forwarded only while someone listens.
		/// </summary>
		public static void UnlockAchievement(string s){
			if(OnUnlockAchievement != null){
				OnUnlockAchievement(s);
			}
		}
	#endregion
}
