/*
 * Clickable arrow on the settings screen that maps a mouse press to the settings manager's
 * previous or next tint or colour, chosen by whichArrow. Its collider is off after Awake, and
 * EnableArrow and DisableArrow toggle the sprite and collider together.
 */
using UnityEngine;

public class SettingsArrow : SPBehavior 
{
	SpriteRenderer spriteRenderer;
	public SettingsManager settingsManager;

	public enum WhichArrow{Nada, ArrowZero, ArrowOne, ArrowTwo, ArrowThree, Button};
	public WhichArrow whichArrow;

	Collider2D collider;

	void Awake()
	{
		spriteRenderer = GetComponent<SpriteRenderer>();
		collider = GetComponent<Collider2D>();
		collider.enabled = false;
	}

	Vector3 arrowNormal;
	Vector3 arrowSmall;

	/// <summary>
	/// Captures the scale set in the scene; arrowSmall is 95 percent of it, and mouse-up restores
	/// arrowNormal.
	/// </summary>
	void Start()
	{
		arrowNormal = transform.localScale;
		arrowSmall = arrowNormal * .95f;
	}

	public void EnableArrow()
	{
		spriteRenderer.enabled = true;
		collider.enabled = true;
	}

	public void DisableArrow()
	{
		spriteRenderer.enabled = false;
		collider.enabled = false;
	}

	void OnMouseDown()
	{
		switch(whichArrow)
		{
		case WhichArrow.ArrowZero:
			settingsManager.PreviousTint();
			break;
		case WhichArrow.ArrowOne:
			settingsManager.NextTint();
			break;
		case WhichArrow.ArrowTwo:
			settingsManager.PreviousColor();
			break;
		case WhichArrow.ArrowThree:
			settingsManager.NextColor();
			break;
		// Nada and Button fall through to here and do nothing.
		default:
			return;
		}
		
	}

	void OnMouseUp()
	{
		transform.localScale = arrowNormal;
	}
}
