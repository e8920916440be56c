/*
 * Drives one pause-menu entry: its text and collider are shown while the game is paused and hidden
 * on leaving pause, on leaving the level, and when the menu hands over to the quit or level-select
 * prompts, returning when the menu goes back to pause. Highlighting, from the manager's keyboard
 * navigation or from mouse hover, turns the text white and scales it up 5 percent. Activation, by
 * Return through the manager or by a click released inside the text, runs the action for its
 * button type.
 */
using System;
using UnityEngine;


public class PauseMenuManagerButton : SPBehavior 
{
	private GameManager gameManager;

	public PauseMenuManager.PauseMenuButtonType buttonType;
	private PauseMenuManager pauseMenuManager;

	private Collider2D collider;
    private Vector3 smallSize;
    /// <summary>
    /// Captured in Start and restored by each enable, disable and un-highlight, so later scale
    /// changes never accumulate.
    /// </summary>
    private Vector3 normalSize;
    private Vector3 largeSize;

    private bool buttonEnabled;

    private TypogenicText text;
    private Renderer textRenderer;
    private bool textIsHighlighted;
    private bool mouseInText;
    private bool pressed;

    void OnEnable()
    {
        GameManager.OnPauseGame         += OnPauseGame;
        GameManager.OnPreLeaveLevel     += OnPreLeaveLevel;
        PauseMenuManager.OnPreQuit      += OnPreQuit;
		PauseMenuManager.OnPreBackToLevels += OnPreBackToLevels;
        PauseMenuManager.OnReturnToPause += OnReturnToPause;
    }

    void OnDisable()
    {
        GameManager.OnPauseGame         -= OnPauseGame;
        GameManager.OnPreLeaveLevel     -= OnPreLeaveLevel;
        PauseMenuManager.OnPreQuit      -= OnPreQuit;
		PauseMenuManager.OnPreBackToLevels -= OnPreBackToLevels;
        PauseMenuManager.OnReturnToPause -= OnReturnToPause;
    }

    private void OnPauseGame(GameStateManager.GameState ps, GameStateManager.GameState gs)
    {
        if (gs == GameStateManager.GameState.Paused)
        {
            EnableButton();
        }
        else
        {
            DisableButton();
        }
    }

    private void OnPreLeaveLevel()
    {
        DisableButton();
    }

    private void OnPreBackToLevels()
    {
        DisableButton();
    }

    void OnPreQuit()
    {
        DisableButton();
    }

    void OnReturnToPause()
    {
        EnableButton();
    }

    void Awake()
    {
        gameManager  = (GameObject.FindGameObjectWithTag("GameManager")).GetComponent<GameManager>();
        // Needs a PauseMenuManager on this object or a parent, and its optionList must contain
        // this entry for hover to map to an index.
        this.pauseMenuManager = GetComponentInParent<PauseMenuManager>();
        this.collider = GetComponent<Collider2D>();
        this.text = GetComponent<TypogenicText>();
        this.textRenderer = GetComponent<Renderer>();
    }

	void Start ()
	{
		// Hidden until the first pause; the sizes scale the scene scale, so a scale of 1 gives
		// 0.95 and 1.05.
		this.textRenderer.enabled = false;
		this.normalSize = transform.localScale;
		this.smallSize = this.normalSize * 0.95f;
		this.largeSize = this.normalSize * 1.05f;

		DisableButton();
	}

    public void EnableButton()
    {
        this.textRenderer.enabled = true;
		this.collider.enabled = true;
        this.buttonEnabled = true;
        transform.localScale = this.normalSize;
    }

    public void DisableButton()
    {
		this.collider.enabled = false;
        this.buttonEnabled = false;
        // Resetting the colour here keeps an entry that was highlighted from coming back white on
        // the next enable.
        this.text.ColorTopLeft = Color.black;
        this.textRenderer.enabled = false;
        transform.localScale = this.normalSize;
    }

	public void HighlightText()
	{
		this.textIsHighlighted = true;
        this.text.ColorTopLeft = Color.white;
        transform.localScale = this.largeSize;
	}

	public void UnighlightText()
	{
		this.textIsHighlighted = false;
        this.text.ColorTopLeft = Color.black;
        transform.localScale = this.normalSize;
	}
	
    void OnMouseDown()
    {
        if (this.buttonEnabled)
        {
            transform.localScale = this.normalSize;
            pressed = true;
        }
    }

    /// <summary>
    /// Unity sends this on release of a press that began on this collider, even if the pointer has
    /// since left it, so the entry acts only when the pointer is still inside.
    /// </summary>
    void OnMouseUp()
    {
        if (this.mouseInText)
        {
            ButtonAction();
        }
    }

    void OnMouseEnter()
    {
        if (this.buttonEnabled)
        {
            this.mouseInText = true;
            this.text.ColorTopLeft = Color.white;
            transform.localScale = this.largeSize;

            // IndexOf gives this entry's position in the manager's list, or -1 if it isn't listed,
            // which the manager treats as nothing highlighted.
            this.pauseMenuManager.HighlightedPauseMenuOption = this.pauseMenuManager.optionList.IndexOf(this);
        }
    }

    void OnMouseExit()
    {
        if (this.buttonEnabled)
        {
            // Clears the flag OnMouseUp checks, so a release after leaving does nothing.
            this.mouseInText = false;
            this.text.ColorTopLeft = Color.black;
            transform.localScale = this.normalSize;
        }
    }

    public void ButtonAction()
    {
        transform.localScale = this.normalSize;

        switch (this.buttonType)
        {
            case PauseMenuManager.PauseMenuButtonType.Resume:
                // Resume goes straight to the game manager; the other two go through the pause
                // menu manager, which changes the state and raises the hide events.
                gameManager.PauseResumePressed();
                break;

            case PauseMenuManager.PauseMenuButtonType.LevelSelect:
                this.pauseMenuManager.CallPreBackToLevels();
                break;

            case PauseMenuManager.PauseMenuButtonType.Quit:
                this.pauseMenuManager.CallPreQuit();
                break;
        }
    }
}
