/*
 * Runs the pause menu: when the game enters Paused it shows the backdrop and starts a per-frame
 * loop that reads arrow keys and H, J, K, L to move a highlight through the option buttons and
 * Return to activate the highlighted one. Leaving pause, or a quit from the quit menu, clears the
 * input flag, which ends that loop. The option buttons call back into CallPreQuit and
 * CallPreBackToLevels, which write the new state into GameStateManager and raise events the
 * buttons use to hide themselves; Escape in PreQuit raises the event that brings them back.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class PauseMenuManager : SPBehavior 
{
    public enum PauseMenuButtonType
    {
    	None = 0,
    	Resume = 1,
        LevelSelect = 2,
        Quit = 3,
    }

    public delegate void PreQuitDelegate();
    public static event PreQuitDelegate OnPreQuit;

	public delegate void PreBackToLevelsDelegate();
	public static event PreBackToLevelsDelegate OnPreBackToLevels;

    public delegate void ReturnToPauseDelegate();
    public static event ReturnToPauseDelegate OnReturnToPause;

	private GameStateManager gameStateManager;

	public List<PauseMenuManagerButton> optionList = new List<PauseMenuManagerButton>();

	public SpriteRenderer background;

	private bool inputIsEnabled;
	/// <summary>
	/// -1 means nothing is highlighted; the first down or right press moves it to 0 and the first
	/// up or left press wraps to the last option.
	/// </summary>
	private int highlightedPauseMenuOption = -1;

	/// <summary>
	/// Buttons write this on mouse hover, so keyboard steps continue from the hovered option.
	/// </summary>
	public int HighlightedPauseMenuOption
	{
		get{ return this.highlightedPauseMenuOption; }
		set{ this.highlightedPauseMenuOption = value; }
	}

    void OnEnable()
    {
        GameManager.OnPauseGame 			+= OnPauseGame;
        MouseCursor.OnMouseHasMoved 		+= OnMouseHasMoved;
        QuitMenuButton.OnQuitGame			+= OnQuitGame;
    }

    void OnDisable()
    {
        GameManager.OnPauseGame 			-= OnPauseGame;
        MouseCursor.OnMouseHasMoved 		-= OnMouseHasMoved;
        QuitMenuButton.OnQuitGame			-= OnQuitGame;
    }

	private void OnPauseGame(GameStateManager.GameState ps, GameStateManager.GameState gs)
	{
		if(gs == GameStateManager.GameState.Paused)
		{
			gamePaused = true;
			inputIsEnabled = true;
			this.background.enabled = true;

            this.highlightedPauseMenuOption = -1;
            // A new loop starts on each pause; it ends on the first frame that finds
            // inputIsEnabled false.
            StartCoroutine(ReadInputRoutine());
		}
		else
		{
			
			gamePaused = false;
			this.inputIsEnabled = false;
			this.background.enabled = false;
		}
	}

	private void OnMouseHasMoved()
	{
		// Clears only the visual highlight and keeps the index, so the next key press steps from
		// the old position.
		if(this.gameStateManager.gameState == GameStateManager.GameState.Paused)
		{
			UnHighlightAllPauseMenuOptions();
		}
	}

	private void OnQuitGame()
	{
		this.inputIsEnabled = false;
	}

	void Awake()
	{
		this.gameStateManager = (GameObject.FindWithTag("GameStateManager")).GetComponent<GameStateManager>();
	}

    private void ManageInput()
    {
        switch (this.gameStateManager.gameState)
        {
            case GameStateManager.GameState.Paused:
                if (Input.GetKeyDown(KeyCode.UpArrow) || Input.GetKeyDown(KeyCode.LeftArrow) ||
                    Input.GetKeyDown(KeyCode.H) || Input.GetKeyDown(KeyCode.J))
                {
                    this.highlightedPauseMenuOption--;
                    // With three options: from -1 a decrement gives -2 and wraps to 2; from 2 an
                    // increment gives 3 and wraps to 0. An empty list leaves an index that the
                    // highlight call can't use, so it throws.
                    if (this.highlightedPauseMenuOption < 0)
                    {
                        this.highlightedPauseMenuOption = this.optionList.Count - 1;
                    }
                    this.HighlightPauseMenuOption();
                }

                if (Input.GetKeyDown(KeyCode.RightArrow) || Input.GetKeyDown(KeyCode.DownArrow) ||
                    Input.GetKeyDown(KeyCode.L) || Input.GetKeyDown(KeyCode.K))
                {
                    this.highlightedPauseMenuOption++;
                    if (this.highlightedPauseMenuOption > this.optionList.Count - 1)
                    {
                        this.highlightedPauseMenuOption = 0;
                    }
                    this.HighlightPauseMenuOption();
                }

                if (Input.GetKeyDown(KeyCode.Return) && this.highlightedPauseMenuOption != -1)
                {
                    this.optionList[this.highlightedPauseMenuOption].ButtonAction();
                }
                break;

            case GameStateManager.GameState.PreQuit:
                // Input keeps running in PreQuit because CallPreQuit doesn't clear inputIsEnabled.
                if (Input.GetKeyUp(KeyCode.Escape))
                {
                    ReturnToPause();
                }
                break;
        }
    }

	private IEnumerator ReadInputRoutine()
	{
		while(this.inputIsEnabled)
		{
            ManageInput();
			yield return null;
		}
	}

	private void HighlightPauseMenuOption()
	{
		this.UnHighlightAllPauseMenuOptions();
		this.optionList[this.highlightedPauseMenuOption].HighlightText();
	}

	private void UnHighlightAllPauseMenuOptions()
	{
		for(int i = 0; i < this.optionList.Count; i++)
		{
			this.optionList[i].UnighlightText();
		}
	}

	public void CallPreQuit()
	{
		// With no subscribers nothing happens, not even the state change; the state is set before
		// raising so handlers already see PreQuit.
		if(OnPreQuit != null)
		{
			gameStateManager.gameState = GameStateManager.GameState.PreQuit;
			OnPreQuit();
			highlightedPauseMenuOption = -1;
		}
	}

	public void CallPreBackToLevels()
	{
		if(OnPreBackToLevels != null)
		{
            gameStateManager.gameState = GameStateManager.GameState.PreLevelQuit;
			OnPreBackToLevels();
			highlightedPauseMenuOption = -1;
		}
	}

    public void ReturnToPause()
    {
        if (OnReturnToPause != null)
        {
            // The event fires before the state returns to Paused, so handlers still see the
            // earlier state.
            OnReturnToPause();
            gameStateManager.gameState = GameStateManager.GameState.Paused;
        }
    }
}
