/*
 * Runs the quit confirmation menu: it shows or hides the header and background in response to the
 * ExitButton events and reads keyboard input in a coroutine that loops once per frame while
 * inputIsEnabled is true. ManageInput acts only in the PreQuit game state, moving a wrapping
 * highlight index through quitOptionList and calling the chosen option's ButtonAction. The index
 * is shared with QuitMenuButton, which writes it on mouse hover through HighlightedQuitMenuOption.
 * Any handler that clears inputIsEnabled ends the coroutine at its next check.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class QuitMenuManager : SPBehavior {
    GameStateManager gameStateManager;
    GameStateManager.GameState previousGameState;
    public Renderer quitHeaderRenderer;
    public SpriteRenderer quitBackground;
    public List<QuitMenuButton> quitOptionList = new List<QuitMenuButton>();

    #region events
    private void OnEnable()
    {
        ExitButton.OnExitQuitButton += OnExitQuitButton;
        ExitButton.OnHideExitQuit += OnHideExitQuit;
        PauseMenuManager.OnPreQuit += OnPreQuit;
        PauseMenuManager.OnReturnToPause += OnReturnToPause;
        MouseCursor.OnMouseHasMoved += OnMouseHasMoved;
        QuitMenuButton.OnQuitGame += OnQuitGame;
    }
    private void OnDisable()
    {
        ExitButton.OnExitQuitButton -= OnExitQuitButton;
        ExitButton.OnHideExitQuit -= OnHideExitQuit;
        PauseMenuManager.OnPreQuit -= OnPreQuit;
        PauseMenuManager.OnReturnToPause -= OnReturnToPause;
        MouseCursor.OnMouseHasMoved -= OnMouseHasMoved;
        QuitMenuButton.OnQuitGame -= OnQuitGame;
    }
    /// <summary>
    /// The highlight is reset to -1 so Return does nothing until an arrow key or hover picks an
    /// option.
    /// </summary>
    void OnExitQuitButton(GameStateManager.GameState previousState, GameStateManager.GameState currentState)
    {
        quitBackground.enabled = true;
        inputIsEnabled = true;
        quitHeaderRenderer.enabled = true;
        previousGameState = previousState;
        highlightedQuitMenuOption = -1;
        StartCoroutine(ReadInputRoutine());
    }
    void OnHideExitQuit()
    {
        quitBackground.enabled = false;
        quitHeaderRenderer.enabled = false;
        inputIsEnabled = false;
    }
    /// <summary>
    /// Same reset and input start as OnExitQuitButton, but the header and background are left as
    /// they are.
    /// </summary>
    void OnPreQuit()
    {
        highlightedQuitMenuOption = -1;
        inputIsEnabled = true;
        StartCoroutine(ReadInputRoutine());
    }
    void OnReturnToPause()
    {
        inputIsEnabled = false;
    }
    void OnMouseHasMoved()
    {
        // Mouse movement clears the highlight look from every option while in PreQuit;
        // highlightedQuitMenuOption keeps its value, so the next arrow key steps on from it.
        if (gameStateManager.gameState == GameStateManager.GameState.PreQuit)
            UnHighlightAllQuitMenuOptions();
    }
    void OnQuitGame()
    {
        inputIsEnabled = false;
    }
    #endregion

    // Use this for initialization
    void Awake()
    {
        // Throws if no object carries the GameStateManager tag, because the lookup then returns
        // null.
        gameStateManager = GameObject.FindGameObjectWithTag("GameStateManager").GetComponent<GameStateManager>();
	}
    void Start()
    {
        quitHeaderRenderer.enabled = false;
        quitBackground.enabled = false;
    }

    #region input
    void ManageInput()
    {
        // Keys count only in PreQuit; in other states the loop keeps running but ignores input.
        GameStateManager.GameState state = gameStateManager.gameState;
        switch (state)
        {
            case GameStateManager.GameState.PreQuit:
                if (Input.GetKeyDown(KeyCode.UpArrow) || Input.GetKeyDown(KeyCode.LeftArrow) || Input.GetKeyDown(KeyCode.H) || Input.GetKeyDown(KeyCode.J))
                {
                    // From -1 Up gives -2 and wraps to the last entry: with 2 options, -1 becomes
                    // 1.
                    highlightedQuitMenuOption--;
                    if (highlightedQuitMenuOption < 0)
                        highlightedQuitMenuOption = quitOptionList.Count-1;
                    HighlightQuitMenuOption();
                }
                if (Input.GetKeyDown(KeyCode.DownArrow) || Input.GetKeyDown(KeyCode.RightArrow) || Input.GetKeyDown(KeyCode.L) || Input.GetKeyDown(KeyCode.K))
                {
                    // From -1 Down gives 0; with 2 options, 1 becomes 2 and wraps to 0.
                    highlightedQuitMenuOption++;
                    if (highlightedQuitMenuOption > quitOptionList.Count-1)
                        highlightedQuitMenuOption = 0;
                    HighlightQuitMenuOption();
                }
                // Return is ignored while nothing is highlighted (-1).
                if (Input.GetKeyDown(KeyCode.Return) && highlightedQuitMenuOption != -1)
                    quitOptionList[highlightedQuitMenuOption].ButtonAction();
                if (Input.GetKeyDown(KeyCode.Escape) || Input.GetKeyDown(KeyCode.I))
                    quitOptionList[0].ButtonAction();
            break;
        }
    }
    /// <summary>
    /// yield return null resumes the loop on the next frame, so ManageInput runs once per frame.
    /// </summary>
    IEnumerator ReadInputRoutine()
    {
        while (inputIsEnabled)
        {
            ManageInput();
            yield return null;
        }
    }
    void HighlightQuitMenuOption()
    {
        // Clearing every option first leaves exactly the indexed one drawn as highlighted.
        UnHighlightAllQuitMenuOptions();
        quitOptionList[highlightedQuitMenuOption].HighlightText();
    }
    void UnHighlightAllQuitMenuOptions()
    {
        for (int i = 0; i < quitOptionList.Count; i++)
        {
            quitOptionList[i].UnighlightText();
        }
    }
    #endregion
    
    #region properties

    /// <summary>
    /// No range check on set; QuitMenuButton writes the hovered index here.
    /// </summary>
    public int HighlightedQuitMenuOption
    {
        get { return highlightedQuitMenuOption; }
        set { highlightedQuitMenuOption = value; }
    }


    #endregion

    /// <summary>
    /// -1 means no option is highlighted.
    /// </summary>
    private int highlightedQuitMenuOption = -1;
    private bool inputIsEnabled;

    /// <summary>
    /// QuitMenuButton.buttonType picks the branch in ButtonAction; None matches no case, so such an
    /// option does nothing.
    /// </summary>
    public enum QuitMenuButtonType
    {
        None,
        Resume,
        Quit
    }
}
