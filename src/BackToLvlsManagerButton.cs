/*
 * Represents one option in the back-to-levels menu, using text colour and scale to show its state.
 * PauseMenuManager's OnPreBackToLevels shows and enables it, while OnReturnToPause and
 * GameManager's OnPreLeaveLevel hide and disable it. Start records the original scale and then
 * disables it. The parent BackToLvlsManager calls HighlightText and UnighlightText for keyboard
 * moves, and mouse entry writes this button's list index into that manager. ButtonAction is
 * reached by a mouse release or by the manager, and it dispatches on buttonType to return to the
 * pause menu or go back to level select.
 */
using UnityEngine;
using System;

public class BackToLvlsManagerButton : SPBehavior {

    private GameManager gameManager;
    private GameStateManager.GameState previousGameState;
    private BackToLvlsManager buttonManager;
    private PauseMenuManager pauseMenuManager;

    public BackToLvlsManager.ButtonType buttonType;

    private Collider2D collider;
    private Vector3 smallSize;
    private Vector3 normalSize;
    private Vector3 largeSize;
    private bool buttonEnabled;

    private TypogenicText text;
    private Renderer textRenderer;
    private bool textIsHighlighted;
    /// <summary>
    /// Set only on enter and exit while the button is enabled. OnMouseUp checks it to decide
    /// whether the release counts as a click.
    /// </summary>
    private bool mouseInText;
    private bool pressed;

    void OnEnable()
    {
        GameManager.OnPreLeaveLevel += OnPreLeaveLevel;
        PauseMenuManager.OnPreBackToLevels += OnPreBackToLevels;
        PauseMenuManager.OnReturnToPause += OnReturnToPause;
    }

    void OnDisable()
    {
        GameManager.OnPreLeaveLevel -= OnPreLeaveLevel;
        PauseMenuManager.OnPreBackToLevels -= OnPreBackToLevels;
        PauseMenuManager.OnReturnToPause -= OnReturnToPause;
    }

    void OnPreBackToLevels()
    {
        EnableButton();
    }

    void OnReturnToPause()
    {
        DisableButton();
    }

    void OnPreLeaveLevel() {
        DisableButton ();
    }

    // Use this for initialization
    void Awake()
    {
        gameManager = GameObject.FindGameObjectWithTag("GameManager").GetComponent<GameManager>();
        pauseMenuManager = GameObject.FindGameObjectWithTag("PauseMenuManager").GetComponent<PauseMenuManager>();
        // The parent manager must list this button in buttonList, because OnMouseEnter looks
        // itself up there with IndexOf.
        buttonManager = GetComponentInParent<BackToLvlsManager>();
        collider = GetComponent<Collider2D>();
        text = GetComponent<TypogenicText>();
        textRenderer = GetComponent<Renderer>();
    }

	// Use this for initialization
	void Start () {
        textRenderer.enabled = false;

		// Every later scale change restores one of these sizes, so Start must have run first. A
		// scale of 1 gives 0.95 small and 1.05 large.
		normalSize = transform.localScale;
		smallSize = normalSize * 0.95f;
		largeSize = normalSize * 1.05f;
        
        DisableButton();
	}

	public void EnableButton(){
		// render the text
		textRenderer.enabled = true;
		collider.enabled = true;
        buttonEnabled = true;
        transform.localScale = normalSize;
	}

	public void DisableButton(){
        pressed = false;
		collider.enabled = false;
        buttonEnabled = false;
		// Resetting to black means the button reappears unhighlighted next time it is enabled.
		text.ColorTopLeft = Color.black;
		textRenderer.enabled = false;
        transform.localScale = normalSize;
	}

	public void HighlightText(){
		textIsHighlighted = true;
        text.ColorTopLeft = Color.white;
		transform.localScale = largeSize;
	}

	public void UnighlightText(){
		textIsHighlighted = false;
		text.ColorTopLeft = Color.black;
        transform.localScale = normalSize;
	}

	/// <summary>
	/// Unity only sends mouse events through an enabled Collider2D, so turning the collider off in
	/// DisableButton also silences these handlers.
	/// </summary>
	void OnMouseDown(){
        if (buttonEnabled)
        {
		    transform.localScale = normalSize;
            pressed = true;
        }
	}

	void OnMouseUp(){
		// A press dragged off the button and released elsewhere does nothing.
		if (mouseInText) {
			ButtonAction ();
		}
	}

	void OnMouseEnter(){
        if (buttonEnabled)
        {
		    mouseInText = true;
		    text.ColorTopLeft = Color.white;
		    transform.localScale = largeSize;
		    // IndexOf returns -1 if this button is missing from the list, which the manager treats
		    // as no highlight.
		    buttonManager.HighLightedButton = buttonManager.buttonList.IndexOf(this);
        }
	}

	void OnMouseExit(){
        if (buttonEnabled)
        {
    		mouseInText = false;
    		text.ColorTopLeft = Color.black;
    		transform.localScale = normalSize;
        }
	}

	public void ButtonAction(){
        // A None type only resets the scale, because neither switch case matches.
        transform.localScale = normalSize;
		switch (buttonType) {
    		case BackToLvlsManager.ButtonType.Back:
                pauseMenuManager.ReturnToPause();
    			break;
    		case BackToLvlsManager.ButtonType.Levels:
                gameManager.ReturnToLevelSelect();
    			break;
		}
	}
}
