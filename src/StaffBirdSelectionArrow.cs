/*
 * Makes a clickable up or down arrow that calls its parent StaffBird's manual up or down move when
 * released. The collider is on from staff setup until pre-flight, and ShowArrow and HideArrow
 * decide whether clicks count.
 */
using UnityEngine;

public class StaffBirdSelectionArrow : SPBehavior 
{
	public enum ArrowType
	{
		UpArrow,
		DownArrow
	}
	
	public ArrowType arrowType;
	
	private StaffBird staffBird;
	private Collider2D collider;
	
	private SpriteRenderer spriteRenderer;
	
	Color normalColor = Color.black;
	
	private Vector3 normalArrowSize;
	private Vector3 smallArrowSize;
	
	private bool arrowEnabled;

	private void OnEnable()
	{
		GameManager.OnStaffSetup += OnStaffSetup;
		GameManager.OnPreFlight += OnPreFlight;
	}

	private void OnDisable()
	{
		GameManager.OnStaffSetup -= OnStaffSetup;
		GameManager.OnPreFlight -= OnPreFlight;
	}

	/// <summary>
	/// Turns the collider on but not arrowEnabled, so clicks do nothing until ShowArrow is called.
	/// </summary>
	private void OnStaffSetup()
	{
		collider.enabled = true;
	}

	private void OnPreFlight()
	{
		collider.enabled = false;
	}
	
	private void Awake()
	{
		collider = GetComponent<Collider2D>();
		spriteRenderer = GetComponent<SpriteRenderer>();
		staffBird = GetComponentInParent<StaffBird>();
	}
	
	private void Start()
	{
		collider.enabled = false;
		normalArrowSize = transform.localScale;
		smallArrowSize = transform.localScale * 0.75f;
	}
	
	public void ShowArrow()
	{
		spriteRenderer.enabled = true;
		collider.enabled = true;
		arrowEnabled = true;
	}
	
	public void HideArrow()
	{
		spriteRenderer.enabled = false;
		collider.enabled = false;
		arrowEnabled = false;
	}

	/// <summary>
	/// A press shrinks the arrow to 75 percent of its size, and the release restores full size
	/// after triggering the move.
	/// </summary>
	private void OnMouseDown()
	{
        if (arrowEnabled)
		{
			transform.localScale = smallArrowSize;
		}
	}

	private void OnMouseUp()
	{
		if (arrowEnabled)
		{
			switch (arrowType)
			{
				case ArrowType.UpArrow:
					staffBird.ManualMoveBirdUp();
					break;
				case ArrowType.DownArrow:
					staffBird.ManualMoveBirdDown();
					break;
			}
			
			transform.localScale = normalArrowSize;
		}
	}
}
