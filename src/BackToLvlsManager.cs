/*
 * Runs keyboard navigation for the small menu of buttons shown when leaving a level from the pause
 * menu. When PauseMenuManager raises OnPreBackToLevels, it clears the highlight, turns input on
 * and starts a coroutine that calls ManageInput once per frame. OnReturnToPause or GameManager's
 * OnPreBackToLevelSelect clears the flag, so the loop ends at its next check. Keys only act while
 * the game state is PreLevelQuit. The highlight index is shared with the buttons, which write it
 * on mouse enter, and any mouse movement clears every visual highlight without resetting that
 * index.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class BackToLvlsManager : SPBehavior {

	public enum ButtonType {None, Back, Levels}
	public List<BackToLvlsManagerButton> buttonList = new List<BackToLvlsManagerButton>();
    private GameStateManager gameStateManager;
    public GameStateManager.GameState previousGameState;

#region properties
    /// <summary>
    /// -1 means nothing is highlighted, and Return is ignored while it holds. From -1 the first Up
    /// press gives -2, which wraps to the last button. The first Down press gives 0.
    /// </summary>
    private int highlightedButton = -1;

    /// <summary>
    /// BackToLvlsManagerButton.OnMouseEnter sets this to its own index in buttonList, so arrow keys
    /// continue from the button under the mouse.
    /// </summary>
    public int HighLightedButton
    {
        get { return highlightedButton; }
        set { highlightedButton = value; }
    }
	#endregion

    private bool inputIsEnabled;

    void OnEnable()
    {
        GameManager.OnPreBackToLevelSelect += OnPreBackToLevelSelect;
        PauseMenuManager.OnReturnToPause += OnReturnToPause;
        PauseMenuManager.OnPreBackToLevels += OnPreBackToLevels;
        MouseCursor.OnMouseHasMoved += OnMouseHasMoved;
    }

    void OnDisable()
    {
        GameManager.OnPreBackToLevelSelect -= OnPreBackToLevelSelect;
        PauseMenuManager.OnReturnToPause -= OnReturnToPause;
        PauseMenuManager.OnPreBackToLevels -= OnPreBackToLevels;
        MouseCursor.OnMouseHasMoved -= OnMouseHasMoved;
    }

    void OnPreBackToLevelSelect()
    {
        inputIsEnabled = false;
    }

    void OnPreBackToLevels()
    {
        highlightedButton = -1;
        inputIsEnabled = true;
        StartCoroutine(ReadInputRoutine());
    }

    void OnReturnToPause()
    {
        inputIsEnabled = false;
    }
    
    void OnMouseHasMoved()
    {
		if (gameStateManager.gameState == GameStateManager.GameState.PreLevelQuit)
        {
            UnHighlightAllMenuOptions ();
        }
    }

	// Use this for initialization
	void Awake () {
        // Needs an object tagged GameStateManager in the scene, or GetComponent is called on null.
        gameStateManager = GameObject.FindGameObjectWithTag("GameStateManager").GetComponent<GameStateManager>();
	}

	void Start () {
	}

	/// <summary>
	/// Any game state other than PreLevelQuit falls through the switch, so a frame's keys are read
	/// but ignored.
	/// </summary>
	void ManageInput(){
        GameStateManager.GameState gs = gameStateManager.gameState;
        switch (gs)
        {
            case GameStateManager.GameState.PreLevelQuit:
                if (Input.GetKeyDown(KeyCode.UpArrow) || Input.GetKeyDown(KeyCode.LeftArrow) || Input.GetKeyDown(KeyCode.H) || Input.GetKeyDown(KeyCode.J))
                {
                    highlightedButton--;
                    if (highlightedButton < 0)
                    {
                        // Wraps around. With 2 buttons at index 0, Up gives -1, which becomes 1.
                        highlightedButton = buttonList.Count - 1;
                    }
                    HighlightMenuOption();
                }

                if (Input.GetKeyDown(KeyCode.DownArrow) || Input.GetKeyDown(KeyCode.RightArrow) || Input.GetKeyDown(KeyCode.L) || Input.GetKeyDown(KeyCode.K))
                {
                    highlightedButton++;
                    if (highlightedButton > buttonList.Count - 1)
                    {
                        highlightedButton = 0;
                    }
                    HighlightMenuOption();
                }

                if (Input.GetKeyDown(KeyCode.Return) && highlightedButton != -1)
                {
                    buttonList[highlightedButton].ButtonAction();
                }

                if (Input.GetKeyDown(KeyCode.Escape) || Input.GetKeyDown(KeyCode.I))
                {
                    buttonList[0].ButtonAction();
                }
                break;
        }
	}

    IEnumerator ReadInputRoutine()
    {
        // The flag is checked once per frame, so clearing it stops polling after the current frame
        // at most.
        while (inputIsEnabled)
        {
            ManageInput();
            yield return null;
        }
    }

	/// <summary>
	/// highlightedButton must be a valid index here. The callers above wrap it into 0..Count-1
	/// first.
	/// </summary>
	void HighlightMenuOption(){
		UnHighlightAllMenuOptions ();
		buttonList[highlightedButton].HighlightText ();
	}

	// knock out all highlights
	void UnHighlightAllMenuOptions(){
		for (int t=0; t < buttonList.Count; t++)
		{
			buttonList[t].UnighlightText();
		}
	}
}
