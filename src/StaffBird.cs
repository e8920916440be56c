/*
 * Drives one note bird on a music staff. It places the bird on a row and lets the player move it
 * by keys, on-screen arrows, mouse drag or a bird bucket. During flight it casts rays up and down
 * to find passing flight birds, adds its note value to them, logs and plays its note, and applies
 * its type's effect. GameManager, SelectionManager and FlightBird events switch it between setup,
 * flight and reset: OnStartFlight takes a snapshot of the row and sound, and ResetStaffBird
 * restores them. Every row change goes through MoveToRow, which updates row membership, value,
 * sound, mixer group, clip, extra lines and the value tooltip.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Audio;


public class StaffBird : SPBehavior
{
    private List<MusicRow> staffRowList = new List<MusicRow>(); // A list of our music rows
    /// <summary>
    /// Index i here is always the GameObject of entry i in staffRowList, because SetupBird fills
    /// both lists in one loop. The drag code relies on this to map the nearest GameObject back to
    /// its MusicRow through IndexOf.
    /// </summary>
    private List<GameObject> staffRowGOList = new List<GameObject>(); // A list of all the gameobjects our music rows are made of
    public Color colorCircleColor = Color.red;
    /// <summary>
    /// Rays start rayStartBuffer above and below the bird and reach this far beyond that. A flight
    /// bird is therefore seen up to 5.25 units from the bird's centre in each direction.
    /// </summary>
    private float distanceCheckUp = 5.0f; // How far to check for the flightbird to pause
    private float distanceCheckDown = 5.0f; // How far to check for the flightbird to pause
    private float rayStartBuffer = 0.25f; // How far away it should start checking from our bird
    /* Components */
    private AudioSource audioSource; // Our audio source component
    private AudioClip audioClip; // The audio to be played
    /*---*/
    /* AudioMixerGroups */
    public AudioMixerGroup flatBirdMixer;
    public AudioMixerGroup sharpBirdMixer;
    /*---*/

    /* Bird information */
    public BirdType birdType; // What this bird will do
    public DraggableType draggableType; // How we want this bird to behave when dragged
    public MovementDirection movementDirection; // Which direction we're moving
    [SerializeField] private float restPauseTime = 3f; // How long this bird will stay paused
    public Staff staff; // The staff we're on
    public Staff.NoteValue noteValue; // How this bird will be tabulated
    public Staff.NoteSound noteSound; // How this bird will sound
    public List<FlightBird> checkedFlightBirds = new List<FlightBird>(); // A list of all flight birds this particular bird has seen for the level
    private KeySignatureElement.Tone tone;
    public Staff.BaseNote baseNote;
    private MouseCursor mouseCursor; // Our mouse cursor in case we want to change the look
    private MusicRow row; // Our bird's current music row
    /// <summary>
    /// Holds the current row's note value as an int. MoveToRow writes it into valueText as the
    /// tooltip number.
    /// </summary>
    private int intValue; // Our integer value
    /*---*/
    private bool flightActive; // Does this bird need to be messed with?
    /// <summary>
    /// Read every frame by Update. FlyAway clears it so a departing bird stops detecting, and
    /// ResetStaffBird clears it after a flight.
    /// </summary>
    private bool raycastCheckEnabled; // Should this bird be checking for flight birds?
    private Collider2D collider; // Bird's "clickable" collider

    /* UI */
    public StaffBirdSelectionArrow upArrow; // The upwards arrow
    public StaffBirdSelectionArrow downArrow; // The downwards arrow
    private Vector3 normalArrowSize; // The normal arrow scale
    private Vector3 smallArrowSize; // The "shrunk" arrow scale for pressing input
    public StaffBirdColorCircle colorCircle; // The non-traditionally colored identifier for birds (so staff lines don't touch)
    public TypogenicText valueText; // Our tooltip for the bird's integer value
    private Renderer valueTextRenderer; // Our renderer for turning the tooltip on/off
    private float valueTextAlpha; // For fading the tooltip text in/out
    private bool valueTextFading; // Is the tooltip fading?
    /*---*/

    /* Movement */
    [SerializeField] private int staffStartLocation; // Integer position of the applicable music row we start at
    /// <summary>
    /// Index into staff.musicRows and into staffRowList. Bucket birds are parked at 0 while they
    /// have no row.
    /// </summary>
    [SerializeField] public int currentStaffLocation; // Integer position of the applicable music row we're currently at
    /// <summary>
    /// Taken by OnStartFlight and used by a normal reset, so the bird returns to the row the player
    /// chose rather than to where a MoveUp or MoveDown effect left it.
    /// </summary>
    private int preFlightLocation; // Where this bird was before flight
    private Staff.NoteSound preFlightNoteSound;
    [SerializeField] private float startXPosition;

    /// <summary>
    /// Setting the start row also resets the current row index to it, but doesn't move the bird.
    /// SetupLocation or MoveToRow does that.
    /// </summary>
    public int StaffStartLocation { get { return staffStartLocation; } set { staffStartLocation = value; currentStaffLocation = staffStartLocation; } }
    public float StartXPosition { get { return startXPosition; } 
        // Setting the start X moves the bird straight away. Resets later put the bird back at this
        // X.
        set { startXPosition = value; this.transform.SetX(startXPosition); }
    }
    public float RestPauseTime { get { return restPauseTime; } set { restPauseTime = value; } }
    public MusicRow MusicRow { get { return row; } }
    public bool BirdIsChecking { get { return birdIsChecking; } }
    public bool BirdIsEnabled { get { return birdIsEnabled; } }
    public Staff.NoteSound PreFlightNoteSound { get { return preFlightNoteSound; } }

    /*---*/

    private FlightBird pausedBird; // The bird we paused for a rest
    public FlightBird PausedBird { get { return pausedBird; } set { pausedBird = value; } }

    /* States */
    private bool birdIsEnabled;
    private bool birdIsChecking; // Is the bird checking for incoming birds?
    private bool inputIsEnabled; // Is the bird accepting input?
    private bool birdIsSelected; // Is this bird selected?
    /// <summary>
    /// The treble bounds 0 and 14 decide which selection arrow is hidden on any staff type. The
    /// move checks clamp separately, at musicRows.Count - 1 for treble and at 12 for bass.
    /// </summary>
    private int trebleBottomRow = 0; // Bottom row integer of the treble staff -for ease of identification
    private int trebleTopRow = 14; // Top row integer of the treble staff -for ease of identification
    public bool IsDragging { get { return isDragging; } }
    private bool isDragging;
    /// <summary>
    /// Set by OnFullReset and cleared at the end of ResetStaffBird, so the full-reset event must
    /// fire before OnResetLevel for it to take effect.
    /// </summary>
    private bool fullReset; // Are we told to fully reset our position?
    private bool enableAnimation;
    private bool isFlashing;
    /*---*/

    /* Dragging */
    private int preCheckSpot; // Used for move up/down checking
    private MusicRow preDragSpot; // Where we were BEFORE we started dragging - in case something went wrong
    /// <summary>
    /// The row index that matches preDragSpot. A refused drop restores both together.
    /// </summary>
    private int preCurrentLocationDrag;
    private bool lockedX; // If true, the bird didn't move to mouse X position
    private float lockedXValue; // The X value it moved to if locked
    /*---*/

    /* Static */
    private Color errorColor = Color.red;
    /*---*/

    /* Invisible */
    private int invisibleLocation;
    public InvisibleMarker invisibleMarker;
    /*---*/

    /* Sprites */
    public SpriteRenderer birdSprite; // The reference to the bird's "face" the player sees
    public List<Sprite> normalBirdSpriteList = new List<Sprite>(); // The sprite prefab for the normal bird
    public List<Sprite> upBirdSpriteList = new List<Sprite>(); // The sprite prefab for the up bird
    public List<Sprite> downBirdSpriteList = new List<Sprite>(); // The sprite prefab for the down bird
    private Color normalColor = Color.black;

    /* Sleeping */
    public Sprite sleepBirdSprite; // The sprite prefab for the sleeping bird
    public ParticleSystem sleepParticlePrefab; // The sprite prefab for the particles coming off of the sleeping bird
    private ParticleSystem sleepParticles; // The particles coming off of the sleeping bird
    /*---*/

    /* Annoyed */
    public Sprite soleLineBirdSprite; // The sprite prefab for the onomatopoeia bird
    public Sprite soleLineAngrySprite; // The sprite prefab for the angry onomatopoeia bird
    public SpriteRenderer angerBallPrefab; // The anger ball prefab
    private SpriteRenderer angerBall; // The reference to our anger ball
    private Animator angerAnimator; // The angry animator component
    /*---*/

    /* Static */
    public Sprite restBirdSprite;
    /*---*/

    /* Invisible */
    public Sprite invisibleSprite;
    /*---*/

    /* FlyAway */
    private bool isFlyingAway; // So the coroutine can't be spam-called
    /*---*/

    /* Extra Lines */
    public SpriteRenderer extraLineOne; // Reference to extra line
    public SpriteRenderer extraLineTwo; // Reference to extra line
    private BirdBucket birdBucket;
    /// <summary>
    /// True for any bird that takes part in the bucket mechanic. isInBucket tells whether it is in
    /// the bucket right now rather than on a staff row.
    /// </summary>
    private bool isBucketBird;
    private bool isInBucket;
    /*---*/

    public BirdType Type { get { return birdType; } set { birdType = value; } }
    public bool IsInBucket { get { return isInBucket; } }

    /// <summary>
    /// Each subscription here is removed in OnDisable, so a disabled bird gets no game events and
    /// holds no handlers on the static events.
    /// </summary>
    private void OnEnable()
    {
        GameManager.OnPreSetup += OnPreSetup;
        GameManager.OnStaffSetup += OnStaffSetup;
        GameManager.OnStartFlight += OnStartFlight;
        GameManager.OnPreFlight += OnPreFlight;
        GameManager.OnResetLevel += OnResetLevel;
        GameManager.OnFullReset += OnFullReset;
        GameManager.OnNextLevel += OnNextLevel;
        GameManager.OnBackToLevelSelect += OnBackToLevelSelect;
        GameManager.OnPauseGame += OnPauseGame;
        SelectionManager.OnSetSelectedObject += OnSetSelectedObject;
        FlightBird.OnBirdSentBack += OnBirdSentBack;
    }

    private void OnDisable()
    {
        GameManager.OnPreSetup -= OnPreSetup;
        GameManager.OnStaffSetup -= OnStaffSetup;
        GameManager.OnStartFlight -= OnStartFlight;
        GameManager.OnPreFlight -= OnPreFlight;
        GameManager.OnResetLevel -= OnResetLevel;
        GameManager.OnFullReset -= OnFullReset;
        GameManager.OnNextLevel -= OnNextLevel;
        GameManager.OnBackToLevelSelect -= OnBackToLevelSelect;
        GameManager.OnPauseGame -= OnPauseGame;
        SelectionManager.OnSetSelectedObject -= OnSetSelectedObject;
        FlightBird.OnBirdSentBack -= OnBirdSentBack;
    }

    /// <summary>
    /// Clears any selection left over from the previous level before setup starts.
    /// </summary>
    private void OnPreSetup()
    {
        DeselectBird();
    }

    /// <summary>
    /// The collider, disabled in Start and during flight, becomes clickable again here, so the
    /// player can select and drag the bird only in the staff-setup phase.
    /// </summary>
    private void OnStaffSetup()
    {
        flightActive = false;
        collider.enabled = true;
        birdIsEnabled = true;
    }

    /// <summary>
    /// Input is shut off before flight: the collider stops mouse events and clearing inputIsEnabled
    /// ends ReadInputRoutine on its next frame.
    /// </summary>
    private void OnPreFlight()
    {
        collider.enabled = false;
        birdIsSelected = false;
        inputIsEnabled = false;
        upArrow.HideArrow();
        downArrow.HideArrow();

        // A bucket bird that the player placed on the staff has its current X stored as the start
        // X. Later normal resets then return it there instead of to the X given at setup.
        if(isBucketBird && !isInBucket)
        {
            startXPosition = transform.position.x;
        }
    }

    /// <summary>
    /// Takes a snapshot of row index and sound for ResetStaffBird and turns on the per-frame
    /// raycast in Update.
    /// </summary>
    private void OnStartFlight()
    {
        collider.enabled = false;
        birdIsSelected = false;
        preFlightLocation = currentStaffLocation;
        preFlightNoteSound = noteSound;
        flightActive = true;
        raycastCheckEnabled = true;
    }

    private void OnResetLevel()
    {
        ResetStaffBird();
    }

    /// <summary>
    /// Only raises a flag. The work happens in ResetStaffBird when OnResetLevel arrives.
    /// </summary>
    private void OnFullReset()
    {
        fullReset = true;
    }

    private void OnNextLevel()
    {
        if(sleepParticles != null)
        {
            sleepParticles.Stop();
        }

        if(angerBall != null)
        {
            angerBall.enabled = false;
        }
    }

    /// <summary>
    /// Only the new state gs matters: ReadInputRoutine stops handling keys while gamePaused is
    /// true.
    /// </summary>
    private void OnPauseGame(GameStateManager.GameState ps, GameStateManager.GameState gs)
    {
        if(gs == GameStateManager.GameState.Paused)
        {
            gamePaused = true;
        }
        else
        {
            gamePaused = false;
        }
    }

    /// <summary>
    /// Every subscribed StaffBird receives this broadcast. The one whose GameObject matches selects
    /// itself and every other bird deselects, so only the matching bird reads key input.
    /// </summary>
    private void OnSetSelectedObject(GameObject obj)
    {
        if(obj == this.gameObject)
        {
            SelectBird();
        }
        else
        {
            DeselectBird();
        }
    }


    /// <summary>
    /// Hides the tooltip at once by zeroing alpha and disabling its renderer, and stops the effect
    /// objects so nothing lingers on the level-select screen.
    /// </summary>
    private void OnBackToLevelSelect()
    {
        valueTextAlpha = 0;
        valueText.ColorTopLeft = new Color(0, 0, 0, valueTextAlpha);
        valueTextFading = false;
        valueTextRenderer.enabled = false;

        if(sleepParticles != null)
        {
            sleepParticles.Stop();
        }

        if(angerBall != null)
        {
            angerBall.enabled = false;
        }

        DeselectBird();
    }

    /// <summary>
    /// Forgetting a sent-back flight bird lets CheckBird count it again when it passes this bird a
    /// second time.
    /// </summary>
    private void OnBirdSentBack(FlightBird b)
    {
        if(checkedFlightBirds.Contains(b))
        {
            checkedFlightBirds.Remove(b);
        }
    }

    /// <summary>
    /// Caches components. FindGameObjectWithTag returns null when no object has the "MouseCursor"
    /// tag, and the GetComponent call on it would then fail, so the scene must contain one.
    /// </summary>
    private void Awake()
    {
        valueTextRenderer = valueText.GetComponent<Renderer>();
        collider = GetComponent<Collider2D>();
        audioSource = GetComponent<AudioSource>();
        mouseCursor = GameObject.FindGameObjectWithTag("MouseCursor").GetComponent<MouseCursor>();
    }

    /// <summary>
    /// The collider stays off until OnStaffSetup. The shrunk arrow scale is 75 percent of the
    /// prefab scale, so a scale of (1, 1, 1) becomes (0.75, 0.75, 0.75) while a key is held.
    /// </summary>
    void Start()
    {
        collider.enabled = false;
        currentStaffLocation = staffStartLocation;
        upArrow.HideArrow();
        downArrow.HideArrow();
        normalArrowSize = upArrow.transform.localScale;
        smallArrowSize = upArrow.transform.localScale * 0.75f;

        valueText.ColorTopLeft = Color.clear;
        // The outline color starts with zero alpha so that the tooltip is invisible until
        // DisplayBirdValue or MoveToRow raises valueTextAlpha.
        valueTextRenderer.material.SetColor("_OutlineColor", new Color(1, 1, 1, 0));
    }

    [ExecuteInEditMode]
    public void SetupBird(Staff s, BirdType t, int loc, float xPos, Color c, float r, Staff.NoteSound invisSound)
    {
        staff = s;

        staffRowList.Clear();
        staffRowGOList.Clear();
        for (int i = 0; i < s.musicRows.Count; i ++)
        {
            staffRowList.Add(s.musicRows[i]);
            staffRowGOList.Add(s.musicRows[i].gameObject);
        }

        valueText.ColorTopLeft = Color.clear;

        // valueTextRenderer is only assigned in Awake, so this check lets SetupBird run when Awake
        // hasn't.
        if (valueTextRenderer)
        {
            valueTextRenderer.material.SetColor("_OutlineColor", new Color(1, 1, 1, 0));
        }


        birdType = t;
        staffStartLocation = loc; // So the level config can tell us where our starting point is
        startXPosition = xPos;
        this.transform.SetX(startXPosition);
        SetupLocation(staffStartLocation);
        invisibleMarker.noteSound = invisSound;

        draggableType = DraggableType.Normal;

        isInBucket = false;
        colorCircleColor = c;

        // With no settings object, or an option not listed below, the color passed in as c is
        // kept.
        int colorIndex = 0;

        if(staff.Settings)
        {
            switch (staff.Settings.colorOption)
            {
                // Random.Range with float arguments includes both ends, so each channel is
                // anywhere from 0 to 1 and alpha stays at 1.
                case SettingsManager.ColorOptions.Random:
                    colorCircleColor = new Color(UnityEngine.Random.Range(0f, 1f), UnityEngine.Random.Range(0f, 1f), UnityEngine.Random.Range(0f, 1f));
                    break;
                // The three color-blind options read entries 0, 1 and 2 of birdCircleColorOptions,
                // and the int overload of Random.Range excludes Count. A list with three colors
                // yields index 0, 1 or 2; an empty list would fail to index.
                case SettingsManager.ColorOptions.Protanopia:
                    colorIndex = UnityEngine.Random.Range(0, staff.Settings.birdCircleColorOptions[0].colorList.Count);
                    colorCircleColor = staff.Settings.birdCircleColorOptions[0].colorList[colorIndex];
                    break;
                case SettingsManager.ColorOptions.Deuteranopia:
                    colorIndex = UnityEngine.Random.Range(0, staff.Settings.birdCircleColorOptions[1].colorList.Count);
                    colorCircleColor = staff.Settings.birdCircleColorOptions[1].colorList[colorIndex];
                    break;
                case SettingsManager.ColorOptions.Tritanopia:
                    colorIndex = UnityEngine.Random.Range(0, staff.Settings.birdCircleColorOptions[2].colorList.Count);
                    colorCircleColor = staff.Settings.birdCircleColorOptions[2].colorList[colorIndex];
                    break;
                default:
                    break;
            }
        }

        colorCircle.SetupCircle(colorCircleColor);
        // A fresh setup forgets every flight bird seen before, so the new level starts with no
        // counted birds.
        checkedFlightBirds.Clear();
        SetBirdExtras();
    }

    /// <summary>
    /// Marks the bird as a bucket bird and sitting in bucket b. Its row is left untouched here,
    /// while BucketSetup also leaves the row.
    /// </summary>
    public void EnableBirdBucket(BirdBucket b)
    {
        birdBucket = b;
        isInBucket = true;
        isBucketBird = true;
    }

    /// <summary>
    /// Detaches the bird from any parent and ends its bucket role. Later resets then use its start
    /// position instead of BucketSetup.
    /// </summary>
    public void DisableBirdBucket()
    {
        this.transform.parent = null;
        isInBucket = false;
        isBucketBird = false;
    }

    public void BucketSetup()
    {
        // A bird going into the bucket leaves its row, so its row no longer counts it (a SoleLine
        // bird in the bucket must not block the row it started on).
        if (row != null) row.RemoveBirdFromRow(this);
        row = null;
        // Row index 0 and the "X" tooltip mark a bird with no row. The extra lines go off because
        // SetExtraLines only runs from MoveToRow.
        currentStaffLocation = 0;
        isBucketBird = true;
        isInBucket = true;
        // Switches OnMouseDrag and OnMouseUp to the bucket handling, which allows free movement
        // and dropping back into the bucket.
        draggableType = DraggableType.BirdBucket;
        valueText.Text = "X";
        extraLineOne.enabled = false;
        extraLineTwo.enabled = false;
    }

    /// <summary>
    /// Passes false so no tooltip appears. Setting preFlightNoteSound here makes PreFlightNoteSound
    /// report the placed sound even before a flight starts.
    /// </summary>
    public void SetupLocation(int location)
    {
        MoveToRow(staff.musicRows[location], false);
        row = staff.musicRows[location];
        currentStaffLocation = location;
        preFlightNoteSound = noteSound;
    }

    /// <summary>
    /// Physics2D.Raycast returns only the first collider hit. If another collider lies nearer than
    /// a flight bird in the same direction, that flight bird is not seen this frame. The ray origin
    /// is built from localPosition, and Update skips bucket birds.
    /// </summary>
    private void CheckBirdRaycast()
    {
        RaycastHit2D hitUp = Physics2D.Raycast(new Vector3(this.transform.localPosition.x, this.transform.localPosition.y + rayStartBuffer, this.transform.localPosition.z), 
           Vector2.up, distanceCheckUp);
        if(hitUp.collider != null)
        {
            if(hitUp.collider.CompareTag("FlightBird"))
            {
                CheckBird(hitUp.collider.GetComponent<FlightBird>());
            }
        }

        RaycastHit2D hitDown = Physics2D.Raycast(new Vector3(this.transform.localPosition.x, this.transform.localPosition.y - rayStartBuffer, this.transform.localPosition.z), 
          Vector2.down, distanceCheckDown);
        if (hitDown.collider != null)
        {
            if (hitDown.collider.CompareTag("FlightBird"))
            {
                CheckBird(hitDown.collider.GetComponent<FlightBird>());
            }
        }
    }

    /// <summary>
    /// Draws the two detection rays in the editor, green for up and blue for down, with the same
    /// origins and lengths as CheckBirdRaycast.
    /// </summary>
    void OnDrawGizmos()
    {
        Gizmos.color = Color.green;
        Gizmos.DrawRay(new Vector3(this.transform.localPosition.x, this.transform.localPosition.y + rayStartBuffer, this.transform.localPosition.z), Vector3.up * distanceCheckUp);
        Gizmos.color = Color.blue;
        Gizmos.DrawRay(new Vector3(this.transform.localPosition.x, this.transform.localPosition.y - rayStartBuffer, this.transform.localPosition.z), Vector3.down * distanceCheckDown);
    }

    private void SetBirdValue(Staff.NoteValue v)
    {
        noteValue = v;
    }

    /// <summary>
    /// The switch maps the sound to its letter. A sound outside the listed cases keeps the previous
    /// baseNote. For example, a D4 row gives baseNote D, so tone and mixer group come from
    /// keySignature[3]. If the object has no AudioSource, the tone and mixer step is skipped and
    /// tone keeps its last value. SetAudioClip runs last so the clip follows the new noteSound.
    /// </summary>
    private void SetBirdSound(Staff.NoteSound s)
    {
        noteSound = s;

        switch(s)
        {
            case Staff.NoteSound.A2:
            case Staff.NoteSound.A3:
            case Staff.NoteSound.A4:
            case Staff.NoteSound.A5:
                baseNote = Staff.BaseNote.A;
                break;
            case Staff.NoteSound.B2:
            case Staff.NoteSound.B3:
            case Staff.NoteSound.B4:
            case Staff.NoteSound.B5:
                baseNote = Staff.BaseNote.B;
                break;
            case Staff.NoteSound.C3:
            case Staff.NoteSound.C4:
            case Staff.NoteSound.C5:
            case Staff.NoteSound.C6:
                baseNote = Staff.BaseNote.C;
                break;
            case Staff.NoteSound.D3:
            case Staff.NoteSound.D4:
            case Staff.NoteSound.D5:
                baseNote = Staff.BaseNote.D;
                break;
            case Staff.NoteSound.E2:
            case Staff.NoteSound.E3:
            case Staff.NoteSound.E4:
            case Staff.NoteSound.E5:
                baseNote = Staff.BaseNote.E;
                break;
            case Staff.NoteSound.F2:
            case Staff.NoteSound.F3:
            case Staff.NoteSound.F4:
            case Staff.NoteSound.F5:
                baseNote = Staff.BaseNote.F;
                break;
            case Staff.NoteSound.G2:
            case Staff.NoteSound.G3:
            case Staff.NoteSound.G4:
            case Staff.NoteSound.G5:
                baseNote = Staff.BaseNote.G;
                break;
            default:
                break;
        }

        // The keySignature index follows the order F, C, G, D, A, E, B, so the staff's
        // keySignature list must have at least seven entries in that order. A Sharp tone routes
        // through sharpBirdMixer, a Flat tone through flatBirdMixer, and a Natural tone clears the
        // group back to the default output.
        if(audioSource)
        {
            switch (baseNote)
            {
                case Staff.BaseNote.F:
                    tone = staff.keySignature[0].tone;

                    if(staff.keySignature[0].tone == KeySignatureElement.Tone.Natural)
                    {
                        audioSource.outputAudioMixerGroup = null;
                    }
                    else if(staff.keySignature[0].tone == KeySignatureElement.Tone.Sharp)
                    {
                        audioSource.outputAudioMixerGroup = sharpBirdMixer;
                    }
                    else if (staff.keySignature[0].tone == KeySignatureElement.Tone.Flat)
                    {
                        audioSource.outputAudioMixerGroup = flatBirdMixer;
                    }
                    break;
                case Staff.BaseNote.C:
                    tone = staff.keySignature[1].tone;

                    if (staff.keySignature[1].tone == KeySignatureElement.Tone.Natural)
                    {
                        audioSource.outputAudioMixerGroup = null;
                    }
                    else if (staff.keySignature[1].tone == KeySignatureElement.Tone.Sharp)
                    {
                        audioSource.outputAudioMixerGroup = sharpBirdMixer;
                    }
                    else if (staff.keySignature[1].tone == KeySignatureElement.Tone.Flat)
                    {
                        audioSource.outputAudioMixerGroup = flatBirdMixer;
                    }
                    break;
                case Staff.BaseNote.G:
                    tone = staff.keySignature[2].tone;

                    if (staff.keySignature[2].tone == KeySignatureElement.Tone.Natural)
                    {
                        audioSource.outputAudioMixerGroup = null;
                    }
                    else if (staff.keySignature[2].tone == KeySignatureElement.Tone.Sharp)
                    {
                        audioSource.outputAudioMixerGroup = sharpBirdMixer;
                    }
                    else if (staff.keySignature[2].tone == KeySignatureElement.Tone.Flat)
                    {
                        audioSource.outputAudioMixerGroup = flatBirdMixer;
                    }
                    break;
                case Staff.BaseNote.D:
                    tone = staff.keySignature[3].tone;

                    if (staff.keySignature[3].tone == KeySignatureElement.Tone.Natural)
                    {
                        audioSource.outputAudioMixerGroup = null;
                    }
                    else if (staff.keySignature[3].tone == KeySignatureElement.Tone.Sharp)
                    {
                        audioSource.outputAudioMixerGroup = sharpBirdMixer;
                    }
                    else if (staff.keySignature[3].tone == KeySignatureElement.Tone.Flat)
                    {
                        audioSource.outputAudioMixerGroup = flatBirdMixer;
                    }
                    break;
                case Staff.BaseNote.A:
                    tone = staff.keySignature[4].tone;

                    if (staff.keySignature[4].tone == KeySignatureElement.Tone.Natural)
                    {
                        audioSource.outputAudioMixerGroup = null;
                    }
                    else if (staff.keySignature[4].tone == KeySignatureElement.Tone.Sharp)
                    {
                        audioSource.outputAudioMixerGroup = sharpBirdMixer;
                    }
                    else if (staff.keySignature[4].tone == KeySignatureElement.Tone.Flat)
                    {
                        audioSource.outputAudioMixerGroup = flatBirdMixer;
                    }
                    break;
                case Staff.BaseNote.E:
                    tone = staff.keySignature[5].tone;

                    if (staff.keySignature[5].tone == KeySignatureElement.Tone.Natural)
                    {
                        audioSource.outputAudioMixerGroup = null;
                    }
                    else if (staff.keySignature[5].tone == KeySignatureElement.Tone.Sharp)
                    {
                        audioSource.outputAudioMixerGroup = sharpBirdMixer;
                    }
                    else if (staff.keySignature[5].tone == KeySignatureElement.Tone.Flat)
                    {
                        audioSource.outputAudioMixerGroup = flatBirdMixer;
                    }
                    break;
                case Staff.BaseNote.B:
                    tone = staff.keySignature[6].tone;

                    if (staff.keySignature[6].tone == KeySignatureElement.Tone.Natural)
                    {
                        audioSource.outputAudioMixerGroup = null;
                    }
                    else if (staff.keySignature[6].tone == KeySignatureElement.Tone.Sharp)
                    {
                        audioSource.outputAudioMixerGroup = sharpBirdMixer;
                    }
                    else if (staff.keySignature[6].tone == KeySignatureElement.Tone.Flat)
                    {
                        audioSource.outputAudioMixerGroup = flatBirdMixer;
                    }
                    break;
            }
        }

        SetAudioClip();
    }

    /// <summary>
    /// A flight bird is handled at most once: it must belong to this bird's staff and must not
    /// already be in checkedFlightBirds. OnBirdSentBack and ResetStaffBird empty that list again.
    /// </summary>
    private void CheckBird(FlightBird b)
    {
        if(b.Staff == staff && !checkedFlightBirds.Contains(b))
        {
            if(birdType == BirdType.Rest)
            {
                // The first flight bird to reach a Rest bird with no paused bird gets the value,
                // the sound and a pause, and the Rest sprite fades to half alpha. ResetStaffBird
                // restores full alpha.
                if(pausedBird == null)
                {
                    checkedFlightBirds.Add(b);
                    b.AddValue((int)noteValue);
                    staff.AddPostLevelNote(audioClip, tone);
                    PlaySound();
                    birdSprite.SetAlpha(0.5f);
                    ManageBirdType(b);
                    AnimateCircle();
                }
                else
                {
                    // While a bird is paused here, later flight birds are only recorded and logged
                    // to the staff. They get no value, no sound and no pause.
                    checkedFlightBirds.Add(b);
                    staff.AddPostLevelNote(audioClip, tone);
                }
            }
            else if(birdType == BirdType.Invisible)
            {
                checkedFlightBirds.Add(b);

                // An Invisible bird adds its value only when its row's sound matches the
                // marker's sound. Otherwise the flight bird is garbled. The note is logged and
                // played either way.
                if(row.noteSound == invisibleMarker.noteSound)
                {
                    Debug.Log("Bird on secret spot");
                    b.AddValue((int)noteValue); // Add the noteValue to the flight bird's addValue total
                }
                else
                {
                    Debug.Log("Bird *not* on secret spot");
                    b.GarbleBird();
                }
                // The note is logged with the clip the bird holds at this point. PlaySound then
                // switches the Invisible bird's sound to the marker's before playing.
                staff.AddPostLevelNote(audioClip, tone);
                PlaySound();
                ManageBirdType(b); // Do our fun bird thing
                AnimateCircle(); // Animate our circle
            }
            else
            {
                // All other types add their value, log and play the note, then apply their effect
                // through ManageBirdType. Normal, SoleLine and Static add no further effect there.
                checkedFlightBirds.Add(b);
                b.AddValue((int)noteValue); // Add the noteValue to the flight bird's addValue total
                staff.AddPostLevelNote(audioClip, tone);
                PlaySound();
                ManageBirdType(b); // Do our fun bird thing
                AnimateCircle(); // Animate our circle
            }
        }
    }

    /// <summary>
    /// For an Invisible bird, SetBirdSound changes noteSound, baseNote, tone, mixer group and clip
    /// to the marker's sound. The one-shot therefore plays the marker's note, and the bird keeps
    /// that sound afterwards.
    /// </summary>
    private void PlaySound()
    {
        if(birdType == BirdType.Invisible)
        {
            SetBirdSound(invisibleMarker.noteSound);
        }

        audioSource.PlayOneShot(audioClip);
    }

    /// <summary>
    /// The clip is indexed by the enum's integer value, so audioClipList must hold one clip per
    /// NoteSound in enum order. With an empty list, audioClip keeps whatever it held.
    /// </summary>
    private void SetAudioClip()
    {
        if(staff.audioClipList.Count > 0)
        {
            audioClip = staff.audioClipList[(int)noteSound];
        }
    }

    /// <summary>
    /// The one place a row change happens. The bird leaves its old row's list, joins r, snaps to
    /// r's Y, and takes the value, sound, mixer group, clip and extra lines that belong to r.
    /// Argument sv asks for the value tooltip, which is shown only outside flight.
    /// </summary>
    public void MoveToRow(MusicRow r, bool sv)
    {
        // Row is null for a bird coming out of the bucket, so there is no list to leave.
        if(row != null)
        {
            row.RemoveBirdFromRow(this);
        }
        
        row = r;
        row.AddBirdToRow(this);
        this.transform.SetY(row.transform.position.y);
        SetBirdValue(row.noteValue);
        SetBirdSound(row.noteSound);

        intValue = (int)row.noteValue;
        valueText.Text = intValue.ToString();

        SetExtraLines();

        // A SoleLine bird hands its direction of travel to the row's PostRowCheck right after
        // joining it.
        if(birdType == BirdType.SoleLine)
        {
            row.PostRowCheck(movementDirection, this);
        }

        if (sv && !flightActive)
        {
            // Alpha starts at 1.5 and the fade lowers it by 1 per second, so the tooltip stays at
            // or above full alpha for half a second and is gone after about 1.5 seconds. If a fade
            // is already running, only the alpha is raised again, so repeated moves keep the
            // tooltip up without starting a second coroutine.
            if (!valueTextFading)
            {
                valueTextAlpha = 1.5f;
                valueTextFading = true;

                if (valueTextRenderer)
                {
                    valueTextRenderer.enabled = true;
                    StartCoroutine("FadeOutValueText");
                }
            }
            else
            {
                valueTextAlpha = 1.5f;
            }
        }
    }

    /// <summary>
    /// Runs the bird's effect on a detected flight bird. MoveUp and MoveDown use the same free-row
    /// search as key moves, and because flightActive is true no tooltip shows. Rest pauses the
    /// flight bird and stores it, and the stored bird sends CheckBird's Rest branch to the log-only
    /// path until a reset clears it.
    /// </summary>
    public void ManageBirdType(FlightBird b)
    {
        switch (birdType)
        {
            case BirdType.FlyAway:
                FlyAway();
                break;
            case BirdType.MoveUp:
                MoveBirdUp();
                break;
            case BirdType.MoveDown:
                MoveBirdDown();
                break;
            case BirdType.Rest:
                b.PauseBird(this);
                pausedBird = b;
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Detection stops at once, even if a fly-away is already running. The isFlyingAway guard keeps
    /// a second routine from starting.
    /// </summary>
    private void FlyAway()
    {
        raycastCheckEnabled = false;

        if(!isFlyingAway)
        {
            StartCoroutine(FlyAwayRoutine());
        }
    }

    /// <summary>
    /// After a one-second wait the bird eases from where it stood to a random X between -10 and 10
    /// at Y 10. The timer grows by half of deltaTime, so the trip takes 2 seconds. The ease is 1 -
    /// cos(p * pi / 2): at 1 second, p is 0.5 and the bird has covered about 29 percent of the way.
    /// </summary>
    private IEnumerator FlyAwayRoutine()
    {
        isFlyingAway = true;
        Vector3 startPosition = transform.position;
        Vector3 targetPosition = new Vector3(UnityEngine.Random.Range(-10f, 10f), 10, 0);
        float currentLerpTime = 0;
        float lerpTime = 1;
        yield return new WaitForSeconds(1f);
        float perc = 0;

        // ResetStaffBird clears isFlyingAway, which ends the loop early, and the reset then puts
        // the bird back in place.
        while (perc < 1 && isFlyingAway)
        {
            currentLerpTime += Time.deltaTime * 0.5f; // Update our timer

            if (currentLerpTime > lerpTime)
            {
                currentLerpTime = lerpTime;
            }

            perc = currentLerpTime / lerpTime; // Figure out our percentage, set it as our t with a cosine ease
            perc = 1f - Mathf.Cos(perc * Mathf.PI * 0.5f);
            transform.position = Vector3.Lerp(startPosition, targetPosition, perc); // Move towards our target position
            yield return null;
        }

        isFlyingAway = false;
    }

    /// <summary>
    /// Runs once per frame while the bird is selected. DeselectBird or OnPreFlight clear
    /// inputIsEnabled, which ends it on the next frame. While paused it only yields, so no keys are
    /// handled.
    /// </summary>
    private IEnumerator ReadInputRoutine()
    {
        while (inputIsEnabled)
        {
            if(gamePaused)
            {
                yield return null;
            }
            else
            {
                ManageInput();
                yield return null;
            }
        }
    }

    /// <summary>
    /// Up is read from the up arrow key, K or W, and down from the down arrow key, J or S. Pressing
    /// shrinks the matching arrow. The move happens on release, so one press moves at most one free
    /// row. A Static bird only flashes red on press.
    /// </summary>
    private void ManageInput()
    {
        if(Input.GetKeyDown(KeyCode.UpArrow) || Input.GetKeyDown(KeyCode.K) || Input.GetKeyDown(KeyCode.W))
        {
            if(birdType == BirdType.Static)
            {
                FlashBirdColor(errorColor);
            }
            else
            {
                upArrow.transform.localScale = smallArrowSize;
            }
        }

        if(Input.GetKeyUp(KeyCode.UpArrow) || Input.GetKeyUp(KeyCode.K) || Input.GetKeyUp(KeyCode.W))
        {
            if(birdType != BirdType.Static)
            {
                MoveBirdUp();

                // The arrow shown or hidden depends on the treble bounds 0 and 14 whatever the
                // staff type. The arrow of the other direction is always shown again after a move.
                if (currentStaffLocation == trebleTopRow)
                {
                    upArrow.HideArrow();
                }

                upArrow.transform.localScale = normalArrowSize;
                downArrow.ShowArrow();
            }
        }

        if (Input.GetKeyDown(KeyCode.DownArrow) || Input.GetKeyDown(KeyCode.J) || Input.GetKeyDown(KeyCode.S))
        {
            if (birdType == BirdType.Static)
            {
                FlashBirdColor(errorColor);
            }
            else
            {
                downArrow.transform.localScale = smallArrowSize;
            }
        }

        if (Input.GetKeyUp(KeyCode.DownArrow) || Input.GetKeyUp(KeyCode.J) || Input.GetKeyUp(KeyCode.S))
        {
            if (birdType != BirdType.Static)
            {
                MoveBirdDown();

                if (currentStaffLocation == trebleBottomRow)
                {
                    downArrow.HideArrow();
                }

                downArrow.transform.localScale = normalArrowSize;
                upArrow.ShowArrow();
            }
        }
    }

    // For mobile
    public void ManualMoveBirdUp()
    {
        // Does the same as a released key in ManageInput, in one call, with no shrink step. A
        // Static bird flashes red instead.
        if(birdType != BirdType.Static)
        {
            MoveBirdUp();

            if (currentStaffLocation == trebleTopRow)
            {
                upArrow.HideArrow();
            }

            upArrow.transform.localScale = normalArrowSize;
            downArrow.ShowArrow();
        }
        else
        {
            FlashBirdColor(errorColor);
        }

    }
    // For mobile
    public void ManualMoveBirdDown()
    {
        // Mirror of ManualMoveBirdUp for the downward direction.
        if(birdType != BirdType.Static)
        {
            MoveBirdDown();

            if (currentStaffLocation == trebleBottomRow)
            {
                downArrow.HideArrow();
            }

            downArrow.transform.localScale = normalArrowSize;
            upArrow.ShowArrow();
        }
        else
        {
            FlashBirdColor(errorColor);
        }

    }

    [ExecuteInEditMode]
    public void MoveBirdUp()
    {
        if(!isInBucket)
        {
            switch (staff.staffType)
            {
                case Staff.StaffType.Treble:
                    currentStaffLocation = MoveBirdUpTrebleCheck(currentStaffLocation, true);
                    break;
                case Staff.StaffType.Bass:
                    currentStaffLocation = MoveBirdUpBassCheck(currentStaffLocation, true);
                    break;
            }

            if (currentStaffLocation > staff.musicRows.Count - 1)
            {
                currentStaffLocation = staff.musicRows.Count - 1;
            }

            movementDirection = MovementDirection.Up;
            MoveToRow(staff.musicRows[currentStaffLocation], true);
        }
    }

    [ExecuteInEditMode]
    public void MoveBirdDown()
    {
        if(!isInBucket)
        {
            switch (staff.staffType)
            {
                case Staff.StaffType.Treble:
                    currentStaffLocation = MoveBirdDownTrebleCheck(currentStaffLocation, true);
                    break;
                case Staff.StaffType.Bass:
                    currentStaffLocation = MoveBirdDownBassCheck(currentStaffLocation, true);
                    break;
            }

            movementDirection = MovementDirection.Down;
            MoveToRow(staff.musicRows[currentStaffLocation], true);
        }
    }

    /// <summary>
    /// Searches upward for the nearest row whose CanPlaceOnRow is true, recursing past refused
    /// rows. Example: from 5, with rows 6 and 7 refusing and row 8 accepting, it returns 8. If the
    /// search reaches the top row and that refuses too, it returns preCheckSpot, so the bird stays
    /// where it was.
    /// </summary>
    private int MoveBirdUpTrebleCheck(int loc, bool fc)
    {
        int thisLoc = loc;
        int thatLoc = thisLoc + 1;


        if(fc)
        {
            preCheckSpot = thisLoc;
        }

        if (thatLoc > staff.musicRows.Count - 1)
        {
            thatLoc = staff.musicRows.Count - 1;

            if (staff.musicRows[thatLoc].CanPlaceOnRow())
            {
                return thatLoc;
            }

            return preCheckSpot;
        }

        if (staff.musicRows[thatLoc].CanPlaceOnRow())
        {
            return thatLoc;
        }
        else
        {
            return MoveBirdUpTrebleCheck(thatLoc, false);
        }
    }

    /// <summary>
    /// Same search as the treble check, but the top is fixed at row 12 rather than the staff's last
    /// row. From 11 with row 12 refusing, the bird stays at 11.
    /// </summary>
    private int MoveBirdUpBassCheck(int loc, bool fc)
    {
        int thisLoc = loc;
        int thatLoc = thisLoc + 1;

        if (fc)
        {
            preCheckSpot = thisLoc;
        }

        if (thatLoc > 12)
        {
            thatLoc = 12;

            if (staff.musicRows[thatLoc].CanPlaceOnRow())
            {
                return thatLoc;
            }

            return preCheckSpot;
        }

        if (staff.musicRows[thatLoc].CanPlaceOnRow())
        {
            return thatLoc;
        }
        else
        {
            return MoveBirdUpBassCheck(thatLoc, false);
        }
    }

    /// <summary>
    /// Searches downward for the nearest row that accepts the bird. If row 0 is reached and
    /// refuses, the bird stays at the index where the search began.
    /// </summary>
    private int MoveBirdDownTrebleCheck(int loc, bool fc)
    {
        int thisLoc = loc;
        int thatLoc = thisLoc - 1;

        if (fc)
        {
            preCheckSpot = thisLoc;
        }

        if (thatLoc < 0)
        {
            thatLoc = 0;

            if (staff.musicRows[thatLoc].CanPlaceOnRow())
            {
                return thatLoc;
            }

            return preCheckSpot;
        }

        if (staff.musicRows[thatLoc].CanPlaceOnRow())
        {
            return thatLoc;
        }
        else
        {
            return MoveBirdDownTrebleCheck(thatLoc, false);
        }
    }

    /// <summary>
    /// A target below 1 is treated as the bottom and pinned to row 0, which is tried once. Starting
    /// at 1, row 0 is checked directly; if it refuses, the bird stays at 1.
    /// </summary>
    private int MoveBirdDownBassCheck(int loc, bool fc)
    {
        int thisLoc = loc;
        int thatLoc = thisLoc - 1;

        if (fc)
        {
            preCheckSpot = thisLoc;
        }

        if (thatLoc < 1)
        {
            thatLoc = 0;

            if (staff.musicRows[thatLoc].CanPlaceOnRow())
            {
                return thatLoc;
            }

            return preCheckSpot;
        }

        if (staff.musicRows[thatLoc].CanPlaceOnRow())
        {
            return thatLoc;
        }
        else
        {
            return MoveBirdDownBassCheck(thatLoc, false);
        }
    }

    private void AnimateCircle()
    {
        colorCircle.AnimateCircle();
    }

    /// <summary>
    /// Gives the bird the look that matches birdType. First it destroys sleep particles or an anger
    /// ball left from a former type, so a bird set up again as another type doesn't keep them. The
    /// sprite color goes back to black for every type except Invisible, which is white.
    /// </summary>
    private void SetBirdExtras()
    {
        int imgIndex = 0;
        if(birdType != BirdType.Static && sleepParticles != null)
        {
            DestroyImmediate(sleepParticles.gameObject);
            sleepParticles = null;
        }

        if(birdType != BirdType.SoleLine && angerBall != null)
        {
            DestroyImmediate(angerBall.gameObject);
            angerBall = null;
        }

        birdSprite.color = Color.black;

        switch(birdType)
        {
            case BirdType.Normal:
                // The int overload of Random.Range is used, with Count as an exclusive upper
                // bound. An empty sprite list would fail to index.
                imgIndex = UnityEngine.Random.Range(0, normalBirdSpriteList.Count);
                birdSprite.sprite = normalBirdSpriteList[imgIndex];
                break;
            case BirdType.MoveUp:
                imgIndex = UnityEngine.Random.Range(0, upBirdSpriteList.Count);
                birdSprite.sprite = upBirdSpriteList[imgIndex];
                break;
            case BirdType.MoveDown:
                imgIndex = UnityEngine.Random.Range(0, downBirdSpriteList.Count);
                birdSprite.sprite = downBirdSpriteList[imgIndex];
                break;
            // The particles are reused if present and placed at a world offset of (-0.2, +0.45)
            // from the bird. They are not parented, so they stay where they were placed if the
            // bird later moves.
            case BirdType.Static:
                birdSprite.sprite = sleepBirdSprite;

                if(!sleepParticles)
                {
                    sleepParticles = Instantiate(sleepParticlePrefab);
                }

                sleepParticles.transform.position = new Vector3(transform.position.x - 0.2f, transform.position.y + 0.45f, 0);
                sleepParticles.Play();
                break;
            // The anger ball is parented to the bird so it follows row moves. Its Animator is
            // cached for GetAngry and GetAnnoyed, which need it.
            case BirdType.SoleLine:
                birdSprite.sprite = soleLineBirdSprite;

                if(!angerBall)
                {
                    angerBall = Instantiate(angerBallPrefab);
                }

                angerBall.transform.position = new Vector3(transform.position.x, transform.position.y + 0.675f, 0);
                angerBall.transform.parent = transform;
                angerBall.enabled = true;
                angerAnimator = angerBall.GetComponent<Animator>();
                break;
            case BirdType.Rest:
                birdSprite.sprite = restBirdSprite;
                break;
            case BirdType.Invisible:
                birdSprite.sprite = invisibleSprite;
                birdSprite.color = Color.white;
                break;
            // A FlyAway bird keeps whatever sprite it already had.
            case BirdType.FlyAway:
                break;
            default:
                break;
        }
    }

    private void StartBirdAnimations()
    {
        enableAnimation = true;
        StartCoroutine(AnimationRoutine());
    }

    /// <summary>
    /// Yields once per frame for as long as enableAnimation stays true.
    /// </summary>
    private IEnumerator AnimationRoutine()
    {
        while(enableAnimation)
        {
            yield return null;
        }
    }

    /// <summary>
    /// Lowers alpha by 1 per second on the text color and the outline. For example, from 1.5 the
    /// text reaches 0 after about 1.5 seconds. At the end it clears valueTextFading and disables
    /// the renderer so that the next MoveToRow or DisplayBirdValue starts cleanly.
    /// </summary>
    private IEnumerator FadeOutValueText()
    {
        if (!valueTextFading)
        {
            valueTextFading = true;
        }

        while (valueTextAlpha > 0)
        {
            valueTextAlpha -= Time.deltaTime * 1;
            valueText.ColorTopLeft = new Color(0, 0, 0, valueTextAlpha);

            if(valueTextRenderer)
            {
                valueTextRenderer.material.SetColor("_OutlineColor", new Color(1, 1, 1, valueTextAlpha));
            }

            yield return null;
        }

        valueTextAlpha = 0;
        valueText.ColorTopLeft = new Color(0, 0, 0, valueTextAlpha);
        valueTextFading = false;

        if(valueTextRenderer)
        {
            valueTextRenderer.enabled = false;
        }
    }

    /// <summary>
    /// A flash already under way isn't restarted, so repeated clicks on a Static bird give one fade
    /// rather than overlapping ones.
    /// </summary>
    public void FlashBirdColor(Color c)
    {
        if(!isFlashing)
        {
            isFlashing = true;
            StartCoroutine(FlashBirdRoutine(c));
        }
    }

    /// <summary>
    /// The sprite fades from c to black while t rises by 0.75 per second, which takes about 1.33
    /// seconds. A SoleLine bird shows its angry sprite and trigger for the whole fade and returns
    /// to its annoyed look at the end.
    /// </summary>
    private IEnumerator FlashBirdRoutine(Color c)
    {
        isFlashing = true;
        float t = 0;
        Color targetColor = Color.black;


        if(birdType == BirdType.SoleLine)
        {
            GetAngry();
        }


        while (t < 1)
        {
            t += Time.deltaTime * 0.75f;
            birdSprite.color = Color.Lerp(c, targetColor, t);
            yield return null;
        }

        if (birdType == BirdType.SoleLine)
        {
            GetAnnoyed();
        }

        birdSprite.color = targetColor;
        isFlashing = false;
    }

    /// <summary>
    /// angerAnimator is set only by SetBirdExtras for a SoleLine bird, so this and GetAnnoyed need
    /// that setup first.
    /// </summary>
    public void GetAngry()
    {
        angerAnimator.SetTrigger("GetAngry");
        birdSprite.sprite = soleLineAngrySprite;
    }

    public void GetAnnoyed()
    {
        angerAnimator.SetTrigger("GetAnnoyed");
        birdSprite.sprite = soleLineBirdSprite;
    }

    /// <summary>
    /// Turns extra lines on or off from the row's sound. Their local Y offsets are 0, -0.25 or -0.5
    /// from the bird. On treble, C4 and A5 use one line at 0, D4 and B5 one line at -0.25, and C6
    /// two lines at 0 and -0.5. On bass only C4 and A2 get a line, at 0. Every other sound hides
    /// both lines.
    /// </summary>
    private void SetExtraLines()
    {
        switch(staff.staffType)
        {
            case Staff.StaffType.Treble:
                // Assign extra line stuff
                if(row.noteSound == Staff.NoteSound.C4)
                {
                    extraLineOne.transform.SetLocalY(0);
                    extraLineOne.enabled = true;
                    extraLineTwo.enabled = false;
                }
                else if(row.noteSound == Staff.NoteSound.D4)
                {
                    extraLineOne.transform.SetLocalY(-0.25f);
                    extraLineOne.enabled = true;
                    extraLineTwo.enabled = false;
                }
                else if(row.noteSound == Staff.NoteSound.A5)
                {
                    extraLineOne.transform.SetLocalY(0);
                    extraLineOne.enabled = true;
                    extraLineTwo.enabled = false;
                }
                else if(row.noteSound == Staff.NoteSound.B5)
                {
                    extraLineOne.transform.SetLocalY(-0.25f);
                    extraLineOne.enabled = true;
                    extraLineTwo.enabled = false;
                }
                else if(row.noteSound == Staff.NoteSound.C6)
                {
                    extraLineOne.transform.SetLocalY(0);
                    extraLineTwo.transform.SetLocalY(-0.5f);
                    extraLineOne.enabled = true;
                    extraLineTwo.enabled = true;
                }
                else
                {
                    extraLineOne.enabled = false;
                    extraLineTwo.enabled = false;
                }
                break;
            case Staff.StaffType.Bass:
                if (row.noteSound == Staff.NoteSound.C4)
                {
                    extraLineOne.transform.SetLocalY(0);
                    extraLineOne.enabled = true;
                    extraLineTwo.enabled = false;
                }
                else if(row.noteSound == Staff.NoteSound.A2)
                {
                    extraLineOne.transform.SetLocalY(0);
                    extraLineOne.enabled = true;
                    extraLineTwo.enabled = false;
                }
                else
                {
                    extraLineOne.enabled = false;
                    extraLineTwo.enabled = false;
                }
                break;
        }
    }

    /// <summary>
    /// Ignored when already selected, which keeps a second input loop from starting, and ignored
    /// for a bird in the bucket. The arrows show only the directions that stay within the treble
    /// bounds 0 and 14.
    /// </summary>
    private void SelectBird()
    {
        if(!birdIsSelected && !isInBucket)
        {
            DisplayBirdValue();
            birdIsSelected = true;
            inputIsEnabled = true;
            StartCoroutine(ReadInputRoutine());

            if(currentStaffLocation == trebleTopRow)
            {
                upArrow.HideArrow();
                downArrow.ShowArrow();
            }
            else if(currentStaffLocation == trebleBottomRow)
            {
                upArrow.ShowArrow();
                downArrow.HideArrow();
            }
            else
            {
                upArrow.ShowArrow();
                downArrow.ShowArrow();
            }
        }
    }

    /// <summary>
    /// Clearing inputIsEnabled ends ReadInputRoutine on its next frame.
    /// </summary>
    private void DeselectBird()
    {
        birdIsSelected = false;
        inputIsEnabled = false;
        upArrow.HideArrow();
        downArrow.HideArrow();
    }

    /// <summary>
    /// Non-Static birds hand selection to the staff. Static birds can't be selected and only flash
    /// red.
    /// </summary>
    private void OnMouseDown()
    {
        if(birdType != BirdType.Static)
        {
            staff.SelectObject(this.gameObject);
        }    
        else
        {
            FlashBirdColor(errorColor);
        }
    }

    /// <summary>
    /// Ends the drag and clears the direction of travel. A Normal bird has already snapped to rows
    /// during the drag, so only the shared-row check remains. A bucket bird is either dropped into
    /// the bucket or snapped to the nearest row here.
    /// </summary>
    private void OnMouseUp()
    {
        isDragging = false;
        mouseCursor.IsDraggingBird = false;
        lockedX = false;
        movementDirection = MovementDirection.None;

        if (draggableType == DraggableType.BirdBucket)
        {
            float closestDistance = Mathf.Infinity;

            Vector3 pos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
            MusicRow closestRow = null;
            MusicRow checkRow = row;

            switch(staff.staffPagePosition)
            {
                case Staff.StaffPagePosition.PageTop:

                    // On a staff at the top of the page, a release above world Y 4.85 while the
                    // bucket is shown puts the bird in the bucket, hides its arrows and extra
                    // lines, and marks the tooltip "X".
                    if (pos.y > 4.85f && birdBucket.ShowingBucket)
                    {
                        Debug.Log("Placing in bucket");
                        birdBucket.PlaceInBucket(this);
                        isInBucket = true;
                        extraLineOne.enabled = false;
                        extraLineTwo.enabled = false;
                        upArrow.HideArrow();
                        downArrow.HideArrow();
                        valueText.Text = "X";
                    }
                    else
                    {
                        // A bird taken out of the bucket is unparented and remembered as a special
                        // replacement. If its new row proves blocked, PostDragRowCheck sends it
                        // back to the bucket rather than to a former row.
                        bool specialReplacement = false;

                        if (birdBucket.BirdList.Contains(this))
                        {
                            Debug.Log("Removing from bucket");
                            birdBucket.RemoveFromBucket(this);
                            isInBucket = false;
                            specialReplacement = true;
                            this.transform.parent = null;
                        }

                        // The nearest row is the one whose GameObject has the smallest squared
                        // distance to the mouse. Squared distance gives the same order as true
                        // distance without a square root.
                        foreach (GameObject go in staffRowGOList)
                        {
                            Vector3 diff = go.transform.position - pos;
                            float currDistance = diff.sqrMagnitude;

                            if (currDistance < closestDistance)
                            {
                                closestRow = staffRowList[staffRowGOList.IndexOf(go)];
                                closestDistance = currDistance;
                            }
                        }

                        // A bird coming from the bucket has a null row, so IndexOf returns -1 and
                        // any chosen row counts as Up.
                        if (staffRowList.IndexOf(checkRow) < staffRowList.IndexOf(closestRow))
                        {
                            movementDirection = MovementDirection.Up;
                        }
                        else if (staffRowList.IndexOf(checkRow) > staffRowList.IndexOf(closestRow))
                        {
                            movementDirection = MovementDirection.Down;
                        }

                        currentStaffLocation = staffRowList.IndexOf(closestRow);
                        MoveToRow(closestRow, true);

                        if (currentStaffLocation == trebleTopRow)
                        {
                            upArrow.HideArrow();
                        }
                        else if (currentStaffLocation == trebleBottomRow)
                        {
                            downArrow.HideArrow();
                        }
                        else
                        {
                            upArrow.ShowArrow();
                            downArrow.ShowArrow();
                        }

                        PostDragRowCheck(specialReplacement);
                    }

                    break;

                case Staff.StaffPagePosition.PageBottom:

                    // Same as the page-top case, mirrored: the bucket drop happens below world Y
                    // -4.85.
                    if (pos.y < -4.85f && birdBucket.ShowingBucket)
                    {
                        Debug.Log("Placing in bucket");
                        birdBucket.PlaceInBucket(this);
                        isInBucket = true;
                        extraLineOne.enabled = false;
                        extraLineTwo.enabled = false;
                        upArrow.HideArrow();
                        downArrow.HideArrow();
                        valueText.Text = "X";
                    }
                    else
                    {
                        bool specialReplacement = false;

                        if (birdBucket.BirdList.Contains(this))
                        {
                            Debug.Log("Removing from bucket");
                            birdBucket.RemoveFromBucket(this);
                            isInBucket = false;
                            specialReplacement = true;
                            this.transform.parent = null;
                        }

                        foreach (GameObject go in staffRowGOList)
                        {
                            Vector3 diff = go.transform.position - pos;
                            float currDistance = diff.sqrMagnitude;

                            if (currDistance < closestDistance)
                            {
                                closestRow = staffRowList[staffRowGOList.IndexOf(go)];
                                closestDistance = currDistance;
                            }
                        }

                        if (staffRowList.IndexOf(checkRow) < staffRowList.IndexOf(closestRow))
                        {
                            movementDirection = MovementDirection.Up;
                        }
                        else if (staffRowList.IndexOf(checkRow) > staffRowList.IndexOf(closestRow))
                        {
                            movementDirection = MovementDirection.Down;
                        }

                        currentStaffLocation = staffRowList.IndexOf(closestRow);
                        MoveToRow(closestRow, true);

                        if (currentStaffLocation == trebleTopRow)
                        {
                            upArrow.HideArrow();
                        }
                        else if (currentStaffLocation == trebleBottomRow)
                        {
                            downArrow.HideArrow();
                        }
                        else
                        {
                            upArrow.ShowArrow();
                            downArrow.ShowArrow();
                        }

                        PostDragRowCheck(specialReplacement);
                    }

                    break;
            }
        }
        else
        {
            // A Normal drag gets only the shared-row check, with no bucket to return to.
            PostDragRowCheck(false);
        }
    }

    /// <summary>
    /// Runs every frame while the mouse button is held on the collider. The first frame records the
    /// row and index to fall back on. A Normal bird snaps to the nearest row each frame. A bucket
    /// bird moves freely beyond a band around the staff and snaps to rows inside it.
    /// </summary>
    private void OnMouseDrag()
    {
        MusicRow closestRow = null;
        MusicRow checkRow = row;

        // Only the first frame of a drag records the fallback spot, so later frames don't
        // overwrite it with rows visited during the drag.
        if (!isDragging)
        {
            preDragSpot = row;
            preCurrentLocationDrag = currentStaffLocation;
            isDragging = true;
            mouseCursor.IsDraggingBird = true;
        }

        Vector3 pos;
        float closestDistance = Mathf.Infinity;

        if (birdType != BirdType.Static)
        {
            switch (draggableType)
            {
                case DraggableType.Normal:

                    pos = Camera.main.ScreenToWorldPoint(Input.mousePosition);

                    foreach (GameObject go in staffRowGOList)
                    {
                        Vector3 diff = go.transform.position - pos;
                        float currDistance = diff.sqrMagnitude;

                        if (currDistance < closestDistance)
                        {
                            closestRow = staffRowList[staffRowGOList.IndexOf(go)];
                            closestDistance = currDistance;
                        }
                    }

                    if (staffRowList.IndexOf(checkRow) < staffRowList.IndexOf(closestRow))
                    {
                        movementDirection = MovementDirection.Up;
                    }
                    else if (staffRowList.IndexOf(checkRow) > staffRowList.IndexOf(closestRow))
                    {
                        movementDirection = MovementDirection.Down;
                    }

                    currentStaffLocation = staffRowList.IndexOf(closestRow);
                    MoveToRow(closestRow, true);

                    if (currentStaffLocation == trebleTopRow)
                    {
                        upArrow.HideArrow();
                    }
                    else if (currentStaffLocation == trebleBottomRow)
                    {
                        downArrow.HideArrow();
                    }
                    else
                    {
                        upArrow.ShowArrow();
                        downArrow.ShowArrow();
                    }
                    break;

                case DraggableType.BirdBucket:
                    pos = Camera.main.ScreenToWorldPoint(Input.mousePosition);

                    // Holding Shift locks X at the mouse X of the frame Shift went down. Shift key
                    // events are seen only on frames where this drag handler runs.
                    if (Input.GetKeyDown(KeyCode.LeftShift) || Input.GetKeyDown(KeyCode.RightShift))
                    {
                        lockedX = true;
                        lockedXValue = pos.x;
                    }

                    if (Input.GetKeyUp(KeyCode.LeftShift) || Input.GetKeyUp(KeyCode.RightShift))
                    {
                        lockedX = false;
                    }

                    switch(staff.staffPagePosition)
                    {
                        case Staff.StaffPagePosition.PageTop:

                            // For a page-top staff, a mouse more than 3 units above the staff's Y
                            // moves the bird freely toward the bucket. Otherwise the bird follows
                            // the mouse in X and snaps to the nearest row.
                            if (pos.y > staff.transform.position.y + 3)
                            {

                                if (lockedX)
                                {
                                    this.transform.Set(lockedXValue, pos.y, this.transform.position.z);
                                }
                                else
                                {
                                    // X is clamped to the range -7 to 8, so a mouse at X 9.3
                                    // places the bird at 8.
                                    this.transform.Set(Mathf.Clamp(pos.x, -7f, 8f), pos.y, this.transform.position.z);
                                }
                            }
                            else
                            {
                                pos = Camera.main.ScreenToWorldPoint(Input.mousePosition);

                                if (lockedX)
                                {
                                    this.transform.SetX(lockedXValue);
                                }
                                else
                                {
                                    this.transform.SetX(Mathf.Clamp(pos.x, -7, 8f));
                                }

                                foreach (GameObject go in staffRowGOList)
                                {
                                    Vector3 diff = go.transform.position - pos;
                                    float currDistance = diff.sqrMagnitude;

                                    if (currDistance < closestDistance)
                                    {
                                        closestRow = staffRowList[staffRowGOList.IndexOf(go)];
                                        closestDistance = currDistance;
                                    }
                                }

                                if (staffRowList.IndexOf(checkRow) < staffRowList.IndexOf(closestRow))
                                {
                                    movementDirection = MovementDirection.Up;
                                }
                                else if (staffRowList.IndexOf(checkRow) > staffRowList.IndexOf(closestRow))
                                {
                                    movementDirection = MovementDirection.Down;
                                }

                                currentStaffLocation = staffRowList.IndexOf(closestRow);
                                MoveToRow(closestRow, true);

                                if (currentStaffLocation == trebleTopRow)
                                {
                                    upArrow.HideArrow();
                                }
                                else if (currentStaffLocation == trebleBottomRow)
                                {
                                    downArrow.HideArrow();
                                }
                                else
                                {
                                    upArrow.ShowArrow();
                                    downArrow.ShowArrow();
                                }
                            }




                            break;
                        case Staff.StaffPagePosition.PageBottom:

                            // For a page-bottom staff, the free area starts more than 0.5 units
                            // below the staff's Y. Above that line the bird snaps to rows as in
                            // the page-top case.
                            if (pos.y < staff.transform.position.y - 0.5f)
                            {
                                if (lockedX)
                                {
                                    this.transform.Set(lockedXValue, pos.y, this.transform.position.z);
                                }
                                else
                                {
                                    this.transform.Set(Mathf.Clamp(pos.x, -7f, 8f), pos.y, this.transform.position.z);
                                }
                            }
                            else
                            {
                                pos = Camera.main.ScreenToWorldPoint(Input.mousePosition);

                                if (lockedX)
                                {
                                    this.transform.SetX(lockedXValue);
                                }
                                else
                                {
                                    this.transform.SetX(Mathf.Clamp(pos.x, -7, 8f));
                                }

                                foreach (GameObject go in staffRowGOList)
                                {
                                    Vector3 diff = go.transform.position - pos;
                                    float currDistance = diff.sqrMagnitude;

                                    if (currDistance < closestDistance)
                                    {
                                        closestRow = staffRowList[staffRowGOList.IndexOf(go)];
                                        closestDistance = currDistance;
                                    }
                                }

                                if (staffRowList.IndexOf(checkRow) < staffRowList.IndexOf(closestRow))
                                {
                                    movementDirection = MovementDirection.Up;
                                }
                                else if (staffRowList.IndexOf(checkRow) > staffRowList.IndexOf(closestRow))
                                {
                                    movementDirection = MovementDirection.Down;
                                }

                                currentStaffLocation = staffRowList.IndexOf(closestRow);
                                MoveToRow(closestRow, true);

                                if (currentStaffLocation == trebleTopRow)
                                {
                                    upArrow.HideArrow();
                                }
                                else if (currentStaffLocation == trebleBottomRow)
                                {
                                    downArrow.HideArrow();
                                }
                                else
                                {
                                    upArrow.ShowArrow();
                                    downArrow.ShowArrow();
                                }
                            }




                            break;
                    }

                    break;

            }
        }
    }

    /// <summary>
    /// Hovering shows the value tooltip in the same way as selecting does.
    /// </summary>
    private void OnMouseEnter()
    {
        DisplayBirdValue();

    }

    private void OnMouseExit()
    {
        // Started by name so DisplayBirdValue can stop it with StopCoroutine by the same name.
        StartCoroutine("FadeOutValueText");
    }

    /// <summary>
    /// Stops any running fade, sets alpha to 1.5 and hands the fade to StartCoroutineWithDelay with
    /// "FadeOutValueText" and 0.5.
    /// </summary>
    private void DisplayBirdValue()
    {
        StopCoroutine("FadeOutValueText");
        valueTextFading = false;
        valueTextRenderer.enabled = true;
        valueTextAlpha = 1.5f;
        valueText.ColorTopLeft = new Color(0, 0, 0, valueTextAlpha);

        if (valueTextRenderer)
        {
            valueTextRenderer.material.SetColor("_OutlineColor", new Color(1, 1, 1, valueTextAlpha));
        }

        StartCoroutineWithDelay("FadeOutValueText", 0.5f);
    }

    /// <summary>
    /// Puts the bird back after a flight. A full reset sends bucket birds back to the bucket and
    /// other birds to their setup row and X. A normal reset returns a bird on the staff to the row
    /// taken before flight, at startXPosition, and leaves a bucket bird where it is. Either way the
    /// flight state is cleared and a fly-away is stopped.
    /// </summary>
    private void ResetStaffBird()
    {
        isFlyingAway = false;

        if(fullReset)
        {
            if(isBucketBird)
            {
                BucketSetup();
            }
            else
            {
                this.transform.SetX(startXPosition);
                currentStaffLocation = staffStartLocation;
                MoveToRow(staff.musicRows[currentStaffLocation], false);
            }
        }
        else if(!isInBucket)
        {
            // preFlightLocation holds the row chosen before flight, so MoveUp, MoveDown and
            // FlyAway effects from the flight are undone here.
            currentStaffLocation = preFlightLocation;
            MoveToRow(staff.musicRows[currentStaffLocation], false);
            this.transform.SetX(startXPosition);
        }

        // Reset raycast stuff
        flightActive = false;
        // Clearing checkedFlightBirds and pausedBird lets every flight bird be counted again and
        // lets a Rest bird pause a new one in the next flight.
        raycastCheckEnabled = false;
        checkedFlightBirds.Clear();
        pausedBird = null;
        fullReset = false;
        // Restores the full alpha that a Rest bird lowers to 0.5 while resting.
        birdSprite.SetAlpha(1);
    }

    /// <summary>
    /// Whenever the current row holds more than one bird, the bird goes back to the row and index
    /// recorded at the start of the drag.
    /// </summary>
    private void PostRowCheck(int prevLoc)
    {
        bool anySoleLines = false;

        if (row.BirdsOnRow.Count > 1)
        {
            for(int i = 0; i < row.BirdsOnRow.Count; i ++)
            {
                if(row.BirdsOnRow[i].birdType == BirdType.SoleLine)
                {
                    anySoleLines = true;
                    break;
                }

                if(anySoleLines)
                {
                    break;
                }
            }

            MoveToRow(preDragSpot, true);
            currentStaffLocation = preCurrentLocationDrag;
        }
    }

    /// <summary>
    /// When the row holds another bird and that bird is SoleLine, the first such bird found flashes
    /// and gets angry, and this bird is refused. With b true, the bird came out of the bucket: it
    /// leaves the row, resets to index 0 and goes back into the bucket. Otherwise it returns to its
    /// pre-drag row and index.
    /// </summary>
    private void PostDragRowCheck(bool b)
    {
        bool anySoleLines = false;

        if (row.BirdsOnRow.Count > 1)
        {
            for (int i = 0; i < row.BirdsOnRow.Count; i++)
            {
                if (row.BirdsOnRow[i].birdType == BirdType.SoleLine && row.BirdsOnRow[i] != this)
                {
                    row.BirdsOnRow[i].FlashBirdColor(errorColor);
                    anySoleLines = true;
                    break;
                }

                if (anySoleLines)
                {
                    break;
                }
            }

            if (anySoleLines)
            {
                if(b)
                {
                    row.RemoveBirdFromRow(this);
                    row = null;
                    currentStaffLocation = 0;
                    isInBucket = true;
                    birdBucket.PlaceInBucket(this);
                    HideArrows();
                    Debug.Log("Placing back in bucket");
                }
                else
                {
                    MoveToRow(preDragSpot, true);
                    currentStaffLocation = preCurrentLocationDrag;
                }
            }
        }
    }

    private void HideArrows()
    {
        upArrow.HideArrow();
        downArrow.HideArrow();
    }

    /// <summary>
    /// Casts the detection rays every frame during flight, except for a bird sitting in the bucket.
    /// </summary>
    void Update()
    {
        if(raycastCheckEnabled && !isInBucket)
        {
            CheckBirdRaycast();
        }
    }

    /// <summary>
    /// Normal has no effect. MoveUp and MoveDown shift a row when hit. Rest pauses one flight bird.
    /// SoleLine refuses to share its row and shows anger. Static can't be selected or moved.
    /// FlyAway leaves the staff. Invisible scores only when its row's sound matches its marker.
    /// </summary>
    public enum BirdType
    {
        Normal,
        MoveUp,
        MoveDown,
        Rest,
        SoleLine,
        Static,
        FlyAway,
        Invisible
    };

    /// <summary>
    /// Normal birds snap to rows as they are dragged. BirdBucket birds can be dragged freely and
    /// dropped into or taken out of the bucket.
    /// </summary>
    public enum DraggableType
    {
        Normal,
        BirdBucket
    };

    /// <summary>
    /// None is set on mouse release. Up and Down are set by key moves and drags, and MoveToRow
    /// passes them to a SoleLine row check.
    /// </summary>
    public enum MovementDirection
    {
        None,
        Up,
        Down
    };
}
