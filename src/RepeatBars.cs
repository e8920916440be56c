/*
 * Turns flight birds back when they cross a staff's right repeat bar. Each frame Update casts one
 * ray up and one ray down from the right bar. A FlightBird that is hit, belongs to the same staff,
 * is flying right and has not been handled yet is recorded and sent back through SendToPosition.
 * The handled list is cleared on staff setup and on level reset, so each bird repeats at most once
 * per run.
 */
using UnityEngine;
using System.Collections.Generic;

public class RepeatBars : SPBehavior 
{
	public RepeatBarsType repeatBarType;
	
	public Staff staff;
	
	public SpriteRenderer leftBar;

	public SpriteRenderer rightBar;

	/// <summary>
	/// The rays reach 5 units above and below the right bar.
	/// </summary>
	private float distanceCheckUp = 5f;

	private float distanceCheckDown = 5f;

	/// <summary>
	/// Each ray starts this far off the bar's centre, 0.25 units up or down.
	/// </summary>
	private float rayStartBuffer = 0.25f;
	
	private float leftBarXPosition = -1.5f;

	private float rightBarXPosition = 1.5f;

	/// <summary>
	/// Stops a bird that stays in a ray over several frames from being sent back again on every
	/// frame.
	/// </summary>
	public List <FlightBird> checkedFlightBirds = new List <FlightBird> ();
	
	public enum RepeatBarsType
	{
		Single,
		Double
	}
	
	/// <summary>
	/// A Single bar hides the left bar sprite; a Double bar shows it.
	/// </summary>
	public RepeatBarsType BarType
	{
		get { return repeatBarType; }
		set
		{
			repeatBarType = value;
			
			switch (repeatBarType)
			{
				case RepeatBarsType.Single:
					leftBar.enabled = false;
				break;
				
				case RepeatBarsType.Double:
					leftBar.enabled = true;
				break;
			}
		}
	}

	public float LeftBarXPosition
	{
		get { return leftBarXPosition; }
		set
		{
			leftBarXPosition = value;
			
			leftBar.transform.SetLocalX (leftBarXPosition);
		}
	}

	public float RightBarXPosition
	{
		get { return rightBarXPosition; }
		set
		{
			rightBarXPosition = value;
			
			rightBar.transform.SetLocalX (rightBarXPosition);
		}
	}

	void OnEnable() 
	{ 
		GameManager.OnResetLevel +=OnResetLevel;
		GameManager.OnStaffSetup +=OnStaffSetup;
	}

	void OnDisable() 
	{ 
		GameManager.OnResetLevel -=OnResetLevel;
		GameManager.OnStaffSetup -=OnStaffSetup;
	}

	private void OnStaffSetup()
	{
		ResetRepeatBars ();
	}

	private void OnResetLevel()
	{
		ResetRepeatBars ();
	}
	
	/// <summary>
	/// Writes the fields directly and repeats what the setters do, positioning both bars and
	/// setting the left bar's visibility.
	/// </summary>
	public void SetupRepeatBars (Staff s, RepeatBarsType type, float lp, float rp) 
	{
		staff = s;
		
		repeatBarType = type;
		
		leftBarXPosition = lp;
		rightBarXPosition = rp;

		leftBar.transform.SetLocalX (lp);
		rightBar.transform.SetLocalX (rp);
		
		switch (repeatBarType)
		{
			case RepeatBarsType.Single:
				leftBar.enabled = false;
				break;
				
			case RepeatBarsType.Double:
				leftBar.enabled = true;
				break;
		}
	}
	
	
	private void CheckBirdRaycast ()
	{
		// Physics2D.Raycast returns only the first collider along a ray, so a bird behind another
		// collider is not seen.
		RaycastHit2D hitUp = Physics2D.Raycast (new Vector3 (rightBar.transform.position.x, rightBar.transform.position.y + rayStartBuffer, rightBar.transform.position.z), Vector2.up, distanceCheckUp);
		RaycastHit2D hitDown = Physics2D.Raycast (new Vector3 (rightBar.transform.position.x, rightBar.transform.position.y - rayStartBuffer, rightBar.transform.position.z), Vector2.down, distanceCheckDown);
		
		if (hitUp.collider != null)
		{
			if (hitUp.collider.CompareTag ("FlightBird"))
			{
				CheckBird (hitUp.collider.GetComponent <FlightBird> ());
			}
		}
		
		if (hitDown.collider != null)
		{
			if (hitDown.collider.CompareTag ("FlightBird"))
			{
				CheckBird (hitDown.collider.GetComponent <FlightBird> ());
			}
		}
	}
	
	/// <summary>
	/// Birds from other staffs, birds flying left and birds already handled are ignored.
	/// </summary>
	private void CheckBird (FlightBird b)
	{
		if (b.Staff == this.staff)
		{
			if (b.BirdFlightDirection == FlightBird.FlightDirection.Right &&
				!checkedFlightBirds.Contains (b))
			{
				checkedFlightBirds.Add (b);

				ManageRepeatAction (b);
			}
		}
	}

	/// <summary>
	/// A Single bar calls SendToPosition with no argument, while a Double bar passes the left bar's
	/// world x.
	/// </summary>
	private void ManageRepeatAction (FlightBird b)
	{
		switch (repeatBarType)
		{
			case RepeatBarsType.Single:
				b.SendToPosition ();
			break;
			
			case RepeatBarsType.Double:
				b.SendToPosition (leftBar.transform.position.x);
			break;
		}
	}

	/// <summary>
	/// Draws the same two rays as CheckBirdRaycast, the upward ray in yellow and the downward ray
	/// in blue.
	/// </summary>
	private void OnDrawGizmos() 
	{
		Gizmos.color = Color.yellow;
		
		Gizmos.DrawRay (new Vector3 (rightBar.transform.position.x, rightBar.transform.position.y + rayStartBuffer, rightBar.transform.position.z), Vector3.up * distanceCheckUp);
		Gizmos.color = Color.blue;

		Gizmos.DrawRay (new Vector3 (rightBar.transform.position.x, rightBar.transform.position.y - rayStartBuffer, rightBar.transform.position.z), Vector3.down * distanceCheckDown);
		
	}
	
	private void ResetRepeatBars ()
	{
		checkedFlightBirds.Clear ();
	}
	
	private void Update () 
	{
		CheckBirdRaycast ();
	}
}
