/*
 * Runs the world-select and level-select menus. It reacts to static events from the title screen,
 * settings, level loading, level birds, the game manager, the mouse cursor and the exit button,
 * and moves gameStateManager.gameState between WorldSelect and LevelSelect. ReadInputRoutine reads
 * the keyboard once per frame while inputIsEnabled stays true, so transitions first clear that
 * flag and, where they restore it, do so only after their animations finish. Transitions are
 * coroutines that ease the tree, side panels and background, redirect particles and raise this
 * class's own static events at fixed points. highlightedWorld and highlightedLevel hold the
 * keyboard cursor, with -1 meaning nothing is highlighted, and music fades in and out through
 * FadeAudio.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class LevelSelectManager : SPBehavior
{
    /// <summary>
    /// All worlds in unlock order. Index 0 is always treated as unlocked, and WorldLockManagement
    /// reads that entry to build unlockedWorldList, so this list must hold at least one world.
    /// </summary>
    public List<LevelSelectWorld> levelSelectWorldList = new List<LevelSelectWorld>();
    /// <summary>
    /// Rebuilt by WorldLockManagement on each call. highlightedWorld indexes this list, not
    /// levelSelectWorldList, so the world keys only cycle through unlocked worlds.
    /// </summary>
    public List<LevelSelectWorld> unlockedWorldList = new List<LevelSelectWorld>();
    private GameManager gameManager;
    private GameStateManager gameStateManager;
    private PauseMenuManager pauseMenuManager;
    private SettingsManager settingsManager;
    public InfoTextPosition infoTextPosition = InfoTextPosition.TopLeft;
    /// <summary>
    /// The world whose levelBirdList the LevelSelect keys walk. GoToLevelsRoutine sets it before
    /// its first wait, and OnBackToLevelSelect reuses it to reopen the same world.
    /// </summary>
    public LevelSelectWorld activeWorld;
    /// <summary>
    /// Index into unlockedWorldList, or -1 for none. The -1 value also keeps Return from opening a
    /// world.
    /// </summary>
    private int highlightedWorld = -1;
    /// <summary>
    /// Index into activeWorld.levelBirdList, or -1 for none. It is reset on each world entry and
    /// exit, so an index from another world is not carried over.
    /// </summary>
    private int highlightedLevel = -1;
    public TypogenicText labelText = null;
    private Renderer labelTextRenderer;
    public TypogenicText levelInfoText = null;
    private Renderer levelInfoTextRenderer;
    public SpriteRenderer infoTextBG;
    /// <summary>
    /// Gates ReadInputRoutine. Clearing it ends that loop at its next frame check, and EnableInput
    /// only starts a new loop while it is false.
    /// </summary>
    private bool inputIsEnabled = false;
    public SpriteRenderer levelSelectTree;
    private float levelSelectTreeY = 5.0f;
    private MouseCursor mouseCursor;
    public SpriteRenderer lsBG;
    public SpriteRenderer lsLeft;
    public SpriteRenderer lsRight;
    public ParticleSystem particleSystem;
    public List<SpriteRenderer> maskFaders = new List<SpriteRenderer>();
    public SpriteRenderer fadeScreen;
    private ExitButton exitButton;
    /// <summary>
    /// Set by OnBackToLevelSelect so the next GoToLevelsRoutine also fades fadeScreen and raises
    /// OnFromGameLevel. It is cleared once the background is shown.
    /// </summary>
    private bool fromGameLevel = false;

    /// <summary>
    /// Passed to both tree moves, into the level screen and back out, so they share one timing
    /// setting.
    /// </summary>
    float treeMoveSpeed = 0.4f;

    bool mouseIsEnabled;

    AudioSource audioSource;

    public delegate void EnableLevelSelectDelegate();

    /// <summary>
    /// Static, like the other events here, so handlers are shared by all instances, and each is
    /// raised only after a null check. FadeCutout raises this one once the mask faders are done.
    /// </summary>
    public static event EnableLevelSelectDelegate OnEnableLevelSelect;

    public delegate void PreReturnToWorldSelectDelegate();

    /// <summary>
    /// Raised at the start of BackToWorldSelect, before any animation. OnReturnToWorld follows only
    /// after the tree has eased back.
    /// </summary>
    public static event PreReturnToWorldSelectDelegate OnPreReturnToWorld;

    public delegate void ReturnToWorldSelectDelegate();

    public static event ReturnToWorldSelectDelegate OnReturnToWorld;

    public delegate void SelectWorldDelegate(LevelSelectWorld w);

    /// <summary>
    /// Raised at the end of GoToLevelsRoutine, after the background panels are in, with the world
    /// just entered.
    /// </summary>
    public static event SelectWorldDelegate OnSelectWorld;

    public delegate void PreWorldSelectDelegate(LevelSelectWorld w);

    /// <summary>
    /// Raised first in GoToLevelsRoutine, before activeWorld changes, with the world about to be
    /// entered.
    /// </summary>
    public static event PreWorldSelectDelegate OnPreWorldSelect;

    public delegate void FromGameLevelOverDelegate();

    /// <summary>
    /// Raised only when levels are entered through OnBackToLevelSelect, at the same moment the
    /// fadeScreen fade starts.
    /// </summary>
    public static event FromGameLevelOverDelegate OnFromGameLevel;

    public enum InfoTextPosition
    {
        TopLeft,
        TopRight,
        BottomLeft,
        BottomRight
    }

    public int HighlightedWorld
    {
        get { return highlightedWorld; }
        set { highlightedWorld = value; }
    }

    public int HighlightedLevel
    {
        get { return highlightedLevel; }
        set { highlightedLevel = value; }
    }

    public bool MouseIsEnabled
    {
        get { return mouseIsEnabled; }
    }

    private void OnEnable()
    {
        // Every subscription here has a matching removal in OnDisable. The events are static, so a
        // missed removal would keep invoking this component after it is disabled.
        TitleScreen.OnGoToWorldSelect += OnGoToWorldSelect;

        SettingsManager.OnShowSettings += OnShowSettings;

        SettingsManager.OnHideSettings += OnHideSettings;

        LevelLoadingManager.OnPreMoveToLevel += OnPreMoveToLevel;

        LevelLoadingManager.OnMoveToLevel += OnMoveToLevel;

        LevelSelectBird.OnLoadLevel += OnLoadLevel;

        GameManager.OnBackToLevelSelect += OnBackToLevelSelect;

        //Mouse Cursor
        MouseCursor.OnMouseHasMoved += OnMouseHasMoved;

        ExitButton.OnExitQuitButton += OnExitQuitButton;
    }

    private void OnDisable()
    {
        TitleScreen.OnGoToWorldSelect -= OnGoToWorldSelect;

        SettingsManager.OnShowSettings -= OnShowSettings;

        SettingsManager.OnHideSettings -= OnHideSettings;

        LevelLoadingManager.OnPreMoveToLevel -= OnPreMoveToLevel;

        LevelLoadingManager.OnMoveToLevel -= OnMoveToLevel;

        LevelSelectBird.OnLoadLevel -= OnLoadLevel;

        GameManager.OnBackToLevelSelect -= OnBackToLevelSelect;

        //Mouse Cursor
        MouseCursor.OnMouseHasMoved -= OnMouseHasMoved;

        ExitButton.OnExitQuitButton -= OnExitQuitButton;
    }

    private void OnShowSettings(GameStateManager.GameState s)
    {
    }

    private void OnHideSettings(GameStateManager.GameState ps)
    {
        // Restores the state handed back by the settings screen, so keys resume in whichever menu
        // was open. ManageInput does nothing for any other state.
        gameStateManager.gameState = ps;
    }

    private void OnGoToWorldSelect()
    {
        ShowWorldSelectScreen();

        //Fade into music
        if (audioSource.isPlaying == false)
        {
            // Starts the music silent so FadeAudio can raise it to 0.55 over one second. This is
            // skipped when music is already playing, so its volume is kept.
            audioSource.volume = 0;
            audioSource.Play();
            StartCoroutine(FadeAudio(0.0f, 0.55f, 1.0f, null));
        }
        
    }

    private void OnPreMoveToLevel()
    {
    }

    private void OnMoveToLevel()
    {
        // Stops emission and sends live particles straight down at speed 25 so the screen clears
        // as the level loads. The array is sized from particleCount, and only the count actually
        // read back is written.
        particleSystem.Stop();

        var ps = new ParticleSystem.Particle[particleSystem.particleCount];
        var psCount = particleSystem.GetParticles(ps);

        for (var i = 0; i < psCount; i++)
        {
            ps[i].velocity = new Vector3(1.0f, -25.0f, 0.0f);
        }

        particleSystem.SetParticles(ps, psCount);

        // Ends ReadInputRoutine at its next frame check. The background panels are hidden at once
        // rather than animated.
        inputIsEnabled = false;
        HideBackgroud();
    }

    private void OnLoadLevel(LevelSelectWorld.LevelSelectEnum w, int i)
    {
        //Fade out world music
        if (audioSource.isPlaying == true)
        {
            // The start volume is read when this call is made, so the fade runs from the current
            // level down to zero over about 1.33 seconds (1 / 0.75). The source is stopped when
            // the fade is done.
            StartCoroutine(FadeAudio(audioSource.volume, 0.0f, 0.75f, () => {      audioSource.Stop();  }));
        }

        // With input off, keys can no longer move the highlight or load another level while this
        // one loads.
        labelTextRenderer.enabled = false;
        inputIsEnabled = false;
        HideLevelInfoText();
    }

    private void OnBackToLevelSelect()
    {
        fromGameLevel = true;
        // StartCoroutine runs ReadInputRoutine up to its first yield, so one ManageInput pass
        // happens now. SelectWorld then clears inputIsEnabled, that loop ends next frame, and
        // GoToLevelsRoutine starts reading again once the background is in.
        EnableInput();
        SelectWorld(activeWorld);


        //Fade into music
        if (audioSource.isPlaying == false)
        {
            // Same fade as OnGoToWorldSelect, from zero to 0.55 over one second. It only runs if
            // the music is stopped, as OnLoadLevel leaves it after its fade-out.
            audioSource.volume = 0;
            audioSource.Play();
            StartCoroutine(FadeAudio(audioSource.volume, 0.55f, 1.0f, null));
        }
    
    }

    private void OnMouseHasMoved()
    {
        // Mouse movement only clears the highlight visuals. The stored index is kept, so the next
        // key press steps on from where the keyboard left off.
        if (gameStateManager.gameState == GameStateManager.GameState.WorldSelect)
        {
            UnHighlightAllWorlds();
        }

        if (gameStateManager.gameState == GameStateManager.GameState.LevelSelect)
        {
            UnHighlightAllLevels();
        }
    }

    private void OnExitQuitButton(GameStateManager.GameState ps, GameStateManager.GameState gs)
    {
        // Clears both keyboard cursors so the next key press starts from none.
        highlightedLevel = -1;
        highlightedWorld = -1;
    }

    private void Awake()
    {
        // Each lookup expects a tagged object carrying that component. If the tagged object is
        // missing, the GetComponent call throws here.
        exitButton = GameObject.FindGameObjectWithTag("ExitButton").GetComponent<ExitButton>();
        gameManager = GameObject.FindGameObjectWithTag("GameManager").GetComponent<GameManager>();
        gameStateManager = GameObject.FindGameObjectWithTag("GameStateManager").GetComponent<GameStateManager>();
        settingsManager = GameObject.FindGameObjectWithTag("SettingsManager").GetComponent<SettingsManager>();
        mouseCursor = GameObject.FindGameObjectWithTag("MouseCursor").GetComponent<MouseCursor>();

        // The music source lives on this same GameObject. labelText and levelInfoText must be
        // assigned before Awake runs, because their renderers are fetched here.
        audioSource = GetComponent<AudioSource>();

        labelTextRenderer = labelText.GetComponent<Renderer>();

        levelInfoTextRenderer = levelInfoText.GetComponent<Renderer>();

        
    }

    private void Start()
    {
        // Everything starts hidden. The side panels sit at x -10 and 10, the same spots
        // BackToWorldSelect returns them to, and ShowBackgroundRoutine eases them in to zero.
        labelTextRenderer.enabled = false;

        levelSelectTree.enabled = false;
        lsBG.enabled = false;
        lsLeft.enabled = false;
        lsRight.enabled = false;

        lsLeft.transform.localPosition = new Vector3(-10.0f, 0.0f, 0.0f);
        lsRight.transform.localPosition = new Vector3(10.0f, 0.0f, 0.0f);

        levelSelectTreeY = levelSelectTree.transform.position.y;

        levelInfoTextRenderer.enabled = false;
        infoTextBG.enabled = false;
    }

    private void ShowWorldSelectScreen()
    {
        // Rebuilds unlockedWorldList before the state changes, so the world keys index the current
        // unlock set.
        WorldLockManagement();

        // Input is not enabled here. FadeCutout turns it on at its end, at least two seconds later
        // (1.0 + 0.5 + 0.5 of waits plus the fade).
        StartCoroutine(FadeCutout());

        gameStateManager.gameState = GameStateManager.GameState.WorldSelect;

        highlightedWorld = -1;

        labelText.Text = "select world";
    }

    private void HideLevelSelectScreen()
    {
    }

    private void EnableInput()
    {
        // A loop is only started while the flag is off, so a call while reading is active adds no
        // second loop.
        if (inputIsEnabled == false)
        {
            inputIsEnabled = true;
            StartCoroutine(ReadInputRoutine());
        }
    }

    private void ManageInput()
    {
        switch (gameStateManager.gameState)
        {
            case GameStateManager.GameState.WorldSelect:

                // Up
                if (Input.GetKeyDown(KeyCode.UpArrow) ||
                    Input.GetKeyDown(KeyCode.LeftArrow) ||
                    Input.GetKeyDown(KeyCode.H) ||
                    Input.GetKeyDown(KeyCode.K) ||
                    Input.GetKeyDown(KeyCode.W) ||
                    Input.GetKeyDown(KeyCode.A))
                {
                    // Wraps around. With three unlocked worlds and nothing highlighted, -1 becomes
                    // -2 and then 2, so the first up press lands on the last world; the first down
                    // press goes from -1 to 0.
                    highlightedWorld--;

                    if (highlightedWorld < 0)
                    {
                        highlightedWorld = unlockedWorldList.Count - 1;
                    }

                    HighlightWorld();
                }

                // Down
                if (Input.GetKeyDown(KeyCode.DownArrow) ||
                    Input.GetKeyDown(KeyCode.RightArrow) ||
                    Input.GetKeyDown(KeyCode.L) ||
                    Input.GetKeyDown(KeyCode.J) ||
                    Input.GetKeyDown(KeyCode.S) ||
                    Input.GetKeyDown(KeyCode.D))
                {
                    highlightedWorld++;

                    if (highlightedWorld > unlockedWorldList.Count - 1)
                    {
                        highlightedWorld = 0;
                    }

                    HighlightWorld();
                }

                // Return opens the highlighted entry of unlockedWorldList. A value of -1 means
                // nothing has been chosen yet.
                if (Input.GetKeyDown(KeyCode.Return) && highlightedWorld != -1)
                {
                    unlockedWorldList[highlightedWorld].GoToWorld();
                    highlightedLevel = -1;
                }

                if (Input.GetKeyDown(KeyCode.Escape) || Input.GetKeyDown(KeyCode.I))
                {
                    exitButton.ShowPreQuit();
                }

                break;

            case GameStateManager.GameState.LevelSelect:

                // Up
                if (Input.GetKeyDown(KeyCode.LeftArrow) ||
                    Input.GetKeyDown(KeyCode.H) ||
                    Input.GetKeyDown(KeyCode.A))
                {
                    // Left and right step one level and wrap around the ends of
                    // activeWorld.levelBirdList, like the world keys.
                    highlightedLevel--;

                    if (highlightedLevel < 0)
                    {
                        highlightedLevel = activeWorld.levelBirdList.Count - 1;
                    }

                    HighlightLevel();
                }

                // Down
                if (Input.GetKeyDown(KeyCode.RightArrow) ||
                    Input.GetKeyDown(KeyCode.L) ||
                    Input.GetKeyDown(KeyCode.D))
                {
                    highlightedLevel++;

                    if (highlightedLevel > activeWorld.levelBirdList.Count - 1)
                    {
                        highlightedLevel = 0;
                    }

                    HighlightLevel();
                }

                // Top row
                if (Input.GetKeyDown(KeyCode.UpArrow) ||
                    Input.GetKeyDown(KeyCode.K) ||
                    Input.GetKeyDown(KeyCode.W))
                {
                    // Up and down jump ten levels and clamp rather than wrap. With 25 levels, 18 +
                    // 10 gives 28, clamped to 24. From none, up gives -11, clamped to 0, and down
                    // gives 9.
                    highlightedLevel -= 10;

                    if (highlightedLevel < 0)
                    {
                        highlightedLevel = 0;
                    }

                    HighlightLevel();
                }

                // Bottom row
                if (Input.GetKeyDown(KeyCode.DownArrow) ||
                    Input.GetKeyDown(KeyCode.J) ||
                    Input.GetKeyDown(KeyCode.S))
                {
                    highlightedLevel += 10;

                    // Clamps to the last level, so a jump from a short final row still lands on a
                    // level.
                    if (highlightedLevel > activeWorld.levelBirdList.Count - 1)
                    {
                        highlightedLevel = activeWorld.levelBirdList.Count - 1;
                    }

                    HighlightLevel();
                }

                if (Input.GetKeyDown(KeyCode.Escape))
                {
                    // BackToWorldSelect resets highlightedLevel to -1, so a Return pressed in the
                    // same frame finds nothing to load below.
                    BackToWorldSelect();
                }

                if (Input.GetKeyDown(KeyCode.Return) && highlightedLevel != -1)
                {
                    activeWorld.levelBirdList[highlightedLevel].LoadBirdLevel();
                }

                break;
        }
    }

    private IEnumerator ReadInputRoutine()
    {
        // Runs ManageInput once per frame until inputIsEnabled is cleared. The flag is checked
        // before each pass, so a loop ends at most one frame after the flag drops.
        while (inputIsEnabled)
        {
            ManageInput();

            yield return null;
        }
    }

    private void HighlightWorld()
    {
        // Clears every world first so only one stays highlighted. highlightedWorld must already be
        // a valid index into unlockedWorldList.
        UnHighlightAllWorlds();

        unlockedWorldList[highlightedWorld].HighlightWorld();
    }

    private void UnHighlightAllWorlds()
    {
        for (int i = 0; i < unlockedWorldList.Count; i++)
        {
            unlockedWorldList[i].UnHighlightWorld();
        }
    }

    private void HighlightLevel()
    {
        // Same pattern for levels. It needs activeWorld set and highlightedLevel inside its bird
        // list.
        UnHighlightAllLevels();

        activeWorld.levelBirdList[highlightedLevel].HighlightLevel();
    }

    private void UnHighlightAllLevels()
    {
        for (int i = 0; i < activeWorld.levelBirdList.Count; i++)
        {
            activeWorld.levelBirdList[i].UnHighlightLevel();
        }
    }

    public void BackToWorldSelect()
    {
        // Does nothing outside LevelSelect, so neither Escape nor an outside caller can run the
        // return animation from the world menu.
        if (gameStateManager.gameState == GameStateManager.GameState.LevelSelect)
        {
            inputIsEnabled = false;

            particleSystem.Stop();
            var ps = new ParticleSystem.Particle[particleSystem.particleCount];
            var psCount = particleSystem.GetParticles(ps);

            for (var i = 0; i < psCount; i++)
            {
                // Particles drift down at 3.5, much slower than the 25 used when a level loads.
                ps[i].velocity = new Vector3(1.0f, -3.5f, 0.0f);
            }

            particleSystem.SetParticles(ps, psCount);

            levelSelectTree.enabled = true;

            labelTextRenderer.enabled = false;

            // Both cursors are reset so the world menu opens with nothing highlighted.
            labelText.Text = "select world";
            highlightedLevel = -1;
            highlightedWorld = -1;

            if (OnPreReturnToWorld != null)
            {
                OnPreReturnToWorld();
            }

            // The background fades to zero over 0.5, and the panels slide back to x -10 and 10
            // over 0.7. Those are the spots Start gave them, ready for the next
            // ShowBackgroundRoutine.
            StartCoroutine(lsBG.FadeEaseOut(lsBG.color.a, 0, 0.5f));

            StartCoroutine(lsLeft.transform.ExtraSmoothStep(lsLeft.transform.localPosition, new Vector3(-10.0f, 0.0f, 0.0f), 0.7f));
            StartCoroutine(lsRight.transform.ExtraSmoothStep(lsRight.transform.localPosition, new Vector3(10.0f, 0.0f, 0.0f), 0.7f));

            // Unlocks are recomputed now, so any change reported by IsNextWorldUnlocked is picked
            // up before the world menu takes keys.
            WorldLockManagement();

            // The tree rises to y -0.49. The state switch to WorldSelect, the label and input all
            // wait for the completion callback, after the tree arrives.
            StartCoroutine(levelSelectTree.transform.EaseOut(levelSelectTree.transform.position,
                                                             new Vector3(levelSelectTree.transform.position.x,
                                                                         -0.49f,
                                                                         levelSelectTree.transform.position.z),
                                                             treeMoveSpeed,
                                                             0.0f,
                                                             () =>
                                                             {
                                                                 if (OnReturnToWorld != null)
                                                                 {
                                                                     OnReturnToWorld();
                                                                 }

                                                                 labelTextRenderer.enabled = true;
                                                                 gameStateManager.gameState = GameStateManager.GameState.WorldSelect;
                                                                 EnableInput();
                                                             }));
        }
    }

    private IEnumerator FadeCutout()
    {
        // The tree shows at once, while the mask faders stay up for one second before fading.
        levelSelectTree.enabled = true;

        yield return new WaitForSeconds(1.0f);

        // Every fader is reset to opaque white first. Then the first four are faded, each started
        // with its own arguments, and the routine waits only for the fourth; the list needs at
        // least four entries.
        for (int i = 0; i < maskFaders.Count; i++)
        {
            maskFaders[i].enabled = true;

            maskFaders[i].color = new Color(1.0f,
                                            1.0f,
                                            1.0f,
                                            1.0f);
        }

        StartCoroutine(maskFaders[0].FadeOutRoutine(1.0f, 0.0f, 0.25f));
        StartCoroutine(maskFaders[1].FadeOutRoutine(1.0f, 0.0f, 0.5f));
        StartCoroutine(maskFaders[2].FadeOutRoutine(1.0f, 0.0f, 0.15f));
        yield return StartCoroutine(maskFaders[3].FadeOutRoutine(1.0f, 0.0f, 0.5f, 0.5f));

        yield return new WaitForSeconds(0.5f);

        // Raised half a second after the fourth fader finishes.
        if (OnEnableLevelSelect != null)
        {
            OnEnableLevelSelect();
        }

        // Grants the achievement once: only when the key exists and still holds 0. The key is set
        // to 1 before the grant, so later visits skip it.
        if (PlayerPrefsUtility.HasEncryptedKey("unlockcity") &&
            PlayerPrefsUtility.GetEncryptedInt("unlockcity") == 0)
        {
            PlayerPrefsUtility.SetEncryptedInt("unlockcity", 1);
            GameManager.UnlockAchievement("unlockcity");
        }

        yield return new WaitForSeconds(0.5f);

        // The label and input return another half second later, which is when the world keys start
        // working.
        labelTextRenderer.enabled = true;

        EnableInput();
    }

    public void SelectWorld(LevelSelectWorld w)
    {
        // Input stops at once, and the state switches to LevelSelect now, before any animation.
        inputIsEnabled = false;
        gameStateManager.gameState = GameStateManager.GameState.LevelSelect;
        HideLevelInfoText();
        // The coroutine runs up to its first wait within this call. So OnPreWorldSelect has been
        // raised and activeWorld is already w when SelectWorld returns.
        StartCoroutine(GoToLevelsRoutine(w));

        labelTextRenderer.enabled = false;

        // Restarts the emission that OnMoveToLevel or BackToWorldSelect stopped.
        particleSystem.Play();
    }

    private IEnumerator ShowBackgroundRoutine()
    {
        // Not awaited. The background alpha climbs from 0 to 0.45 at 0.15 per second, about three
        // seconds, so it keeps fading after the panels' 0.4 ease-in ends and this routine returns.
        StartCoroutine(FadeInRoutine(lsBG, 0.0f, 0.45f, 0.15f, 0.0f));

        lsLeft.enabled = true;
        lsRight.enabled = true;

        StartCoroutine(lsLeft.transform.EaseIn(lsLeft.transform.localPosition,
                                               Vector3.zero,
                                               0.4f));

        // Only the right panel is awaited; both eases take 0.4 from the same start, so they finish
        // together.
        yield return StartCoroutine(lsRight.transform.EaseIn(lsRight.transform.localPosition,
                                                             Vector3.zero,
                                                             0.4f));
    }

    /// <summary>
    /// st is the starting alpha, end the target, s the rise per second and d a delay before the
    /// rise starts; the sprite is shown at alpha st during the delay. The loop only ends if s is
    /// positive or st already reaches end.
    /// </summary>
    private IEnumerator FadeInRoutine(SpriteRenderer sp, float st, float end, float s, float d)
    {
        sp.color = new Color(sp.color.r,
                             sp.color.g,
                             sp.color.b,
                             st);

        sp.enabled = true;

        yield return new WaitForSeconds(d);

        float a = sp.color.a;

        while (a < end)
        {
            a = a + Time.deltaTime * s;

            sp.color = new Color(sp.color.r,
                                 sp.color.g,
                                 sp.color.b,
                                 a);

            yield return null;
        }

        // The last frame can overshoot end, so alpha is set to end exactly. When st already
        // reaches end, the loop is skipped and this line sets the alpha directly.
        sp.color = new Color(sp.color.r,
                             sp.color.g,
                             sp.color.b,
                             end);
    }

    private IEnumerator GoToLevelsRoutine(LevelSelectWorld w)
    {
        if (OnPreWorldSelect != null)
        {
            OnPreWorldSelect(w);
        }

        // A world entered fresh starts with no level highlighted.
        highlightedLevel = -1;

        // The tree slides to y -11 without being waited on. The panels start 0.3 seconds later.
        StartCoroutine(levelSelectTree.transform.EaseOut(levelSelectTree.transform.position, new Vector3(levelSelectTree.transform.position.x, -11.0f, levelSelectTree.transform.position.z), treeMoveSpeed, 0.0f));

        activeWorld = w;

        yield return new WaitForSeconds(0.3f);

        if (fromGameLevel)
        {
            // Only after returning from a level: the fade screen eases from full alpha to zero,
            // and OnFromGameLevel is raised alongside.
            StartCoroutine(fadeScreen.FadeEaseIn(1.0f, 0.0f, 0.2f, 1.0f));

            if (OnFromGameLevel != null)
            {
                OnFromGameLevel();
            }
        }

        yield return StartCoroutine(ShowBackgroundRoutine());

        // Cleared only after the background is in, so each return from a level fades fadeScreen
        // once.
        fromGameLevel = false;

        // The label text, input and the OnSelectWorld call all sit inside this check, so they
        // happen together once the panels are in place.
        if (OnSelectWorld != null)
        {
            labelTextRenderer.enabled = true;

            labelText.Text = "select level";
            inputIsEnabled = true;
            StartCoroutine(ReadInputRoutine());
            OnSelectWorld(w);
        }
    }

    private void HideBackgroud()
    {
        // Hidden at once with no fade, unlike the eased exit in BackToWorldSelect.
        lsBG.enabled = false;
        lsLeft.enabled = false;
        lsRight.enabled = false;
    }

    public void ShowLevelInfoText(int attempts, string timeText, Vector3 birdPos, InfoTextPosition pos)
    {
        // For example, "Attempts: 3\nTime: " followed by timeText on the second line.
        levelInfoText.Text = "Attempts: "
                                     + attempts + "\nTime: " +
                                     timeText;

        // The text and its backing sprite are shown together here and hidden together by
        // HideLevelInfoText.
        levelInfoTextRenderer.enabled = true;

        infoTextBG.enabled = true;

        switch (pos)
        {
            // Top positions sit 1.45 above the bird and 1.25 to the side. Bottom positions sit 0.5
            // below and 1.0 to the side. Each keeps the bird's z.
            case InfoTextPosition.TopLeft:
                levelInfoText.transform.position = new Vector3(birdPos.x - 1.25f,
                                                               birdPos.y + 1.45f,
                                                               birdPos.z);
                break;
            case InfoTextPosition.TopRight:
                levelInfoText.transform.position = new Vector3(birdPos.x + 1.25f,
                                                               birdPos.y + 1.45f,
                                                               birdPos.z);
                break;
            case InfoTextPosition.BottomLeft:
                levelInfoText.transform.position = new Vector3(birdPos.x - 1.0f,
                                                               birdPos.y - 0.5f,
                                                               birdPos.z);
                break;
            case InfoTextPosition.BottomRight:
                levelInfoText.transform.position = new Vector3(birdPos.x + 1.0f,
                                                               birdPos.y - 0.5f,
                                                               birdPos.z);
                break;
        }
    }

    public void HideLevelInfoText()
    {
        levelInfoTextRenderer.enabled = false;
        infoTextBG.enabled = false;
    }

    public void ShowWorldInfoText(int solvedLevels, int levelCount, Vector3 worldPos, InfoTextPosition pos)
    {
        // For example, 4 solved of 12 gives "4/12" above "completed".
        levelInfoText.Text = solvedLevels + "/" + levelCount + "\ncompleted";

        levelInfoTextRenderer.enabled = true;

        infoTextBG.enabled = true;

        // Only the top positions are handled. BottomLeft or BottomRight leaves the text wherever
        // it was last placed.
        switch (pos)
        {
            case InfoTextPosition.TopLeft:
                levelInfoText.transform.position = new Vector3(worldPos.x - 1.0f,
                                                               worldPos.y + 1.25f,
                                                               worldPos.z);
                break;
            case InfoTextPosition.TopRight:
                levelInfoText.transform.position = new Vector3(worldPos.x + 1.0f,
                                                               worldPos.y + 1.25f,
                                                               worldPos.z);
                break;
        }
    }

    private void WorldLockManagement()
    {
        // In both branches, world 0 is unlocked and listed first. The list is cleared first so
        // repeated calls don't duplicate entries, and statuses are only ever set to Unlocked here.
        if (PlayerPrefsUtility.GetEncryptedInt("unlockall") == 1)
        {
            unlockedWorldList.Clear();
            levelSelectWorldList[0].worldLockedStatus = LevelSelectWorld.WorldLockedStatus.Unlocked;
            unlockedWorldList.Add(levelSelectWorldList[0]);

            // With unlockall set, every following world is added, so the list matches
            // levelSelectWorldList.
            for (int i = 0; i < levelSelectWorldList.Count; i++)
            {
                if (i + 1 < levelSelectWorldList.Count)
                {
                    levelSelectWorldList[i + 1].worldLockedStatus = LevelSelectWorld.WorldLockedStatus.Unlocked;
                    unlockedWorldList.Add(levelSelectWorldList[i + 1]);
                }
            }
        }
        else
        {
            unlockedWorldList.Clear();
            levelSelectWorldList[0].worldLockedStatus = LevelSelectWorld.WorldLockedStatus.Unlocked;
            unlockedWorldList.Add(levelSelectWorldList[0]);

            for (int i = 0; i < levelSelectWorldList.Count; i++)
            {
                // Each world's check only decides the world right after it. If the first three of
                // four worlds return true, false, true, the list holds worlds 0, 1 and 3, in
                // levelSelectWorldList order.
                if (levelSelectWorldList[i].IsNextWorldUnlocked())
                {
                    // Guards the last world, which has no successor to unlock.
                    if (i + 1 < levelSelectWorldList.Count)
                    {
                        levelSelectWorldList[i + 1].worldLockedStatus = LevelSelectWorld.WorldLockedStatus.Unlocked;
                        unlockedWorldList.Add(levelSelectWorldList[i + 1]);
                    }
                }
            }
        }
    }

    IEnumerator FadeAudio(float startVol, float endVolume, float fadeSpeed, Action onComplete)
    {
        // Runs for 1 / fadeSpeed seconds: currentLerpTime climbs by fadeSpeed per second and is
        // capped at 1, so the loop only ends if fadeSpeed is positive.
        float currentLerpTime = 0;
        float lerpTime = 1;
        float t = 0;
        // This zero is replaced in the first loop pass, before the first yield, by the lerp from
        // startVol.
        audioSource.volume = 0;

        while (t < 1)
        {
            currentLerpTime += Time.deltaTime * fadeSpeed;
            if (currentLerpTime > lerpTime)
            {
                currentLerpTime = lerpTime;
            }

            t = currentLerpTime / lerpTime;
            // Smoothstep easing. At t = 0.5 this gives 0.5 * 0.5 * 2 = 0.5; at t = 0.25 it gives
            // 0.15625, so a fade to 0.55 is at about 0.086 a quarter of the way in.
            t = t * t * (3f - 2f * t);
            audioSource.volume = Mathf.Lerp(startVol, endVolume, t);
            yield return null;
        }

        // Runs once the volume has reached endVolume. OnLoadLevel uses it to stop the source.
        onComplete?.Invoke();
    }
}
