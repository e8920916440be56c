/*
 * Drives one numbered bird that flies horizontally across a staff, carrying a value that other
 * code adds to, multiplies or garbles as it passes. Events from GameManager, BirdNest and
 * LevelTransitionScreen drive its lifecycle. Setup captures start position, value and speed.
 * MoveBird launches a coroutine that waits nextFlightDelay and then moves the bird each frame
 * until flightIsEnabled is cleared, and the reset handlers restore position, value, animation and
 * flags. A shared flightPauseEnabled flag freezes the wait and move loops without ending them, and
 * once PauseBird parks the bird on a StaffBird it multiplies the value of flying birds that touch
 * it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System;

public class FlightBird : SPBehavior
{
	/// <summary>
	/// Normal birds go back to their start value on a level reset, while Persistant birds keep the
	/// value they have built up until a full reset.
	/// </summary>
	public enum BirdType
	{
		Normal, // Only moves once
		Persistant // Loops until it gets sent back to front
	}
	
	public enum FlightDirection
	{
		Left, 
		Right
	}

	public enum StartLocation
	{
		TopLeft,
		TopRight,
		BottomLeft,
		BottomRight
	}

	public BirdType birdType;
	public FlightDirection flightDirection = FlightDirection.Right;
	public StartLocation startLocation;
    public Staff staff;
	
	public Staff Staff
	{
        get { return staff; }
    }

	public SpriteRenderer birdSpriteRenderer;
	public Sprite basicBirdSprite;
	public Sprite marcatoSprite;

	Vector3 spriteStartSize;
	/// <summary>
	/// Scale the sprite eases to when PauseBird rests the bird on a staff bird; setup and reset put
	/// the sprite back to spriteStartSize.
	/// </summary>
	Vector3 marcatoSpriteSize = new Vector3(0.5f, 0.5f, 0.5f);
	Color normalColor = Color.black;

	private Collider2D collider;

	public TypogenicText numberText;
	private Renderer numberTextRenderer;
	
	[SerializeField]
	private int birdValue = 3;

	public int BirdValue
	{
		get { return birdValue; }
		set 
		{
			birdValue = value;
			numberText.Text = birdValue.ToString();
		}
	}

	private int startValue;
	
	[SerializeField]
	private float flightSpeed = 3f;
	private float startFlightSpeed;

	private float nextFlightDelay;
	
	public float NextFlightDelay
	{
		get { return nextFlightDelay; }
		set { nextFlightDelay = value; }
	}

	public FlightDirection BirdFlightDirection
	{
		get { return flightDirection; }
		set { flightDirection = value; }
	}

	/// <summary>
	/// Keeps the movement loop in MoveBirdRoutine and the label loop in GarbleBirdRoutine running;
	/// clearing it ends each at its next check.
	/// </summary>
	private bool flightIsEnabled;

	public bool BirdIsEnabled
	{
        get { return birdIsEnabled; }
    }

	/// <summary>
	/// Set true on staff setup and cleared on every bird whenever any bird fails, because
	/// OnFailedBird clears it before checking which bird failed.
	/// </summary>
	private bool birdIsEnabled;
	private bool isFailureBird;
	
	/// <summary>
	/// Freezes the delay, flight and tutorial-pause loops without ending them; it is set by a game
	/// pause, the Basic tutorial and PauseBird.
	/// </summary>
	private bool flightPauseEnabled;
	
	private Vector3 startPosition;
	
	public Vector3 StartPosition
	{
		get { return startPosition; }
	}

	/// <summary>
	/// Places the bird on staff.startPositions 0 to 3 in TopLeft, TopRight, BottomLeft, BottomRight
	/// order and mirrors the sprite for the right-hand starts; staff must already be assigned, and
	/// flightDirection is left unchanged.
	/// </summary>
	public StartLocation BirdStartLocation
	{
		get { return startLocation; }
		set
		{
			startLocation = value;

			switch (startLocation)
			{
				case StartLocation.TopLeft:
					transform.position = new Vector3(staff.startPositions[0].transform.position.x, staff.startPositions[0].transform.position.y, staff.startPositions[0].transform.position.z);
					birdSpriteRenderer.flipX = false;
					break;
				case StartLocation.TopRight:
					transform.position = new Vector3(staff.startPositions[1].transform.position.x, staff.startPositions[1].transform.position.y, staff.startPositions[1].transform.position.z);
					birdSpriteRenderer.flipX = true;
					break;
				case StartLocation.BottomLeft:
					transform.position = new Vector3(staff.startPositions[2].transform.position.x, staff.startPositions[2].transform.position.y, staff.startPositions[2].transform.position.z);
					birdSpriteRenderer.flipX = false;
					break;
				case StartLocation.BottomRight:
					transform.position = new Vector3(staff.startPositions[3].transform.position.x, staff.startPositions[3].transform.position.y, staff.startPositions[3].transform.position.z);
					birdSpriteRenderer.flipX = true;
					break;
			}
		}
	}

	/// <summary>
	/// Set by CallSentBackDelegate and cleared on level reset; while true, MoveBirdRoutine skips
	/// the launch delay.
	/// </summary>
	private bool birdWasSentBack;
	private StaffBird restBird;

	public StaffBird RestBird
	{
		get { return restBird; }
		set { restBird = value; }
	}

	private List<FlightBird> checkedFlightBirds = new List<FlightBird>();

	/// <summary>
	/// True once PauseBird has parked the bird on a staff bird; the bird then multiplies touching
	/// birds, stays paused when the game resumes, and skips the distance step when its flight loop
	/// ends.
	/// </summary>
	private bool isMultiplyBird;
	private bool isGarbled;
	
	private bool birdIsFalling;
	private CoroutineController fadeOutFailController;

	private bool isTutorialLevel;
	private TutorialManager.TutorialType tutorialType;

    private float flightPauseTime = 3f;

	private float distanceCheckUp = 1f;
	private float distanceCheckDown = 1f;

	private float rayStartBuffer = 0.25f;

	private float distanceFlown = 0f;

	/// <summary>
	/// Each subscription here has a matching removal in OnDisable, so a disabled bird receives no
	/// game events.
	/// </summary>
	private void OnEnable()
	{
		GameManager.OnSetTutorial += OnSetTutorial;
		GameManager.OnPreSetup += OnPreSetup;
		GameManager.OnStaffSetup += OnStaffSetup;
		GameManager.OnStartFlight += OnStartFlight;
		GameManager.OnBeginPlayback += OnBeginPlayback;
		GameManager.OnEndPlayback += OnEndPlayback;
		GameManager.OnFailedLevel += OnFailedLevel;
		GameManager.OnPreReset += OnPreReset;
        GameManager.OnResetLevel += OnResetLevel;
		GameManager.OnFullReset += OnFullReset;
		GameManager.OnSuccessfulFlight += OnSuccessfulFlight;
		GameManager.OnPostPuzzle += OnPostPuzzle;
		GameManager.OnPauseGame += OnPauseGame;
		GameManager.OnRunTutorial += OnRunTutorial;
		GameManager.OnEndTutorial += OnEndTutorial;
		
		BirdNest.OnSuccessfulBird += OnSuccessfulBird;
		BirdNest.OnFailedBird += OnFailedBird;
		
		LevelTransitionScreen.OnTransitionOver += OnTransitionOver;
	}

	private void OnDisable()
	{
		GameManager.OnSetTutorial -= OnSetTutorial;
		GameManager.OnPreSetup -= OnPreSetup;
		GameManager.OnStaffSetup -= OnStaffSetup;
		GameManager.OnStartFlight -= OnStartFlight;
		GameManager.OnBeginPlayback -= OnBeginPlayback;
		GameManager.OnFailedLevel -= OnFailedLevel;
		GameManager.OnEndPlayback -= OnEndPlayback;
        GameManager.OnResetLevel -= OnResetLevel;
		GameManager.OnPreReset -= OnPreReset;
		GameManager.OnFullReset -= OnFullReset;
		GameManager.OnSuccessfulFlight -= OnSuccessfulFlight;
		GameManager.OnPostPuzzle -= OnPostPuzzle;
		GameManager.OnPauseGame -= OnPauseGame;
		GameManager.OnRunTutorial -= OnRunTutorial;
		GameManager.OnEndTutorial -= OnEndTutorial;
		
		BirdNest.OnSuccessfulBird -= OnSuccessfulBird;
		BirdNest.OnFailedBird -= OnFailedBird;

		LevelTransitionScreen.OnTransitionOver -= OnTransitionOver;
	}

	private void OnSetTutorial(TutorialManager.TutorialType t)
	{
		isTutorialLevel = true;
		tutorialType = t;
	}

	private void OnPreSetup()
	{
		if (animator)
		{
			animator.SetTrigger("ResetBird");
		}
	}

	/// <summary>
	/// Prepares the bird for a new staff by restoring sprite scale and the speed saved by SetupBird
	/// and clearing multiply, garble, pause and failure state; the current position becomes the
	/// reset point.
	/// </summary>
	private void OnStaffSetup()
	{
        birdSpriteRenderer.transform.localScale = spriteStartSize;
		birdIsEnabled = true;
		
		isMultiplyBird = false;
		restBird = null;
		isGarbled = false;
		
		flightIsEnabled = false;
		flightPauseEnabled = false;

		isFailureBird = false;
		
		flightSpeed = startFlightSpeed;
		animator.speed = 1f;
		
		startPosition = transform.position;

		checkedFlightBirds.Clear();
		// Clears animator triggers that are still pending, so an old StartFlight or EndFlight
		// cannot fire after setup.
		ResetTriggers();
	}

	private void OnStartFlight()
	{

	}

	private void OnBeginPlayback()
	{
	}

	private void OnEndPlayback()
	{

	}

	private void OnPreReset()
	{
		animator.SetTrigger("EndFlight");
		flightIsEnabled = false;
	}

	/// <summary>
	/// Returns the bird to its staff-setup state; a fail fade that is still running is stopped and
	/// the sprite colour set back to black.
	/// </summary>
	private void OnResetLevel()
	{
		if (fadeOutFailController != null && fadeOutFailController.state == CoroutineState.Running)
		{
			fadeOutFailController.Stop();
			birdSpriteRenderer.color = Color.black;
		}

        birdIsFalling = false;

		animator.SetTrigger("EndFlight");
		animator.SetTrigger("ResetBird");
		flightIsEnabled = false;
        
		birdSpriteRenderer.transform.localScale = spriteStartSize;
		
		transform.position = startPosition;
		flightPauseEnabled = false;
		
		birdWasSentBack = false;

		numberTextRenderer.enabled = true;
		
		restBird = null;
		checkedFlightBirds.Clear();
		
		// Persistant birds keep their accumulated value here; only OnFullReset restores it for
		// them.
		if (birdType == BirdType.Normal)
		{
			SetValue(startValue);
		}
	}

	private void OnFullReset()
	{
		SetValue(startValue);
	}
	
	[ExecuteInEditMode]
	public void SetupBird(Staff s, StartLocation loc, int v, float nfd)
	{
		staff = s;

		BirdStartLocation = loc;
		birdValue = v;
		startValue = birdValue;
		startPosition = transform.position;
		
		nextFlightDelay = nfd;

		numberText.Text = birdValue.ToString();
		
		checkedFlightBirds.Clear();

		if (!numberTextRenderer)
		{
			numberTextRenderer = numberText.GetComponent<Renderer>();
		}

		numberTextRenderer.enabled = true;
		
		birdSpriteRenderer.sprite = basicBirdSprite;
		// Saved so OnStaffSetup can undo the failure slowdown applied through
		// ExtraSmoothStepNumber.
		startFlightSpeed = flightSpeed;
	}
	
	Animator animator;
	
	private void Awake()
	{
		collider = GetComponent<Collider2D>();
		numberTextRenderer = numberText.GetComponent<Renderer>();
		animator = birdSpriteRenderer.GetComponent<Animator>();
	}

	private void Start()
	{
		startPosition = transform.position;
		startValue = birdValue;
		
		// Copied once here, so later scaling by PauseBird can be undone back to this size.
		spriteStartSize = new Vector3(birdSpriteRenderer.transform.localScale.x, birdSpriteRenderer.transform.localScale.y, birdSpriteRenderer.transform.localScale.z);
    }

	/// <summary>
	/// In a tutorial level OnCallTutorial fires before the value changes. Example: value 3 with x =
	/// -2 shows 1, while x = 0 only redraws the text.
	/// </summary>
	public void AddValue(int x)
	{
		if (isTutorialLevel)
		{
			RunTutorial();
		}

		birdValue += x;
		
		numberText.Text = birdValue.ToString();
		
		if (x > 0)
		{
			SlightMoveUp();
		}
		else if (x < 0)
		{
			SlightMoveDown();
		}
	}

	/// <summary>
	/// Example: a value of 4 touched by a resting bird worth 2 becomes 8.
	/// </summary>
	public void MultiplyValue(int x)
	{
		birdValue *= x;
		numberText.Text = birdValue.ToString();
	}

	private void SetValue(int x)
	{
		birdValue = x;
		numberText.Text = birdValue.ToString();
	}
	
	// Called after each number, sends the flight bird flying
	public void MoveBird()
	{
		flightIsEnabled = true;
		StartCoroutine(MoveBirdRoutine());
	}

	/// <summary>
	/// The delay phase counts nextFlightDelay down only on unpaused frames, so pausing stretches
	/// the delay rather than skipping it, and a sent-back bird starts with zero wait. The flight
	/// phase then steps x by smoothDeltaTime times flightSpeed on each unpaused frame, about 3
	/// units per second at speed 3, until flightIsEnabled is cleared.
	/// </summary>
	IEnumerator MoveBirdRoutine()
	{
		float wait = 0f;
		
		// Gives the bird a delay before launching
		if (birdWasSentBack)
		{
			// When the bird is sent back, it doesn't need the buffer
		}
		else
		{
			wait = nextFlightDelay;
		}
		
		while (wait > 0)
		{
			// So it doesn't fly if the game is paused
			if (flightPauseEnabled)
			{
				yield return null;
			}
			else
			{
				wait -= Time.deltaTime * 1f;
				yield return null;
			}
		}

		// The x coordinate is kept in this local and written back each frame, so flight continues
		// from where the bird stood when the delay ended.
		float newX = transform.position.x;

		animator.SetTrigger("StartFlight");

		while (flightIsEnabled)
		{
			// So it doesn't fly if the game is paused
			if (flightPauseEnabled)
			{
				yield return null;
			}
			else
			{
				switch (flightDirection)
				{
					case FlightDirection.Left:
						newX -= Time.smoothDeltaTime * flightSpeed;
						transform.SetLocalX(newX);
						AddingDistance();
						break;
					case FlightDirection.Right:
						newX += Time.smoothDeltaTime * flightSpeed;
						transform.SetLocalX(newX);
						AddingDistance();
						break;
				}

                yield return null;
			}
		}

		if (!isMultiplyBird)
		{
			CalculatingDistance();
		}
	}
	
	/// <summary>
	/// Turns this bird into a multiply bird resting on b: it sets the pause flag and eases
	/// horizontally onto b's x while keeping its height. It also shrinks the sprite to
	/// marcatoSpriteSize, stores b as restBird and raises OnMultiplyRemoval.
	/// </summary>
	public void PauseBird(StaffBird b)
	{
		animator.SetTrigger("SetMarcato");

		flightPauseEnabled = true;
		
		StartCoroutine(transform.EaseOut(transform.position, new Vector3(b.transform.position.x, transform.position.y, transform.position.z), 2f, 0f));
		
		restBird = b;
		isMultiplyBird = true;
		
		StartCoroutine(birdSpriteRenderer.transform.EaseOutScale(spriteStartSize, marcatoSpriteSize, 1.5f, 0f));

		CalculatingDistance();
		MultiplyRemoval();
	}
	
	IEnumerator PauseBirdRoutine()
	{
		flightPauseEnabled = true;
		
		yield return null;
		
		flightPauseTime = 0.25f;
		
		while (flightPauseTime > 0)
		{
			flightPauseTime -= Time.deltaTime * 1f;
			yield return null;
		}
	}
	
	public void SendToPosition()
	{
		StartCoroutine(SendToStartRoutine());
	}
	
	/// <summary>
	/// Stops the current flight and teleports the bird to startPosition. The one-frame yield lets a
	/// running flight loop see flightIsEnabled as false and exit before a new loop starts, so two
	/// loops do not move the bird at once.
	/// </summary>
	IEnumerator SendToStartRoutine()
	{
		flightIsEnabled = false;
		transform.position = startPosition;
		animator.SetTrigger("EndFlight");
		
		CallSentBackDelegate();
		
		yield return null;
		
		flightIsEnabled = true;
		StartCoroutine(MoveBirdRoutine());
	}
	
	public void SendToPosition(float x)
	{
		StartCoroutine(SendToStartRoutine(x));
	}
	
	/// <summary>
	/// Same restart as the parameterless version, but it keeps y and z and sets only the local x.
	/// </summary>
	IEnumerator SendToStartRoutine(float x)
	{
		flightIsEnabled = false;
		animator.SetTrigger("EndFlight");

		transform.SetLocalX(x);
		
		CallSentBackDelegate();
		
		yield return null;
		
		flightIsEnabled = true;
		StartCoroutine(MoveBirdRoutine());
	}
	
	public void SendToPosition(Vector3 pos)
	{
		StartCoroutine(SendToStartRoutine(pos));
	}
	
	/// <summary>
	/// Same restart, placing the bird at pos.
	/// </summary>
	IEnumerator SendToStartRoutine(Vector3 pos)
	{
		flightIsEnabled = false;
		animator.SetTrigger("EndFlight");

		transform.position = pos;
		
		CallSentBackDelegate();
		
		yield return null;
		
		flightIsEnabled = true;
		StartCoroutine(MoveBirdRoutine());
	}

	private void SlightMoveUp()
	{

	}

	private void SlightMoveDown()
	{

	}

	IEnumerator MoveToNext()
	{
		transform.ExtraSmoothStep(transform.position, transform.position, 1f, 0f);
		transform.ExtraSmoothStep(transform.position, transform.position, 1f, 0f);

		while (true)
		{
			yield return null;
		}
	}

	private void AddingDistance()
	{
		distanceFlown += Time.smoothDeltaTime;
	}

	private void CalculatingDistance()
	{
		Debug.Log("Calculating bird flight distance", this.gameObject);
	}
	
	/// <summary>
	/// birdWasSentBack is set only when some listener is subscribed, so with no listener the
	/// restarted flight still waits nextFlightDelay.
	/// </summary>
	private void CallSentBackDelegate()
	{
		if (OnBirdSentBack != null)
		{
			birdWasSentBack = true;
			OnBirdSentBack(this);
		}
	}
	
	private void MultiplyRemoval()
	{
		if (OnMultiplyRemoval != null)
		{
			OnMultiplyRemoval();
		}
	}

    public static event BirdSentBackDelegate OnBirdSentBack;
	public static event MultiplyRemovalDelegate OnMultiplyRemoval;
	public static event CallTutorialDelegate OnCallTutorial;
    public delegate void BirdSentBackDelegate(FlightBird b);
	public delegate void MultiplyRemovalDelegate();
	public delegate void CallTutorialDelegate();

	private void ResetTriggers()
	{
		animator.ResetTrigger("StartFlight");
		animator.ResetTrigger("EndFlight");
		animator.ResetTrigger("SetMarcato");
		animator.ResetTrigger("ResetBird");
	}

	/// <summary>
	/// Eases flightSpeed from st to end along the smootherstep curve 6t^5 - 15t^4 + 10t^3. Progress
	/// grows by speed per second, so speed 1.5 finishes in about 0.67 s, and at the halfway point t
	/// is 0.5, giving the midpoint speed.
	/// </summary>
	public IEnumerator ExtraSmoothStepNumber(float st, float end, float speed, float startDelay)
	{
		float currentLerpTime = 0f;
		float lerpTime = 1f;
		float t = 0f;
		
		yield return new WaitForSeconds(startDelay);
		
		while (t < 1f)
		{
			currentLerpTime += Time.deltaTime * speed;
			if (currentLerpTime > lerpTime)
			{
				// Clamping makes t end at exactly 1, so flightSpeed lands on end and the loop
				// stops.
				currentLerpTime = lerpTime;
			}
			t = currentLerpTime / lerpTime;
			t = t * t * t * (t * (6f * t - 15f) + 10f); 

			flightSpeed = Mathf.Lerp(st, end, t);
			yield return null;
		}
	}

    /// <summary>
    /// Only the first call after staff setup acts, because OnStaffSetup is what clears isGarbled.
    /// The value becomes -1000 while the label shows a new random number from -10 to 10 each frame
    /// until flight stops, so the shown number does not match the value.
    /// </summary>
    public void GarbleBird()
	{
		if (!isGarbled)
		{
			isGarbled = true;
			birdValue = -1000;

			StartCoroutine(GarbleBirdRoutine());
		}
	}

	IEnumerator GarbleBirdRoutine()
	{
		while (flightIsEnabled)
		{
			int x = UnityEngine.Random.Range(-10, 11);
			numberText.Text = x.ToString();
			
			yield return null;
		}
	}

	private void RunTutorial()
	{
		if (OnCallTutorial != null)
		{
			OnCallTutorial();
		}
	}

	/// <summary>
	/// After one frame, holds flightSpeed at 0 for x seconds of unpaused time and then restores the
	/// speed it had before.
	/// </summary>
	public void TutorialPause(float x)
	{
		StartCoroutine(TutorialPauseRoutine(x));
	}

	IEnumerator TutorialPauseRoutine(float x)
	{
		yield return null;
		
		float wait = x;
		
		float normalFlightSpeed = flightSpeed;
		flightSpeed = 0f;
		
		while (wait > 0)
		{
			if (flightPauseEnabled)
			{
				yield return null;
			}
			else
			{
				wait -= Time.deltaTime * 1f;
				yield return null;
			}
		}
		
		flightSpeed = normalFlightSpeed;
	}
	
	/// <summary>
	/// Resumes only on entering BirdFlight, and a multiply bird stays frozen even then. Pausing
	/// applies only when the state moves from BirdFlight to Paused, and animator speed 0 freezes
	/// the animation along with the movement.
	/// </summary>
	private void OnPauseGame(GameStateManager.GameState ps, GameStateManager.GameState gs)
	{
		// Resume the bird
		if (gs == GameStateManager.GameState.BirdFlight)
		{
			if (!isMultiplyBird)
			{
				animator.speed = 1f;
				flightPauseEnabled = false;
			}
		}
		else if (gs == GameStateManager.GameState.Paused && ps == GameStateManager.GameState.BirdFlight)
		{
			animator.speed = 0f;
			flightPauseEnabled = true;
		}
	}
	
	/// <summary>
	/// Every bird except the failed one slows its animation to 0.7 and eases flightSpeed down to
	/// 0.1 over about 0.67 s.
	/// </summary>
	private void OnFailedLevel()
	{
		if (!isFailureBird)
		{
			animator.speed = 0.7f;
			StartCoroutine(ExtraSmoothStepNumber(flightSpeed, 0.1f, 1.5f, 0f));
		}
	}
	
	/// <summary>
	/// Every bird receives every nest success; only the matching bird glides to the nest, hides its
	/// number once it arrives, and ends its flight loop.
	/// </summary>
	private void OnSuccessfulBird(FlightBird b, BirdNest n)
	{
		// Get the bird that was successful
		if (this == b)
		{
			Debug.Log("Flight bird going to nest", this.gameObject);
			StartCoroutine(transform.ExtraSmoothStep(transform.position, n.transform.position, 1.0f, 0f, delegate ()
			{
				// After the bird has arrived
				numberTextRenderer.enabled = false;
			}));


			animator.SetTrigger("FlightSuccess");
			flightIsEnabled = false;
		}
	}
	
	/// <summary>
	/// Every bird clears birdIsEnabled on any failure. Only the failed bird is flagged, which stops
	/// OnFailedLevel from slowing it, and only that bird plays the failed animation.
	/// </summary>
	private void OnFailedBird(FlightBird b) 
	{
		birdIsEnabled = false;
		// Get the bird that has failed
		if (this == b)
		{
			Debug.Log("Flight bird failed. Resetting", this.gameObject);
			isFailureBird = true;
			animator.SetTrigger("FlightFailed");
			
			flightIsEnabled = false;
		}
	}

	private void OnSuccessfulFlight() 
	{

	}
	
	private void OnPostPuzzle()
	{
		isTutorialLevel = false;
	}
	
	/// <summary>
	/// Only the Basic tutorial freezes flight; OnEndTutorial reads the stored tutorialType to
	/// release it.
	/// </summary>
	private void OnRunTutorial(TutorialManager.TutorialType t)
	{
		tutorialType = t;
		
		switch (t)
		{
			case TutorialManager.TutorialType.Basic:
				flightPauseEnabled = true;
				break;
		}
	}
	
	private void OnEndTutorial()
	{
		switch (tutorialType)
		{
			case TutorialManager.TutorialType.Basic:
				flightPauseEnabled = false;
				break;
		}
	}
	
	private void OnTransitionOver()
	{
		animator.SetTrigger("ResetBird");
	}

	/// <summary>
	/// A multiply bird multiplies another bird it touches only if that bird is flying and not
	/// paused, so other resting birds are skipped. Example: a resting bird worth 2 and a passing
	/// bird worth 3 give 6.
	/// </summary>
	private void OnTriggerEnter2D(Collider2D col)
	{
		if (col.CompareTag("FlightBird"))
		{
			if (col.gameObject != this.gameObject)
			{
				if (isMultiplyBird)
				{
					FlightBird otherBird = col.GetComponent<FlightBird>();
				
					if (otherBird.flightIsEnabled && !otherBird.flightPauseEnabled)
					{
						otherBird.MultiplyValue(birdValue);
						StartCoroutine(PauseBirdRoutine());
					}
				}
			}
		}
	}
}
