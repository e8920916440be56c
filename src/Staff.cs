using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Root of a staff: its 15 music rows (bottom to top), key signature, note clips and the birds,
/// nests and repeat bars placed on it. GameManager sets it up for each level; during flight it
/// sends its flight birds off and checks the staff birds against the volante solution.
/// </summary>
public class Staff : SPBehavior
{
	public enum StaffType
	{
		Treble,
		Bass
	}

	public enum StaffPagePosition
	{
		PageTop,
		PageBottom
	}

	public enum BaseNote
	{
		A,
		B,
		C,
		D,
		E,
		F,
		G
	}

	/// <summary>
	/// Same members, in the same order, as MusicScales.ScaleType (GameManager casts one to the
	/// other).
	/// </summary>
	public enum MusicScaleType
	{
		HarpBell,
		Guitar,
		Pianos,
		Creek,
		Harpsichord,
		Other
	}

	/// <summary>
	/// Every pitch a row can sound, ascending. audioClipList is indexed by this value.
	/// </summary>
	public enum NoteSound
	{
		E2, F2, G2, A2, B2,
		C3, D3, E3, F3, G3, A3, B3,
		C4, D4, E4, F4, G4, A4, B4,
		C5, D5, E5, F5, G5, A5, B5,
		C6
	}

	/// <summary>
	/// What a row adds to a flight bird that passes a staff bird on it: the signed step from the
	/// middle line (row 6). Negative values move the flight bird down.
	/// </summary>
	public enum NoteValue
	{
		MinusSix = -6,
		MinusFive = -5,
		MinusFour = -4,
		MinusThree = -3,
		MinusTwo = -2,
		MinusOne = -1,
		Zero = 0,
		PlusOne = 1,
		PlusTwo = 2,
		PlusThree = 3,
		PlusFour = 4,
		PlusFive = 5,
		PlusSix = 6,
		PlusSeven = 7,
		PlusEight = 8
	}

	#region Variables
		public StaffType staffType;
		public MusicScaleType musicScaleType;
		public StaffPagePosition staffPagePosition;
		public List<MusicRow> musicRows = new List<MusicRow>(); // Row 0 is the lowest
		public List<KeySignatureElement> keySignature = new List<KeySignatureElement>(); // F, C, G, D, A, E, B
		public List<AudioClip> audioClipList = new List<AudioClip>(); // In NoteSound order
		public List<StaffBird> staffBirdList = new List<StaffBird>();
		public List<FlightBird> flightBirdList = new List<FlightBird>();
		public List<BirdNest> birdNestlist = new List<BirdNest>();
		public List<RepeatBars> repeatBarsList = new List<RepeatBars>();
		public BirdBucket birdBucket;
		public bool hasVolanteSolution;
		public VolanteSolution volanteSolution = new VolanteSolution();
		public List<Transform> startPositions = new List<Transform>(); // Flight bird starts: TopLeft, TopRight, BottomLeft, BottomRight
		public List<Transform> nestStartPosition = new List<Transform>(); // Nest places: TopLeft, TopRight, BottomLeft, BottomRight

		private const int middleRow = 6; // B4 on a treble staff, D3 on a bass staff
		private bool birdBucketEnabled;
		private bool isLastLevel;
		private GameManager gameManager;
		private SettingsManager settingsManager;

		public bool BirdBucketEnabled{
			get{ return birdBucketEnabled; }
			set{ birdBucketEnabled = value; }
		}

		public bool IsLastLevel{
			get{ return isLastLevel; }
			set{ isLastLevel = value; }
		}

		/// <summary>
		/// The scene's SettingsManager (null when the scene has none).
		/// </summary>
		public SettingsManager Settings{
			get{
				if(!settingsManager){
					settingsManager = FindTagged<SettingsManager>("SettingsManager");
				}
				return settingsManager;
			}
		}

		private GameManager Manager{
			get{
				if(!gameManager){
					gameManager = FindTagged<GameManager>("GameManager");
				}
				return gameManager;
			}
		}
	#endregion

	#region Event Subscriptions
		private void OnEnable(){
			GameManager.OnStartFlight += OnStartFlight;
			GameManager.OnSuccessfulFlight += OnSuccessfulFlight;
		}

		private void OnDisable(){
			GameManager.OnStartFlight -= OnStartFlight;
			GameManager.OnSuccessfulFlight -= OnSuccessfulFlight;
		}

		/// <summary>
		/// Sends each of this staff's flight birds flying; each waits its own nextFlightDelay.
		/// </summary>
		private void OnStartFlight(){
			for(int i = 0; i < flightBirdList.Count; i++){
				if(OnThisStaff(flightBirdList[i])){
					flightBirdList[i].MoveBird();
				}
			}
		}

		/// <summary>
		/// A staff whose birds stood on the solution's notes, in order, when the flight started has
		/// found its volante.
		/// </summary>
		private void OnSuccessfulFlight(){
			if(!hasVolanteSolution || volanteSolution == null){
				return;
			}

			List<NoteSound> notes = volanteSolution.noteSounds;

			if(notes.Count == 0 || notes.Count != staffBirdList.Count){
				return;
			}

			for(int i = 0; i < notes.Count; i++){
				if(staffBirdList[i].PreFlightNoteSound != notes[i]){
					return;
				}
			}

			if(Manager){
				Manager.ReportVolante();
			}
		}
	#endregion

	#region Setup
		/// <summary>
		/// Gives every row its sound and value for the staff type, empties the rows, loads the note
		/// clips of the staff's scale, starts a fresh volante solution and places the bucket.
		/// </summary>
		public void SetupStaff(){
			for(int i = 0; i < musicRows.Count; i++){
				musicRows[i].noteSound = RowSound(i);
				musicRows[i].noteValue = (NoteValue)(i - middleRow);
				musicRows[i].ClearBirdRowList();
			}

			LoadAudioClips();

			volanteSolution = new VolanteSolution();

			if(birdBucket){
				birdBucket.SetBucketPosition(this);
			}
		}

		/// <summary>
		/// Treble rows 0..14 sound C4..C6 and bass rows 0..14 sound E2..E4, one scale step a row.
		/// </summary>
		private NoteSound RowSound(int row){
			int lowest = (staffType == StaffType.Treble) ? (int)NoteSound.C4 : (int)NoteSound.E2;
			return (NoteSound)Mathf.Clamp(lowest + row, (int)NoteSound.E2, (int)NoteSound.C6);
		}

		/// <summary>
		/// Takes the clips of the StaffAudioManager scale that matches musicScaleType. A scale with
		/// fewer clips than notes is not used, so a note never indexes past the list.
		/// </summary>
		private void LoadAudioClips(){
			audioClipList.Clear();

			StaffAudioManager staffAudioManager = FindObjectOfType<StaffAudioManager>();

			if(!staffAudioManager){
				return;
			}

			int noteCount = (int)NoteSound.C6 + 1;

			for(int i = 0; i < staffAudioManager.musicScalesList.Count; i++){
				MusicScales scale = staffAudioManager.musicScalesList[i];

				if((int)scale.scaleType == (int)musicScaleType){
					if(scale.audioClipList.Count >= noteCount){
						audioClipList.AddRange(scale.audioClipList);
					}else{
						Debug.LogWarning("Scale " + scale.scaleType + " has " + scale.audioClipList.Count + " clips, " + noteCount + " needed");
					}
					break;
				}
			}
		}

		/// <summary>
		/// Every entry goes back to natural with no symbol; then each entry of the level's signature
		/// sets the tone of the entry for the same note and shows its symbol on this staff type's row.
		/// </summary>
		public void SetKeySignatureSymbols(List<KeySignatureElement> signature){
			for(int i = 0; i < keySignature.Count; i++){
				keySignature[i].SetTone(KeySignatureElement.Tone.Natural);
				keySignature[i].ClearRow();
			}

			if(signature == null){
				return;
			}

			for(int s = 0; s < signature.Count; s++){
				KeySignatureElement entry = keySignature.Find(k => k.note == signature[s].note);

				if(entry == null){
					continue;
				}

				entry.SetTone(signature[s].tone);

				switch(signature[s].tone){
					case KeySignatureElement.Tone.Sharp:
						if(staffType == StaffType.Treble){
							entry.trebleSharpRow.SetSharpSymbol();
						}else{
							entry.bassSharpRow.SetSharpSymbol();
						}
					break;
					case KeySignatureElement.Tone.Flat:
						if(staffType == StaffType.Treble){
							entry.trebleFlatRow.SetFlatSymbol();
						}else{
							entry.bassFlatRow.SetFlatSymbol();
						}
					break;
				}
			}
		}

		/// <summary>
		/// Each flight bird goes to its start; birds starting on the right fly left, the others right.
		/// </summary>
		public void PositionFlightBirds(){
			for(int i = 0; i < flightBirdList.Count; i++){
				if(OnThisStaff(flightBirdList[i])){
					PositionFlightBird(flightBirdList[i]);
				}
			}
		}

		private void PositionFlightBird(FlightBird b){
			b.BirdStartLocation = b.startLocation;

			if(b.startLocation == FlightBird.StartLocation.TopRight || b.startLocation == FlightBird.StartLocation.BottomRight){
				b.BirdFlightDirection = FlightBird.FlightDirection.Left;
			}else{
				b.BirdFlightDirection = FlightBird.FlightDirection.Right;
			}
		}

		/// <summary>
		/// Each nest goes to the place SetupNest stored.
		/// </summary>
		public void PositionNests(){
			for(int i = 0; i < birdNestlist.Count; i++){
				BirdNest n = birdNestlist[i];

				// Pooled nests stay listed after a level; only the ones set up on this staff move.
				if(n && n.staff == this && n.gameObject.activeSelf){
					n.Location = n.nestLocation;
				}
			}
		}

		private bool OnThisStaff(FlightBird b){
			return b && b.Staff == this && b.gameObject.activeSelf;
		}
	#endregion

	#region Staff Bird Hand-offs
		public void SelectObject(GameObject obj){
			SelectionManager selectionManager = FindTagged<SelectionManager>("SelectionManager");

			if(selectionManager){
				selectionManager.SelectObject(obj);
			}
		}

		/// <summary>
		/// Adds the note a staff bird played to the post-level music. PostGameMusic keeps clips
		/// only, so the tone is not passed on.
		/// </summary>
		public void AddPostLevelNote(AudioClip clip, KeySignatureElement.Tone tone){
			PostGameMusic postGameMusic = FindObjectOfType<PostGameMusic>();

			if(postGameMusic){
				postGameMusic.AddNote(clip);
			}
		}
	#endregion

	#region Instantiation (level authoring)
		/// <summary>
		/// A nest from the GameManager's prefab with the prefab's own type, place and values.
		/// </summary>
		public void CreateBirdNest(){
			BirdNest nest = Instantiate(Manager.birdNestPrefab);
			nest.name = name + " || Bird Nest " + birdNestlist.Count;
			nest.SetupNest(this, nest.birdNestType, nest.nestLocation, nest.NestValue, nest.BottomValue, nest.TopValue);
			nest.Location = nest.nestLocation;
			birdNestlist.Add(nest);
		}

		/// <summary>
		/// A flight bird from the GameManager's prefab with the prefab's start, value and delay.
		/// </summary>
		public void CreateFlightBird(){
			FlightBird bird = Instantiate(Manager.flightBirdPrefab);
			bird.name = name + " || Flight Bird " + flightBirdList.Count;
			bird.SetupBird(this, bird.startLocation, bird.BirdValue, bird.NextFlightDelay);
			PositionFlightBird(bird);
			flightBirdList.Add(bird);
		}

		/// <summary>
		/// A staff bird from the GameManager's prefab, of the prefab's type, on the middle line.
		/// </summary>
		public void CreateStaffBird(){
			StaffBird bird = Instantiate(Manager.staffBirdPrefab);
			bird.name = name + " || Staff Bird " + staffBirdList.Count;
			bird.SetupBird(this, bird.birdType, middleRow, bird.StartXPosition, bird.colorCircleColor, bird.RestPauseTime, bird.invisibleMarker.noteSound);
			bird.DisableBirdBucket();
			staffBirdList.Add(bird);
		}
	#endregion

	private static T FindTagged<T>(string tag) where T : Component{
		GameObject go = GameObject.FindGameObjectWithTag(tag);
		return go ? go.GetComponent<T>() : null;
	}
}
