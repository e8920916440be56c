/*
 * Switches the hardware cursor between a visible mouse mode and a hidden, locked keyboard mode in
 * response to menu and game events. During level select and staff setup, MouseCheckRoutine watches
 * for a non-mouse key press and hides the cursor. LookingForMouseRoutine then waits for horizontal
 * mouse motion, raises OnMouseHasMoved and shows the cursor again. DisableNoListening hides the
 * cursor and clears the flags, which ends both loops on their next frame and keeps the cursor
 * hidden until an enable event. The static MouseCursorIsEnabled mirrors the instance flag for
 * other code.
 */
using UnityEngine;
using System.Collections;

public class MouseCursor : SPBehavior
{
	public static bool MouseCursorIsEnabled = false;

	public delegate void MouseHasMovedDelegate();
	public static event MouseHasMovedDelegate OnMouseHasMoved;

	bool mouseIsEnabled = false;
	bool isLookingForMouse = false;
	/// <summary>
	/// mouseChecking and isLookingForMouse are the loop conditions of the two routines;
	/// showMouseAfter decides whether the cursor comes back when the search ends.
	/// </summary>
	bool mouseChecking = false;
	bool showMouseAfter = false;

	/// <summary>
	/// Set from outside while a bird is dragged, so key presses during a drag don't hide the
	/// cursor.
	/// </summary>
	bool isDraggingBird = false;

	public bool IsDraggingBird
	{
		get { return isDraggingBird; }
		set { isDraggingBird = value; }
	}

	void OnEnable()
	{
		TitleScreen.OnTitleScreenOver += OnTitleScreenOver;
		TitleScreen.OnPreGoWorldSelect += OnPreGoWorldSelect;

		LevelSelectManager.OnEnableLevelSelect += OnEnableLevelSelect;
		LevelSelectManager.OnSelectWorld += OnSelectWorld;

		LevelSelectBird.OnLoadLevel += OnLoadLevel;

		GameManager.OnStaffSetup += OnStaffSetup;
		GameManager.OnNextLevel += OnNextLevel;
		GameManager.OnPreBackToLevelSelect += OnPreBackToLevelSelect;

		QuitMenuButton.OnQuitGame += OnQuitGame;
	}

	void OnDisable()
	{
		TitleScreen.OnTitleScreenOver -= OnTitleScreenOver;
		TitleScreen.OnPreGoWorldSelect -= OnPreGoWorldSelect;

		LevelSelectManager.OnEnableLevelSelect -= OnEnableLevelSelect;
		LevelSelectManager.OnSelectWorld -= OnSelectWorld;

		LevelSelectBird.OnLoadLevel -= OnLoadLevel;

		GameManager.OnStaffSetup -= OnStaffSetup;
		GameManager.OnNextLevel -= OnNextLevel;
		GameManager.OnPreBackToLevelSelect -= OnPreBackToLevelSelect;

		QuitMenuButton.OnQuitGame -= OnQuitGame;
	}

	void OnTitleScreenOver()
	{
		EnableMouse();
	}

	void OnPreGoWorldSelect()
	{
		DisableNoListening();
	}

	void OnEnableLevelSelect()
	{
		EnableMouse();
		StartCoroutine(MouseCheckRoutine());
	}

	void OnLoadLevel(LevelSelectWorld.LevelSelectEnum w, int i)
	{
		DisableNoListening();
	}

	void OnStaffSetup()
	{
		EnableMouse();
		StartCoroutine(MouseCheckRoutine());
	}

	void OnNextLevel()
	{
		DisableNoListening();
	}

	void OnPauseGame(GameStateManager.GameState ps, GameStateManager.GameState gs)
	{
		if (gs == GameStateManager.GameState.Paused)
		{
			gamePaused = true;
			Cursor.visible = false;
			Cursor.lockState = CursorLockMode.Locked;
			return;
		}
		gamePaused = false;
	}

	void OnSelectWorld(LevelSelectWorld w)
	{
		EnableMouse();
	}

	void OnPreBackToLevelSelect()
	{
		DisableNoListening();
	}

	void OnQuitGame()
	{
		DisableNoListening();
	}

	void Start()
	{
		DisableNoListening();
	}

	/// <summary>
	/// Leaves mouseChecking as it is, so a running key watch keeps going.
	/// </summary>
	public void EnableMouse()
	{
		Cursor.visible = true;
		Cursor.lockState = CursorLockMode.None;
		mouseIsEnabled = true;
		MouseCursorIsEnabled = true;
	}

	void DisableMouse()
	{
		Cursor.visible = false;
		Cursor.lockState = CursorLockMode.Locked;
		mouseIsEnabled = false;
		MouseCursorIsEnabled = false;
		isLookingForMouse = true;
		StartCoroutine(LookingForMouseRoutine());
	}

	/// <summary>
	/// Unlike DisableMouse, this starts no search. Clearing showMouseAfter also stops a running
	/// search from showing the cursor again.
	/// </summary>
	void DisableNoListening()
	{
		Cursor.visible = false;
		Cursor.lockState = CursorLockMode.Locked;
		showMouseAfter = false;
		mouseChecking = false;
		isLookingForMouse = false;
		mouseIsEnabled = false;
		MouseCursorIsEnabled = false;
	}

	IEnumerator MouseCheckRoutine()
	{
		mouseChecking = true;
		while(mouseChecking)
		{
			// Mouse buttons also set anyKeyDown, so they are excluded here; only keyboard or other
			// non-mouse input switches to keyboard mode.
			if (Input.anyKeyDown && !isDraggingBird && !Input.GetMouseButtonDown(0) && !Input.GetMouseButtonDown(1) && !Input.GetMouseButtonDown(2))
			{
				DisableMouse();
			}
			yield return null;
		}
	}

	IEnumerator LookingForMouseRoutine()
	{
		showMouseAfter = true;
		while(isLookingForMouse)
		{
			// Only the horizontal axis is read, so purely vertical motion doesn't bring the cursor
			// back.
			if (Mathf.Abs(Input.GetAxis("Mouse X")) > 0f)
			{
				isLookingForMouse = false;
			}
			yield return null;
		}

		// Also raised when DisableNoListening ended the search, since the loop exits for either
		// reason; in that case showMouseAfter is false and the cursor stays hidden.
		if (OnMouseHasMoved != null)
			OnMouseHasMoved();

		if (showMouseAfter)
		{
			EnableMouse();
		}
	}
}
