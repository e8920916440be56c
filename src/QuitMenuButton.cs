/*
 * Drives one option of the quit confirmation menu: a text item that is hidden and unclickable
 * until enabled, then turns white and grows 5% while hovered or highlighted. The handlers for the
 * ExitButton and PauseMenuManager events switch the option on or off. The exit-quit event also
 * records the state the game came from, and ButtonAction later reads it to choose how Resume backs
 * out. ButtonAction is shared by mouse release here and by keyboard selection in QuitMenuManager.
 * Awake needs a tagged PauseMenuManager and a QuitMenuManager on this object or a parent, and
 * Start caches the scale before the first DisableButton.
 */
using System;
using UnityEngine;

public class QuitMenuButton : SPBehavior {
    /// <summary>
    /// Set from the exit-quit event and checked by Resume for WorldSelect or LevelSelect;
    /// OnHideExitQuit resets it to None, so a later Resume with no new exit-quit event takes the
    /// ReturnToPause branch.
    /// </summary>
    GameStateManager.GameState previousGameState;

    public delegate void QuitGameDelegate();
    /// <summary>
    /// Static, so every listener hears a Quit from any option instance; QuitMenuManager listens to
    /// stop its keyboard loop.
    /// </summary>
    public static event QuitGameDelegate OnQuitGame;

    /// <summary>
    /// Each subscription is removed again in OnDisable, so a disabled or destroyed option stops
    /// receiving the static events, which would otherwise keep calling into it.
    /// </summary>
    private void OnEnable()
    {
        ExitButton.OnExitQuitButton += OnExitQuitButton;
        ExitButton.OnHideExitQuit += OnHideExitQuit;
        PauseMenuManager.OnPreQuit += OnPreQuit;
        PauseMenuManager.OnReturnToPause += OnReturnToPause;
    }
    private void OnDisable()
    {
        ExitButton.OnExitQuitButton -= OnExitQuitButton;
        ExitButton.OnHideExitQuit -= OnHideExitQuit;
        PauseMenuManager.OnPreQuit -= OnPreQuit;
        PauseMenuManager.OnReturnToPause -= OnReturnToPause;
    }
    void OnExitQuitButton(GameStateManager.GameState ps, GameStateManager.GameState gs)
    {
        previousGameState = ps;
        EnableButton();
    }
    void OnHideExitQuit()
    {
        previousGameState = GameStateManager.GameState.None;
        DisableButton();
    }
    void OnPreLeaveLevel()
    {
        DisableButton();
    }
    void OnPreQuit()
    {
        EnableButton();
    }
    void OnReturnToPause()
    {
        DisableButton();
    }


	// Use this for initialization
	void Awake () {
        // FindGameObjectWithTag returns null when nothing carries the tag, so the GetComponent
        // call then throws; the lookup runs once and the reference is kept.
        pauseMenuManager = GameObject.FindGameObjectWithTag("PauseMenuManager").GetComponent<PauseMenuManager>();
        // GetComponentInParent checks this object first, then its ancestors.
        quitMenuManager = transform.GetComponentInParent<QuitMenuManager>();

        collider2D = GetComponent<Collider2D>();
        text = GetComponent<TypogenicText>();
        textRenderer = GetComponent<Renderer>();
	}

    void Start()
    {
        textRenderer.enabled = false;
        // Sizes derive from the scale set in the scene: a scale of (1,1,1) gives a hover size of
        // (1.05,1.05,1.05).
        normalSize = transform.localScale;
        smallSize = normalSize * 0.95f;
        largeSize = normalSize * 1.05f;

        // The option starts hidden and inert until EnableButton runs.
        DisableButton();
    }

    /// <summary>
    /// Shows and arms the option at normal size; colour is not touched here, and DisableButton has
    /// already left it black.
    /// </summary>
    public void EnableButton()
    {
        textRenderer.enabled = true;
        collider2D.enabled = true;
        buttonEnabled = true;
        transform.localScale = normalSize;
    }
    /// <summary>
    /// Undoes everything EnableButton set and also clears the press flag and resets the colour to
    /// black, so the next enable starts unhighlighted.
    /// </summary>
    public void DisableButton()
    {
        pressed = false;
        collider2D.enabled = false;
        buttonEnabled = false;
        text.ColorTopLeft = Color.black;
        textRenderer.enabled = false;
        transform.localScale = normalSize;
    }
    /// <summary>
    /// Keyboard highlight, called from QuitMenuManager; unlike OnMouseEnter it neither checks
    /// buttonEnabled nor writes the menu's highlighted index.
    /// </summary>
    public void HighlightText()
    {
        textIsHighlighted = true;
        text.ColorTopLeft = Color.white;
        transform.localScale = largeSize;
    }
    public void UnighlightText()
    {
        textIsHighlighted = false;
        text.ColorTopLeft = Color.black;
        transform.localScale = normalSize;
    }

    void OnMouseDown()
    {
        // The press only drops the hover size back to normal and marks the option pressed; the
        // action itself waits for OnMouseUp.
        if (buttonEnabled)
        {
            transform.localScale = normalSize;
            pressed = true;
        }
    }

    void OnMouseUp()
    {
        // Acts only while enabled (Quit disables it once it has fired) and when the release is
        // still over the option.
        if (buttonEnabled && mouseInText)
        {
            ButtonAction();
        }
    }
    void OnMouseEnter()
    {
        if (buttonEnabled)
        {
            mouseInText = true;
            text.ColorTopLeft = Color.white;
            transform.localScale = largeSize;
            // Tells the menu which index is hovered, so arrow keys continue from here; IndexOf
            // gives -1 if this option is missing from quitOptionList, which leaves Return inert.
            quitMenuManager.HighlightedQuitMenuOption = quitMenuManager.quitOptionList.IndexOf(this);
        }
    }
    void OnMouseExit()
    {
        if (buttonEnabled)
        {
            mouseInText = false;
            text.ColorTopLeft = Color.black;
            transform.localScale = normalSize;
        }
    }

    /// <summary>
    /// Does not check buttonEnabled itself; OnMouseUp does, and the keyboard loop in
    /// QuitMenuManager stops when OnQuitGame is raised.
    /// </summary>
    public void ButtonAction() {
        transform.localScale = normalSize;
        bool invokeButton = false;
        switch (buttonType)
        {
            case QuitMenuManager.QuitMenuButtonType.Resume:
                // Coming from world or level select, Resume hides the quit prompt through the
                // ExitButton; from any other state it returns to the pause menu.
                if (previousGameState == GameStateManager.GameState.WorldSelect || previousGameState == GameStateManager.GameState.LevelSelect)
                    exitButton.HidePreQuit();
                else
                    pauseMenuManager.ReturnToPause();
                break;
            case QuitMenuManager.QuitMenuButtonType.Quit:
                // With no listener the event is not raised and the option stays enabled, so it can
                // be chosen again.
                if (OnQuitGame != null)
                {
                    OnQuitGame();
                    invokeButton = true;
                }
                break;
        }
        if(invokeButton)
            buttonEnabled = false;
    }

    private PauseMenuManager pauseMenuManager;
    private bool buttonEnabled;

    public QuitMenuManager.QuitMenuButtonType buttonType;
    public ExitButton exitButton;

    /// <summary>
    /// new hides an inherited member of the same name; this field holds the object's own Collider2D
    /// found in Awake.
    /// </summary>
    new Collider2D collider2D;
    Vector3 smallSize;
    Vector3 normalSize;
    Vector3 largeSize;
    TypogenicText text;
    Renderer textRenderer;
    QuitMenuManager quitMenuManager;

    private bool textIsHighlighted;
    private bool mouseInText;
    private bool pressed;
}
