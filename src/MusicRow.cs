/*
 * Represents one line or space of a staff and tracks which staff birds currently sit on it. Birds
 * register with AddBirdToRow and RemoveBirdFromRow. CanPlaceOnRow reports the row as blocked while
 * it holds a SoleLine bird. After a bird moves, PostRowCheck moves the other non-SoleLine birds on
 * the row to another placeable row of their staff, searching in the direction of travel first. The
 * row can also flash its line sprite in a colour and show a flat or sharp symbol.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class MusicRow : SPBehavior 
{
	private Staff staff;
	
	public Staff.NoteValue noteValue;
	
	public Staff.NoteSound noteSound;

	public SpriteRenderer lineSprite;
	
	/// <summary>
	/// Kept in step by the Add and Remove calls; PostRowCheck and CanPlaceOnRow read only this
	/// list.
	/// </summary>
	private List <StaffBird> birdsOnRow = new List <StaffBird> ();
	
	/// <summary>
	/// When false, a flash fades the line back to transparent instead of black.
	/// </summary>
	public bool visibleLine = false;
	
	public Sprite flatSprite;
	
	public Sprite sharpSprite;
	
	public SpriteRenderer signatureSymbol;

	private Color normalColor = Color.black;

	/// <summary>
	/// Set before the coroutine starts and cleared when it ends, so LineFlashError ignores requests
	/// while a flash runs.
	/// </summary>
	private bool isFlashing = false;
	
	public List <StaffBird> BirdsOnRow
	{
		get { return birdsOnRow; }
        set { birdsOnRow = value; }
	}
	
	private void Awake ()
	{
		staff = GetComponentInParent <Staff> ();
	}
	
	public void SetLineArt (Sprite s)
	{
		lineSprite.sprite = s;
	}

	/// <summary>
	/// One SoleLine bird is enough to block the row. An empty row, or one holding only other bird
	/// types, is placeable.
	/// </summary>
	public bool CanPlaceOnRow ()
	{
		bool placeableRow = true;
		
		for (int i = 0; i < birdsOnRow.Count; i++)
		{
			if (birdsOnRow [i].birdType == StaffBird.BirdType.SoleLine)
			{
				placeableRow = false;
				break;
			}
			
			if (!placeableRow)
			{
				break;
			}
		}
		
		return placeableRow;
	}

	public void ClearBirdRowList ()
	{
		birdsOnRow.Clear ();
	}

	public void AddBirdToRow (StaffBird b)
	{
		birdsOnRow.Add (b);
	}

	public void RemoveBirdFromRow (StaffBird b)
	{
		birdsOnRow.Remove (b);
	}

	/// <summary>
	/// Runs after bird b has moved in direction dir. Each non-SoleLine bird on this row is moved
	/// away: in the staff's edge case it is stepped with MoveBirdDown or MoveBirdUp, and otherwise
	/// it goes to the nearest placeable row found by scanning indices. Birds reported as IsInBucket
	/// are not moved.
	/// </summary>
	public void PostRowCheck (StaffBird.MovementDirection dir, StaffBird b)
	{
		// A row holding one bird or none has nothing to resolve.
		if (birdsOnRow.Count > 1)
		{
			switch (dir)
			{
				case StaffBird.MovementDirection.Up:
					
					for (int i = 0; i < birdsOnRow.Count; i++)
					{
						if (birdsOnRow [i].birdType != StaffBird.BirdType.SoleLine)
						{
							// Both birds are on the highest row index, so there is nothing above
							// and the other bird steps down instead.
							if (b.currentStaffLocation == b.staff.musicRows.Count - 1 && birdsOnRow [i].currentStaffLocation == b.staff.musicRows.Count - 1)
							{
								if (!birdsOnRow [i].IsInBucket)
								{
									birdsOnRow [i].MoveBirdDown ();
								}
							}
							else
							{
								MusicRow newSwapRow = birdsOnRow [i].MusicRow;
								
								bool canSwap = false;
								
								bool breakOut = false;
								
								// Scans upward from the row just above the bird. On a 9-row staff
								// a bird at index 4 checks 5, 6, 7 and 8 and takes the first row
								// that CanPlaceOnRow accepts.
								for (int n = birdsOnRow [i].currentStaffLocation + 1; n < birdsOnRow [i].staff.musicRows.Count; n++)
								{
									if (birdsOnRow [i].staff.musicRows [n].CanPlaceOnRow ())
									{
										newSwapRow = birdsOnRow [i].staff.musicRows [n];
										
										birdsOnRow [i].currentStaffLocation = n;
										
										canSwap = true;
										
										breakOut = true;
										break;
									}
									
									if (breakOut)
									{
										break;
									}
								}
								
								if (canSwap)
								{
									if (!birdsOnRow [i].IsInBucket)
									{
										birdsOnRow [i].MoveToRow (newSwapRow, true);
									}
								}
								else
								{
									// With no free row above, the search reverses. Treble scans
									// from the current index down to 1, because f > 0 stops before
									// row 0. Bass stops at 3, because j > 2 excludes rows 0 to 2.
									switch (birdsOnRow [i].staff.staffType)
									{
										case Staff.StaffType.Treble:
											// The scan starts at the bird's own index, so its
											// current row counts when CanPlaceOnRow accepts it.
											for (int f = birdsOnRow [i].currentStaffLocation; f > 0; f--)
											{
												if (birdsOnRow [i].staff.musicRows [f].CanPlaceOnRow ())
												{
													newSwapRow = birdsOnRow [i].staff.musicRows [f];
													
													birdsOnRow [i].currentStaffLocation = f;
													
													canSwap = true;
													
													breakOut = true;
													break;
												}
												
												if (breakOut)
												{
													break;
												}
											}
											
											if (canSwap && !birdsOnRow [i].IsInBucket)
											{
												birdsOnRow [i].MoveToRow (newSwapRow, true);
											}
										break;
											
										case Staff.StaffType.Bass:
											for (int j = birdsOnRow [i].currentStaffLocation; j > 2; j--)
											{
												if (birdsOnRow [i].staff.musicRows [j].CanPlaceOnRow ())
												{
													newSwapRow = birdsOnRow [i].staff.musicRows [j];
													
													birdsOnRow [i].currentStaffLocation = j;
													
													canSwap = true;
													
													breakOut = true;
													break;
												}
												
												if (breakOut)
												{
													break;
												}
											}
											
											if (canSwap && !birdsOnRow [i].IsInBucket)
											{
												birdsOnRow [i].MoveToRow (newSwapRow, true);
											}
										break;
									}
								}
							}
						}
					}
				break;
				
				case StaffBird.MovementDirection.Down:
					for (int i = 0; i < birdsOnRow.Count; i++)
					{
						if (birdsOnRow [i].birdType != StaffBird.BirdType.SoleLine)
						{
							switch (b.staff.staffType)
							{
								case Staff.StaffType.Treble:
									// On treble, index 0 is the lowest row, so a bird that would
									// be pushed below it steps up instead.
									if (b.currentStaffLocation == 0 && birdsOnRow [i].currentStaffLocation == 0)
									{
										if (!birdsOnRow [i].IsInBucket)
										{
											birdsOnRow [i].MoveBirdUp ();
										}
									}
									else
									{
										MusicRow newSwapRow = birdsOnRow [i].MusicRow;
										
										bool canSwap = false;
										
										bool breakOut = false;
										
										// The downward scan includes the current row and runs to
										// 0. A treble bird at 3, with rows 3 and 2 blocked by
										// SoleLine birds and row 1 free, moves to row 1.
										for (int n = birdsOnRow [i].currentStaffLocation; n > -1; n--)
										{
											if (birdsOnRow [i].staff.musicRows [n].CanPlaceOnRow ())
											{
												newSwapRow = birdsOnRow [i].staff.musicRows [n];
												
												birdsOnRow [i].currentStaffLocation = n;
												
												canSwap = true;
												
												breakOut = true;
												break;
											}
											
											if (breakOut)
											{
												break;
											}
										}
										
										if (canSwap)
										{
											if (!birdsOnRow [i].IsInBucket)
											{
												birdsOnRow [i].MoveToRow (newSwapRow, true);
											}
										}
										else
										{
											// Only when nothing at or below the bird is free does
											// it scan upward from the next row to the top.
											for (int n = birdsOnRow [i].currentStaffLocation + 1; n < birdsOnRow [i].staff.musicRows.Count; n++)
											{
												if (birdsOnRow [i].staff.musicRows [n].CanPlaceOnRow ())
												{
													newSwapRow = birdsOnRow [i].staff.musicRows [n];
													
													birdsOnRow [i].currentStaffLocation = n;
													
													canSwap = true;
													
													breakOut = true;
													break;
												}
												
												if (breakOut)
												{
													break;
												}
											}
											
											if (canSwap && !birdsOnRow [i].IsInBucket)
											{
												birdsOnRow [i].MoveToRow (newSwapRow, true);
											}
										}
									}
								break;
									
								case Staff.StaffType.Bass:
									// On bass the edge check uses index 2 as the lowest row, while
									// the following scans still reach index 0.
									if (b.currentStaffLocation == 2 && birdsOnRow [i].currentStaffLocation == 2)
									{
										if (!birdsOnRow [i].IsInBucket)
										{
											birdsOnRow [i].MoveBirdUp ();
										}
									}
									else
									{
										MusicRow newSwapRow = birdsOnRow [i].MusicRow;
										
										bool canSwap = false;
										
										bool breakOut = false;
										
										for (int n = birdsOnRow [i].currentStaffLocation; n > -1; n--)
										{
											if (birdsOnRow [i].staff.musicRows [n].CanPlaceOnRow ())
											{
												newSwapRow = birdsOnRow [i].staff.musicRows [n];
												
												birdsOnRow [i].currentStaffLocation = n;
												
												canSwap = true;
												
												breakOut = true;
												break;
											}
											
											if (breakOut)
											{
												break;
											}
										}
										
										if (canSwap)
										{
											if (!birdsOnRow [i].IsInBucket)
											{
												birdsOnRow [i].MoveToRow (newSwapRow, true);
											}
										}
										else
										{
											for (int n = birdsOnRow [i].currentStaffLocation + 1; n < birdsOnRow [i].staff.musicRows.Count; n++)
											{
												if (birdsOnRow [i].staff.musicRows [n].CanPlaceOnRow ())
												{
													newSwapRow = birdsOnRow [i].staff.musicRows [n];
													
													birdsOnRow [i].currentStaffLocation = n;
													
													canSwap = true;
													
													breakOut = true;
													break;
												}
												
												if (breakOut)
												{
													break;
												}
											}
											
											if (canSwap && !birdsOnRow [i].IsInBucket)
											{
												birdsOnRow [i].MoveToRow (newSwapRow, true);
											}
										}
									}
								break;
							}
						}
					}
				break;
			}
		}
	}

	/// <summary>
	/// Starts a flash only when none is running, so repeated calls during a flash are dropped.
	/// </summary>
	public void LineFlashError (Color c)
	{
		if (!isFlashing)
		{
			isFlashing = true;

			StartCoroutine (FlashRow (c));
		}
	}
	
	private IEnumerator FlashRow (Color c)
	{
		isFlashing = true;
		
		float t = 0f;
		
		Color targetColor = Color.black;

		// A hidden line is enabled for the flash and fades to clear; it stays enabled after the
		// flash.
		if (!visibleLine)
		{
			targetColor = Color.clear;

			lineSprite.enabled = true;
		}
		
		while (t < 1f)
		{
			// t rises by deltaTime each frame, so the fade from c to the target lasts about one
			// second; at t 0.5 the colour is halfway.
			t += Time.deltaTime * 1f;
			
			lineSprite.color = Color.Lerp (c, targetColor, t);
			
			yield return null;
		}
		
		// Sets the exact target, since the last Lerp step may stop just short of it.
		lineSprite.color = targetColor;
		
		isFlashing = false;
	}
	
	/// <summary>
	/// Both symbol setters swap the sprite and show the renderer; ClearSymbol only hides it and
	/// keeps the sprite.
	/// </summary>
	public void SetFlatSymbol ()
	{
		signatureSymbol.sprite = flatSprite;
		signatureSymbol.enabled = true;
	}

	public void SetSharpSymbol ()
	{
		signatureSymbol.sprite = sharpSprite;
		signatureSymbol.enabled = true;
	}

	public void ClearSymbol ()
	{
		signatureSymbol.enabled = false;
	}

}
