/*
 * Holds a target value or a range on one staff and judges each flight bird that enters its trigger
 * collider. SetupNest sets the type, the values, the label layout and a random sprite. GameManager
 * events switch whether the nest reacts, reset its values and record tutorial state. When a bird
 * from the same staff arrives, CheckBirdValue compares the bird's value with the nest and raises
 * the static OnSuccessfulBird or OnFailedBird events, which every nest shares. A failure disables
 * the collider until OnResetLevel turns it back on.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class BirdNest : SPBehavior 
{
	public BirdNestType birdNestType;
	public NestLocation nestLocation;
	
	public Staff staff;

	public TypogenicText nestText;
		private Renderer nestTextRenderer;

	public SpriteRenderer nestSprite;
	
	private Collider2D collider; 
	
	[SerializeField] private int nestValue; // Used for Normal and Growing
	/// <summary>
	/// Captured by SetupNest so that OnResetLevel can restore Normal and Growing nests, since a
	/// Growing nest raises nestValue during play.
	/// </summary>
	private int nestStartValue;
	
	private int bottomValue; // Used for Inbetween
	private int startBottomValue;
	
	
	private int topValue; // Used for Inbetween
	private int startTopValue;
	
	private Color normalColor = Color.black;
	
	private bool nestActive = false;
	
	private bool isTutorialLevel;
	private TutorialManager.TutorialType tutorialType;
	
	public List<Sprite> nestSpriteList = new List<Sprite>(); 

	/// <summary>
	/// Setting this property also redraws the label; writing nestValue directly, as SetupNest does,
	/// leaves the text alone.
	/// </summary>
	public int NestValue
	{
		get { return nestValue; }
		set
		{
			nestValue = value;
			
			nestText.Text = nestValue.ToString ();
		}
	}

	public int BottomValue
	{
		get { return bottomValue; }
		// Keeps the range ordered by pushing the top up. With top 5, setting bottom to 5 makes top
		// 6. When top is already 99 it is left as it is, so setting bottom to 99 gives the label
		// 99-99.
		set
		{
			bottomValue = value;
			
			// If the bottom value equals or goes higher than the top value (the top value can't equal zero as this is the default start), increase the top value.
			if (bottomValue >= topValue && topValue < 99)
			{
				topValue = bottomValue + 1;
			}
			
			nestText.Text = bottomValue.ToString () + "-" + topValue.ToString ();
		}
	}

	public int TopValue
	{
		get { return topValue; }
		// Keeps the range ordered by pulling the bottom down. With bottom 7, setting top to 4
		// makes bottom 3. A bottom of 0 is never adjusted.
		set
		{
			topValue = value;
			
			// If the bottom value is higher than the top value (the bottom value shouldn't equal zero as this is the default start), increase the bottom value.
			if (bottomValue > topValue && bottomValue > 0)
			{
				bottomValue = topValue - 1;
			}
			
			nestText.Text = bottomValue.ToString () + "-" + topValue.ToString ();
		}
	}
	
	
	public NestLocation Location
	{
		get { return nestLocation; }
		// Each location copies the world position of one staff anchor: TopLeft uses
		// nestStartPosition[0], TopRight [1], BottomLeft [2] and BottomRight [3]. The staff must
		// be assigned before this setter runs.
		set
		{
			nestLocation = value;
			
			switch (nestLocation)
			{
				case NestLocation.TopLeft:
					transform.position = new Vector3 (staff.nestStartPosition[0].transform.position.x, staff.nestStartPosition[0].transform.position.y, staff.nestStartPosition[0].transform.position.z);
				break;
				
				case NestLocation.TopRight:
					transform.position = new Vector3 (staff.nestStartPosition[1].transform.position.x, staff.nestStartPosition[1].transform.position.y, staff.nestStartPosition[1].transform.position.z);
				break;
				
				case NestLocation.BottomLeft:
					transform.position = new Vector3 (staff.nestStartPosition[2].transform.position.x, staff.nestStartPosition[2].transform.position.y, staff.nestStartPosition[2].transform.position.z);
				break;
				
				case NestLocation.BottomRight:
					transform.position = new Vector3 (staff.nestStartPosition[3].transform.position.x, staff.nestStartPosition[3].transform.position.y, staff.nestStartPosition[3].transform.position.z);
				break;
			}
		}
	}
	
	
	public BirdNestType NestType
	{
		get { return birdNestType; }
		set { birdNestType = value; }
	}
	
	
	public enum BirdNestType
	{
		Normal,
		Growing,
		Inbetween
	}
	
	public enum NestLocation
	{
		TopRight,
		TopLeft,
		BottomRight,
		BottomLeft
	}
	
	
	/// <summary>
	/// Subscribing here and unsubscribing in OnDisable means a disabled nest receives no
	/// GameManager events.
	/// </summary>
	void OnEnable() 
	{ 
		GameManager.OnSetTutorial +=OnSetTutorial;
		GameManager.OnStaffSetup +=OnStaffSetup;
		GameManager.OnResetLevel +=OnResetLevel;
		GameManager.OnPreBackToLevelSelect +=OnPreBackToLevelSelect;
	}

	void OnDisable() 
	{ 
		GameManager.OnSetTutorial -=OnSetTutorial;
		GameManager.OnStaffSetup -=OnStaffSetup;
		GameManager.OnResetLevel -=OnResetLevel;
		GameManager.OnPreBackToLevelSelect -=OnPreBackToLevelSelect;
	}

	private void OnStaffSetup()
	{
		nestActive = true;
	}
	
	private void OnResetLevel()
	{
		// Make sure the collider is enabled again so the bird that hits it can increment the numbers.
		collider.enabled = true;

		switch (birdNestType)
		{
			case BirdNestType.Normal:
				// Reset nest value.
				nestValue = nestStartValue;
				nestText.Text = nestValue.ToString ();
			break;
			
			case BirdNestType.Growing:
				nestValue = nestStartValue;
				nestText.Text = nestValue.ToString ();
			break;
			
			case BirdNestType.Inbetween:
				// For Inbetween nests the current bounds are recorded as the start bounds, not
				// restored from them, and only the label is redrawn.
				startBottomValue = bottomValue;
				startTopValue = topValue;
				
				nestText.Text = bottomValue.ToString () + "-" + topValue.ToString ();
			break;
		}
	}
	
	private void OnPreBackToLevelSelect()
	{
		nestActive = false;
	}
	
	private void OnSetTutorial(TutorialManager.TutorialType t)
	{
		isTutorialLevel = true;
		tutorialType = t;
	}
	
	
	/// EVENT HANDLERS
	public delegate void SuccessfulBirdDelegate (FlightBird b, BirdNest n); // Flight bird & birdnest.
	public delegate void FailedBirdDelegate (FlightBird b); // Flight bird.



	/// <summary>
	/// Static, so subscribers hear from every nest and tell them apart by the BirdNest argument.
	/// </summary>
	public static event SuccessfulBirdDelegate OnSuccessfulBird;
	public static event FailedBirdDelegate OnFailedBird;
	
	
	private void Awake () 
	{
		collider = GetComponent <Collider2D> ();
		// Forced to a trigger so that birds pass through it and OnTriggerEnter2D fires instead of
		// a collision response.
		collider.isTrigger = true;
		
		nestTextRenderer = nestText.GetComponent<Renderer> ();
	}
	
	// Use this for initialization
	void Start () 
	{
		
	}
	
	[ExecuteInEditMode]
	public void SetupNest (Staff s, BirdNestType bt, NestLocation loc, int val, int bv, int tv) 
	{
		staff = s;
		
		birdNestType = bt;
		
		// Writes the fields and not the BottomValue or TopValue setters, so the range is not
		// adjusted here; the caller supplies an ordered pair.
		nestValue = val;
		bottomValue = bv;
		topValue = tv;
		
		nestActive = true;
		
		switch (birdNestType)
		{
			case BirdNestType.Normal:
				
				nestText.Alignment = TTextAlignment.Center;
				
				// Single-number labels are centred at local x 0, while the Inbetween case shifts
				// its label to x 0.38 and aligns it right to fit the bottom-top text.
				nestText.transform.SetLocalX (0);

				nestStartValue = nestValue;
				
				nestText.Text = nestValue.ToString ();
			break;
			
			case BirdNestType.Growing:
				
				nestText.Alignment = TTextAlignment.Center;
				
				nestText.transform.SetLocalX (0);
				
				nestStartValue = nestValue;
				
				nestText.Text = nestValue.ToString ();
			break;
			
			case BirdNestType.Inbetween:
				
				nestText.transform.SetLocalX (0.38f);
				
				nestText.Alignment = TTextAlignment.Right;
				
				startBottomValue = bottomValue;
				startTopValue = topValue;
				
				nestText.Text = bottomValue.ToString () + "-" + topValue.ToString ();
			break;
		}

		// Only the field is set; unlike the Location setter, this does not move the transform to a
		// staff anchor.
		nestLocation = loc;

		// Fetches the renderer again if the reference cached in Awake is missing.
		if (!nestTextRenderer)
		{
			nestTextRenderer = nestText.GetComponent <Renderer> ();
		}

		nestTextRenderer.enabled = true;

		// Random.Range with int arguments excludes its maximum, so any index of the list can be
		// chosen.
		nestSprite.sprite = nestSpriteList[UnityEngine.Random.Range (0, nestSpriteList.Count)];
	}

	private void OnTriggerEnter2D(Collider2D c)
	{
		// nestActive is set by SetupNest and OnStaffSetup and cleared by OnPreBackToLevelSelect,
		// so birds are ignored while leaving for level select.
		if (c.CompareTag("FlightBird") && nestActive)
		{
			Debug.Log ("Flight bird has entered nest. Checking bird.", gameObject);

			CheckBirdValue (c.GetComponent <FlightBird> ());
		}
	}
	
	private void CheckBirdValue (FlightBird b)
	{
		// Birds that belong to another staff pass through without success or failure.
		if (b.Staff == this.staff)
		{
			switch (birdNestType)
			{
				case BirdNestType.Normal:
					if (b.BirdValue == nestValue)
					{
						Debug.LogWarning ("Bird value: " + b.BirdValue + ". Nest Value: " + nestValue + " **SUCCESS**", gameObject);
						
						if (OnSuccessfulBird != null)
						{
							OnSuccessfulBird (b, this);


						}
					}
					else
					{
						Debug.LogWarning ("Bird value: " + b.BirdValue + ". Nest Value: " + nestValue + " **FAILURE**", gameObject);
						
						// A failure is reported only when the bird is enabled and someone is
						// subscribed; the collider is then disabled, so later birds are not judged
						// until the level resets.
						if (OnFailedBird != null && b.BirdIsEnabled)
						{
							OnFailedBird (b);

							collider.enabled = false;
						}
					}
				break;
				
				case BirdNestType.Growing:
					// A success here also raises the target by the bird's value. With a nest of 4
					// and a bird of 4, the new target is 8, so the next bird must be 8.
					if (b.BirdValue == nestValue)
					{
						Debug.LogWarning ("Bird value: " + b.BirdValue + ". Nest Value: " + nestValue + " **SUCCESS**", gameObject);
						
						if (OnSuccessfulBird != null)
						{
							OnSuccessfulBird (b, this);
						}

						if (birdNestType == BirdNestType.Growing)
						{
							// Increase nest value by the bird's value.
							nestValue += b.BirdValue;

							nestText.Text = nestValue.ToString ();
						}
					}
					else
					{
						Debug.LogWarning ("Bird value: " + b.BirdValue + ". Nest Value: " + nestValue + " **FAILURE**", gameObject);
						
						if (OnFailedBird != null && b.BirdIsEnabled)
						{
							OnFailedBird (b);
							collider.enabled = false;
						}
					}
				break;
				
				case BirdNestType.Inbetween:
					// The decision uses the Between extension on the bird's value with the current
					// bounds.
					if (b.BirdValue.Between (bottomValue, topValue))
					{
						Debug.LogWarning ("Bird value: " + b.BirdValue + ". Nest Range: " + bottomValue + " - " + topValue + " ||  **SUCCESS**", gameObject);

						if (OnSuccessfulBird != null)
						{
							OnSuccessfulBird (b, this);


						}
					}
					else
					{
						Debug.LogWarning ("Bird value: " + b.BirdValue + ". Nest Value: " + nestValue + " **FAILURE**", gameObject);
						
						if (OnFailedBird != null && b.BirdIsEnabled)
						{
							OnFailedBird (b);

							collider.enabled = false;
						}
					}
				break;
			}
		}
	}
	
	private void RunTutorial ()
	{

	}
	

}
