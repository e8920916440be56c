/*
 * Slides the in-puzzle control panel between three positions in response to game events: on screen
 * for staff setup and after a reset, a partly tucked position during flight, and off screen after
 * a successful flight or on returning to level select. Each move stops the other two slide
 * coroutines by name before starting its own, so only one slide drives the position at a time. The
 * panel's buttons call the public Pressed methods, which forward to the game manager.
 */
using UnityEngine;
using System.Collections;

public class PuzzleUIManager : SPBehavior
{
    public enum ButtonType
    {
        None = 0,
        Play = 1,
        Pause = 2,
        Stop = 3,
        Reset = 4,
        Menu = 5,
        FlightPause = 6,
    }

    public SpriteRenderer menuBackground;
    public PuzzleUIManagerButton playButton;
    public PuzzleUIManagerButton stopButton;
    public PuzzleUIManagerButton resetButton;
    public PuzzleUIManagerButton menuButton;

    private GameManager gameManager;

    /// <summary>
    /// Local x is -11.15 on screen, -14 off screen and -11.72 during flight; y stays at -5.
    /// </summary>
    private Vector3 onScreenPosition = new Vector3(-11.15f, -5f, 0f);
    private Vector3 offScreenPosition = new Vector3(-14f, -5f, 0f);
    private Vector3 birdFlightPosition = new Vector3(-11.72f, -5f, 0f);

    void OnEnable()
    {
        GameManager.OnStaffSetup            += OnStaffSetup;
        GameManager.OnStartFlight           += OnStartFlight;
        GameManager.OnResetLevel            += OnResetLevel;
        GameManager.OnSuccessfulFlight      += OnSuccessfulFlight;
        GameManager.OnBackToLevelSelect     += OnBackToLevelSelect;
    }

    void OnDisable()
    {
        GameManager.OnStaffSetup            -= OnStaffSetup;
        GameManager.OnStartFlight           -= OnStartFlight;
        GameManager.OnResetLevel            -= OnResetLevel;
        GameManager.OnSuccessfulFlight      -= OnSuccessfulFlight;
        GameManager.OnBackToLevelSelect     -= OnBackToLevelSelect;
    }

    private void OnStaffSetup()
    {
        ShowMenu();
    }

    private void OnStartFlight()
    {
        SetBirdFightMenu();
    }

    private void OnResetLevel()
    {
        ShowMenu();
    }

    private void OnSuccessfulFlight()
    {
        HideMenu();
    }

    private void OnBackToLevelSelect()
    {
        HideMenu();
    }

    void Awake()
    {
        gameManager  = (GameObject.FindGameObjectWithTag("GameManager")).GetComponent<GameManager>();
    }

    void Start()
    {
        // Starts hidden until the first staff setup or reset slides it in.
        this.transform.localPosition = this.offScreenPosition;
    }

    private void HideMenu()
    {
        // Stopping by name works because every slide is started with the string overload of
        // StartCoroutine.
        StopCoroutine("SlideMenuIn");
        StopCoroutine("SlideBirdFlightMenu");
        StartCoroutine("SlideMenuOut");
    }

    private void ShowMenu()
    {
        this.menuBackground.enabled = true;

        StopCoroutine("SlideMenuOut");
        StopCoroutine("SlideBirdFlightMenu");
        StartCoroutine("SlideMenuIn");
    }

    private void SetBirdFightMenu()
    {
        StopCoroutine("SlideMenuOut");
        StopCoroutine("SlideMenuIn");
        StartCoroutine("SlideBirdFlightMenu");
    }

    private IEnumerator SlideMenuIn()
    {
        float t = 0f;
        while(t < 1f)
        {
            // Lerping from the current position toward the target eases out; at 60 fps t rises by
            // about 0.0125 a frame, so a slide runs about 80 frames, some 1.3 seconds.
            transform.localPosition = Vector3.Lerp(transform.localPosition, this.onScreenPosition, t);
            t += (Time.smoothDeltaTime * 0.75f);
            yield return null;
        }
    }

    private IEnumerator SlideMenuOut()
    {
        float t = 0f;
        while(t < 1f)
        {
            transform.localPosition = Vector3.Lerp(transform.localPosition, this.offScreenPosition, t);
            t += (Time.smoothDeltaTime * 0.75f);
            yield return null;
        }
    }

    private IEnumerator SlideBirdFlightMenu()
    {
        float t = 0f;
        while(t < 1f)
        {
            transform.localPosition = Vector3.Lerp(transform.localPosition, this.birdFlightPosition, t);
            t += (Time.smoothDeltaTime * 0.75f);
            yield return null;
        }
    }

    public void PlayPressed()
    {
        gameManager.StartFlight();
    }

    public void StopPressed()
    {
        gameManager.ShortCircuitPuzzle();
    }

    public void FullResetPressed()
    {
        gameManager.FullResetPuzzle();
    }

    public void MenuPressed()
    {
        gameManager.ReturnToLevelSelect();
    }

    public void PausePressed()
    {
        gameManager.PauseResumePressed();
    }
}
