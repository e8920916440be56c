/*
 * Drives the settings button's visibility and clickability from menu events, and toggles the
 * settings screen on click. The button starts hidden. It fades in when the title screen goes to
 * world select, and loses its collider while world transitions play. It is hidden during the
 * exit/quit prompt, when a level loads and after unlock-all, and fades back in on returning from a
 * level.
 */
using UnityEngine;

public class SettingsButton : SPBehavior {

    SettingsManager settingsManager;
    GameStateManager gameStateManager;
    SpriteRenderer spriteRenderer;
    Collider2D collider;
    bool buttonIsEnabled;

    private void OnEnable() {
        TitleScreen.OnGoToWorldSelect += OnGoToWorldSelect;

        LevelSelectManager.OnPreWorldSelect += OnPreWorldSelect;
        LevelSelectManager.OnSelectWorld += OnSelectWorld;
        LevelSelectManager.OnPreReturnToWorld += OnPreReturnToWorld;
        LevelSelectManager.OnReturnToWorld += OnReturnToWorld;
        LevelSelectManager.OnFromGameLevel += OnFromGameLevel;

        ExitButton.OnPreExitQuitButton += OnPreExitQuitButton;
        ExitButton.OnHideExitQuit += OnHideExitQuit;

        LevelSelectBird.OnLoadLevel += OnLoadLevel;

        QuitMenuButton.OnQuitGame += OnQuitGame;
        UnlockAllButton.OnUnlockAll += OnUnlockAll;
    }

    private void OnDisable() {
        TitleScreen.OnGoToWorldSelect -= OnGoToWorldSelect;

        LevelSelectManager.OnPreWorldSelect -= OnPreWorldSelect;
        LevelSelectManager.OnSelectWorld -= OnSelectWorld;
        LevelSelectManager.OnPreReturnToWorld -= OnPreReturnToWorld;
        LevelSelectManager.OnReturnToWorld -= OnReturnToWorld;
        LevelSelectManager.OnFromGameLevel -= OnFromGameLevel;

        ExitButton.OnPreExitQuitButton -= OnPreExitQuitButton;
        ExitButton.OnHideExitQuit -= OnHideExitQuit;

        LevelSelectBird.OnLoadLevel -= OnLoadLevel;
        QuitMenuButton.OnQuitGame -= OnQuitGame;
        UnlockAllButton.OnUnlockAll -= OnUnlockAll;
    }

    /// <summary>
    /// Sprite, collider and the enabled flag are switched on only in the fade's completion
    /// callback, so the button can't be clicked while it is fading in.
    /// </summary>
    private void OnGoToWorldSelect() {
        StartCoroutine(spriteRenderer.FadeInRoutine(
            0.0f,
            1.0f,
            1.0f,
            0.0f,
            () => {
                spriteRenderer.enabled = true;
                collider.enabled = true;
                buttonIsEnabled = true;
            }));
    }

    /// <summary>
    /// Clicks are blocked for the length of the colour transition, and OnSelectWorld turns them
    /// back on once the world is selected.
    /// </summary>
    private void OnPreWorldSelect(LevelSelectWorld w) {
        collider.enabled = false;
        StartCoroutine(spriteRenderer.ColorLerpExtraSmoothStep(Color.black, Color.white, .5f));
    }

    private void OnSelectWorld(LevelSelectWorld w) {
        collider.enabled = true;
    }

    private void OnPreReturnToWorld() {
        collider.enabled = false;
        StartCoroutine(spriteRenderer.ColorLerpExtraSmoothStep(Color.white, Color.black, 1.0f));
    }

    private void OnReturnToWorld() {
        collider.enabled = true;
    }

    private void OnPreExitQuitButton() {
        DisableButton();
    }

    private void OnHideExitQuit() {
        EnableButton();
    }

    /// <summary>
    /// Fades the sprite out over 0.5 seconds, then fully disables the button.
    /// </summary>
    private void OnLoadLevel(LevelSelectWorld.LevelSelectEnum w, int i) {
        StartCoroutine(spriteRenderer.FadeEaseOut(
            static_alpha: 1.0f,
            target_alpha: 0.0f,
            duration: 0.5f,
            delay: 0.0f,
            onCompleted: () => {
                DisableButton();
            }));
    }

    /// <summary>
    /// Fades the sprite back in over 0.5 seconds and restores clicks when the fade completes.
    /// </summary>
    private void OnFromGameLevel() {
        StartCoroutine(spriteRenderer.FadeEaseOut(
            static_alpha: 0.0f,
            target_alpha: 1.0f,
            duration: 0.5f,
            delay: 0.0f,
            onCompleted: () => {
                buttonIsEnabled = true;
                collider.enabled = true;
            }));
    }

    private void OnQuitGame() {
        buttonIsEnabled = false;
    }

    private void OnUnlockAll() {
        spriteRenderer.enabled = false;
        collider.enabled = false;
    }

    /// <summary>
    /// The lookups need scene objects tagged SettingsManager and GameStateManager. They run in
    /// Awake so the references exist before any event handler or click uses them.
    /// </summary>
    void Awake() {
        settingsManager = GameObject.FindGameObjectWithTag("SettingsManager").GetComponent<SettingsManager>();
        gameStateManager = GameObject.FindGameObjectWithTag("GameStateManager").GetComponent<GameStateManager>();
        spriteRenderer = this.GetComponent<SpriteRenderer>();
        collider = this.GetComponent<Collider2D>();
    }

    void Start() {
        spriteRenderer.enabled = false;
        collider.enabled = false;
    }

    void EnableButton() {
        spriteRenderer.enabled = true;
        collider.enabled = true;
        buttonIsEnabled = true;
    }
    
    void DisableButton() {
        spriteRenderer.enabled = false;
        collider.enabled = false;
        buttonIsEnabled = false;
    }

    /// <summary>
    /// Works as a toggle: if the game is in the Settings state the click closes settings, and in
    /// any other state it opens them.
    /// </summary>
    void OnMouseDown() {
        if (gameStateManager.gameState == GameStateManager.GameState.Settings) {
            settingsManager.HideSettings();
        } else {
            settingsManager.ShowSettings();
        }
    }
}
