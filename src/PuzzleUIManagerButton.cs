/*
 * Shows, hides and arms one puzzle control button according to its type as GameManager events
 * arrive. Two things gate a click: the collider, without which Unity sends no mouse events, and
 * the buttonEnabled flag, checked by each mouse handler. Stop and FlightPause are shown at flight
 * start and hidden on staff setup, reset and success; the other types are shown on staff setup and
 * hidden at flight start and on success. A released click disarms the button and forwards to the
 * PuzzleUIManager method for its type.
 */
using UnityEngine;


public class PuzzleUIManagerButton : SPBehavior
{
    private PuzzleUIManager puzzleUIManager;

    public PuzzleUIManager.ButtonType buttonType;
    private SpriteRenderer spriteRenderer;

    private Collider2D collider;
    private Vector3 smallSize;
    private Vector3 normalSize;

    /// <summary>
    /// Cleared on click release and by most events; the pause handler changes only this flag and
    /// leaves visibility and collider as they were.
    /// </summary>
    private bool buttonEnabled;

    void OnEnable()
    {
        GameManager.OnStaffSetup            += OnStaffSetup;
        GameManager.OnPreFlight             += OnPreFlight;
        GameManager.OnStartFlight           += OnStartFlight;
        // On reset, OnResetLevel hides only Stop and FlightPause and leaves the other buttons as
        // they are.
        GameManager.OnResetLevel            += OnResetLevel;
        GameManager.OnPauseGame             += OnPauseGame;
        GameManager.OnSuccessfulFlight      += OnSuccessfulFlight;
        GameManager.OnRunTutorial           += OnRunTutorial;
        GameManager.OnEndTutorial           += OnEndTutorial;
    }

    void OnDisable()
    {
        GameManager.OnStaffSetup            -= OnStaffSetup;
        GameManager.OnPreFlight             -= OnPreFlight;
        GameManager.OnStartFlight           -= OnStartFlight;
        GameManager.OnResetLevel            -= OnResetLevel;
        GameManager.OnPauseGame             -= OnPauseGame;
        GameManager.OnSuccessfulFlight      -= OnSuccessfulFlight;
        GameManager.OnRunTutorial           -= OnRunTutorial;
        GameManager.OnEndTutorial           -= OnEndTutorial;
    }

    private void OnRunTutorial(TutorialManager.TutorialType t)
    {
        // In the basic tutorial Stop and FlightPause are dimmed to a quarter alpha and disarmed;
        // their collider is left as it is.
        if (t == TutorialManager.TutorialType.Basic)
        {
            if (buttonType == PuzzleUIManager.ButtonType.FlightPause || buttonType == PuzzleUIManager.ButtonType.Stop)
            {
                this.buttonEnabled = false;
                this.spriteRenderer.SetAlpha(0.25f);
            }
        }
    }

    private void OnEndTutorial()
    {
        // Restores full alpha and arms Stop and FlightPause whatever state the game is in.
        if (buttonType == PuzzleUIManager.ButtonType.FlightPause || buttonType == PuzzleUIManager.ButtonType.Stop)
        {
            this.spriteRenderer.SetAlpha(1f);
            this.buttonEnabled = true;
        }
    }

    private void OnStaffSetup()
    {
        if(buttonType == PuzzleUIManager.ButtonType.Stop || buttonType == PuzzleUIManager.ButtonType.FlightPause)
        {
            this.buttonEnabled = false;
            HideButton();
            DisableButton();
        }
        else
        {
            ShowButton();
            EnableButton();
            this.buttonEnabled = true;
        }
    }

    private void OnStartFlight()
    {
        if(buttonType == PuzzleUIManager.ButtonType.Stop || buttonType == PuzzleUIManager.ButtonType.FlightPause)
        {
            this.buttonEnabled = true;
            ShowButton();
            EnableButton();
        }
        else
        {
            this.buttonEnabled = false;
            HideButton();
            DisableButton();
        }
    }

    private void OnPreFlight()
    {
        // Every type but Stop, FlightPause included, is darkened and loses its collider for
        // pre-flight but stays visible.
        if(buttonType != PuzzleUIManager.ButtonType.Stop)
        {
            this.buttonEnabled = false;
            this.spriteRenderer.color = Color.black;
            DisableButton();
        }
    }

    private void OnResetLevel()
    {
        if(buttonType == PuzzleUIManager.ButtonType.Stop || buttonType == PuzzleUIManager.ButtonType.FlightPause)
        {
            this.buttonEnabled = false;
            HideButton();
            DisableButton();
        }
    }

    private void OnPauseGame(GameStateManager.GameState ps, GameStateManager.GameState gs)
    {
        // gs is the state being entered and ps the one left: pausing from staff setup disarms
        // Pause, Play and Reset, pausing from flight disarms Stop, and resuming re-arms the same
        // set, plus FlightPause in flight. FlightPause stays armed while paused from flight, and
        // Menu is never touched here.
        switch (gs)
        {
            case GameStateManager.GameState.Paused:
                switch (ps)
                {
                    case GameStateManager.GameState.StaffSetup:
                        if (buttonType == PuzzleUIManager.ButtonType.Pause || buttonType == PuzzleUIManager.ButtonType.Play || buttonType == PuzzleUIManager.ButtonType.Reset)
                        {
                            buttonEnabled = false;
                        }
                        break;

                    case GameStateManager.GameState.BirdFlight:
                        if (buttonType == PuzzleUIManager.ButtonType.Stop)
                        {
                            buttonEnabled = false;
                        }
                        break;
                }
                
                break;

            case GameStateManager.GameState.StaffSetup:
                if(buttonType == PuzzleUIManager.ButtonType.Pause || buttonType == PuzzleUIManager.ButtonType.Play || buttonType == PuzzleUIManager.ButtonType.Reset)
                {
                    buttonEnabled = true;
                }
                break;

            case GameStateManager.GameState.BirdFlight:
                if (buttonType == PuzzleUIManager.ButtonType.FlightPause)
                {
                    buttonEnabled = true;
                }
                else if (buttonType == PuzzleUIManager.ButtonType.Stop)
                {
                    buttonEnabled = true;
                }
                break;
        }
    }

    private void OnSuccessfulFlight()
    {
        this.buttonEnabled = false;
        HideButton();
        DisableButton();
    }

    void Awake()
    {
        this.spriteRenderer = GetComponent<SpriteRenderer>();
        this.collider = GetComponent<Collider2D>();
        this.puzzleUIManager = GetComponentInParent<PuzzleUIManager>();
    }

    void Start()
    {
        // Stop starts hidden and disarmed; the other types keep their scene state until the first
        // event.
        if (buttonType == PuzzleUIManager.ButtonType.Stop)
        {
            this.buttonEnabled = false;
            this.HideButton();
            this.DisableButton();
        }
        this.normalSize = transform.localScale;
        // Pressed scale is 75 percent of the scene scale, so 1 becomes 0.75.
        this.smallSize = this.normalSize * 0.75f;
    }

    private void ShowButton()
    {
        this.spriteRenderer.enabled = true;
    }

    private void HideButton()
    {
        this.spriteRenderer.enabled = false;
        // Setting black here keeps a hidden button from reappearing in the white hover colour.
        this.spriteRenderer.color = Color.black;
    }

    private void EnableButton()
    {
        this.collider.enabled = true;
    }

    private void DisableButton()
    {
        this.collider.enabled = false;
    }

    
    void OnMouseDown()
    {
        if (this.buttonEnabled)
        {
            transform.localScale = this.smallSize;
        }
    }

    void OnMouseUp()
    {
        if (this.buttonEnabled)
        {
            transform.localScale = this.normalSize;
            // Disarming on release blocks a second click until a game event re-arms the button;
            // unlike the pause menu entries, the action runs wherever the pointer is on release.
            this.buttonEnabled = false;
            this.spriteRenderer.color = Color.black;
            switch (this.buttonType)
            {
                case PuzzleUIManager.ButtonType.Play:
                    puzzleUIManager.PlayPressed();
                    break;
                case PuzzleUIManager.ButtonType.Pause:
                    puzzleUIManager.PausePressed();
                    break;
                case PuzzleUIManager.ButtonType.Stop:
                    puzzleUIManager.StopPressed();
                    break;
                case PuzzleUIManager.ButtonType.Reset:
                    puzzleUIManager.FullResetPressed();
                    break;
                case PuzzleUIManager.ButtonType.Menu:
                    puzzleUIManager.MenuPressed();
                    break;

                case PuzzleUIManager.ButtonType.FlightPause:
                    // FlightPause and Pause both go to PausePressed.
                    puzzleUIManager.PausePressed();
                    break;
            }
        }
    }
    
    void OnMouseEnter()
    {
        if (this.buttonEnabled)
        {
            this.spriteRenderer.color = Color.white;
        }
    }

    void OnMouseExit()
    {
        if (this.buttonEnabled)
        {
            this.spriteRenderer.color = Color.black;
        }
    }
}
