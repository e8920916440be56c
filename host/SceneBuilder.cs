// Part of the start (host/): the console program that builds the game's scenes in code and runs
// them on the engine stand-in. Not part of Unity. This file builds the two scenes — the loader
// scene "Loader" and the game scene "BirdGameScene" — and the prefabs the game instantiates, in
// place of the Unity scene and prefab files.
// Art is blank: named Sprite and AudioClip objects with no content.

using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.Audio;
using UnityStandardAssets.ImageEffects;
using Object = UnityEngine.Object;

/// <summary>
/// Builds the scenes in code and registers them with the engine driver.
/// The start and the tests call <see cref="Start"/>, which resets the driver, calls <see cref="Register"/>
/// and loads "Loader".
/// </summary>
public static class SceneBuilder
{
    public const string LoaderSceneName = "Loader";
    public const string GameSceneName = "BirdGameScene";

    // Camera: orthographic size 5.5 at 16:9 shows x in [-9.78, 9.78] and y in [-5.5, 5.5]: the pointer
    // reaches BirdBucket's show lines (y 5.25, -5.1) and the tucked bucket's birds stay out of view.
    public const float CameraSize = 5.5f;

    // Staff prefab geometry: rows at local y -0.5 + 0.25 i.
    public const int RowCount = 15;
    public const float RowBottomY = -0.5f;
    public const float RowStep = 0.25f;
    // Flight birds start just inside the nests; the nests sit further out on each side, so a bird
    // never starts on (or flies through) a nest on its own side. Heights: above the top row and below
    // the bottom row, inside the staff birds' rays (5 units from 0.25 off the bird).
    public const float FlightStartX = 7.6f;
    public const float NestX = 8.4f;
    public const float AboveY = 3.5f;
    public const float BelowY = -1f;

    // World select: up to four worlds in a 2 x 2 grid. Level select: 10 level birds per row
    // (the keyboard moves +-10 for up and down).
    public static readonly Vector3[] WorldPositions =
    {
        new Vector3(-4.5f, 1.6f, 0f), new Vector3(4.5f, 1.6f, 0f),
        new Vector3(-4.5f, -2.4f, 0f), new Vector3(4.5f, -2.4f, 0f),
    };
    public const int LevelBirdsPerRow = 10;
    public const float LevelBirdStartX = -6.75f;
    public const float LevelBirdSpacingX = 1.5f;
    public const float LevelBirdTopY = 2.8f;
    public const float LevelBirdSpacingY = 1.6f;

    /// <summary>The options the last Register call was given.</summary>
    public static HostOptions Options { get; private set; }

    /// <summary>Prefabs made by the last game-scene build (for tests and the start).</summary>
    public static ScenePrefabs Prefabs { get; private set; }

    /// <summary>Registers "Loader" and "BirdGameScene" with the engine driver.</summary>
    public static void Register(HostOptions o)
    {
        Options = o ?? new HostOptions();
        HostOptions opts = Options;
        EngineDriver.RegisterScene(LoaderSceneName, () => BuildLoaderScene(opts));
        EngineDriver.RegisterScene(GameSceneName, () => BuildGameScene(opts));
    }

    /// <summary>
    /// Everything the start does before reading commands: resets the engine, creates the data
    /// folder and makes it Application.dataPath, sets 1/60 s frames and the seed, registers the
    /// scenes and builds the loader scene (which opens "BirdGameScene" after about a second).
    /// </summary>
    public static void Start(HostOptions o)
    {
        o = o ?? new HostOptions();
        Directory.CreateDirectory(o.DataDir);
        EngineDriver.Reset();
        if (o.Seed.HasValue)
            EngineDriver.Seed(o.Seed.Value);
        EngineDriver.DataPath = Path.GetFullPath(o.DataDir);
        EngineDriver.DeltaTime = 1f / 60f;
        Register(o);
        EngineDriver.LoadScene(LoaderSceneName);
    }

    // ------------------------------------------------------------------------------------------
    // Loader scene
    // ------------------------------------------------------------------------------------------

    /// <summary>
    /// The bootstrap scene: the Loader (version, default preferences) and the SteamManager stand-in,
    /// kept across scene loads.
    /// </summary>
    public static void BuildLoaderScene(HostOptions o)
    {
        SteamManager steam = Object.FindObjectOfType<SteamManager>();
        if (steam == null)
        {
            GameObject steamGo = new GameObject("SteamManager");
            steam = steamGo.AddComponent<SteamManager>();
            Object.DontDestroyOnLoad(steamGo);
        }

        GameObject loaderGo = new GameObject("Loader");
        Loader loader = loaderGo.AddComponent<Loader>();
        loader.version = string.IsNullOrEmpty(o.Version) ? HostOptions.DefaultVersion : o.Version;
        loader.steamManager = steam;
        loader.savedGameSettings = LoadGameSettings(o.ResolvedSettingsFile);
    }

    /// <summary>A GameSettings asset filled from the JSON file (empty when the file is missing).</summary>
    public static GameSettings LoadGameSettings(string path)
    {
        GameSettings settings = ScriptableObject.CreateInstance<GameSettings>();
        settings.name = "GameSettings";
        if (!string.IsNullOrEmpty(path) && File.Exists(path))
        {
            try
            {
                JsonUtility.FromJsonOverwrite(File.ReadAllText(path), settings);
            }
            catch (Exception e)
            {
                Debug.LogError("Host: cannot read settings file " + path + ": " + e.Message);
            }
        }
        else
        {
            Debug.LogWarning("Host: no settings file at " + path + "; no default preferences");
        }
        if (settings.prefsList == null)
            settings.prefsList = new List<PrefsHelper>();
        return settings;
    }

    // ------------------------------------------------------------------------------------------
    // World data
    // ------------------------------------------------------------------------------------------

    /// <summary>
    /// The world files of the folder in LevelSelectEnum order: files named after the enum members
    /// (WorldOne.json ... WorldFour.json) first, then any other .json files by name, four at most.
    /// </summary>
    public static List<string> WorldFiles(string levelsDir)
    {
        List<string> result = new List<string>();
        if (string.IsNullOrEmpty(levelsDir) || !Directory.Exists(levelsDir))
            return result;
        string[] files = Directory.GetFiles(levelsDir, "*.json");
        string[] names = Enum.GetNames(typeof(LevelSelectWorld.LevelSelectEnum));
        foreach (string n in names)
        {
            string match = files.FirstOrDefault(f => string.Equals(Path.GetFileNameWithoutExtension(f), n, StringComparison.OrdinalIgnoreCase));
            if (match != null)
                result.Add(match);
        }
        foreach (string f in files.OrderBy(f => Path.GetFileName(f), StringComparer.Ordinal))
        {
            if (result.Count >= names.Length)
                break;
            if (!result.Contains(f))
                result.Add(f);
        }
        return result;
    }

    /// <summary>One fresh PuzzleManager per world file, named after the file (without .json).</summary>
    public static List<PuzzleManager> LoadWorlds(string levelsDir)
    {
        List<PuzzleManager> list = new List<PuzzleManager>();
        foreach (string path in WorldFiles(levelsDir))
        {
            PuzzleManager pm = ScriptableObject.CreateInstance<PuzzleManager>();
            pm.name = Path.GetFileNameWithoutExtension(path);
            try
            {
                JsonUtility.FromJsonOverwrite(File.ReadAllText(path), pm);
            }
            catch (Exception e)
            {
                // The world stays (so the level select keeps its shape) with what could be read.
                Debug.LogError("Host: cannot read world file " + path + ": " + e.Message);
            }
            if (pm.GamePuzzleList == null)
                pm.GamePuzzleList = new List<PuzzleElement>();
            list.Add(pm);
        }
        return list;
    }

    // ------------------------------------------------------------------------------------------
    // Game scene
    // ------------------------------------------------------------------------------------------

    /// <summary>
    /// Builds every object of "BirdGameScene" and the prefabs.
    /// Build order: LevelLoadingManager first, so its Start (which reloads the worlds from the save
    /// folder) runs before the worlds' Start.
    /// </summary>
    public static void BuildGameScene(HostOptions o)
    {
        string levelsDir = HostOptions.ResolveDataPath(o.LevelsDir);
        List<PuzzleManager> worlds = LoadWorlds(levelsDir);
        List<PuzzleManager> updaters = LoadWorlds(levelsDir);
        if (worlds.Count == 0)
        {
            Debug.LogWarning("Host: no world files in " + levelsDir + "; the level select is empty");
            PuzzleManager empty = ScriptableObject.CreateInstance<PuzzleManager>();
            empty.name = LevelSelectWorld.LevelSelectEnum.WorldOne.ToString();
            worlds.Add(empty);
            PuzzleManager emptyUpdater = ScriptableObject.CreateInstance<PuzzleManager>();
            emptyUpdater.name = empty.name;
            updaters.Add(emptyUpdater);
        }

        // 1. LevelLoadingManager (its Start must run before the worlds' Start).
        GameObject llmGo = Make("LevelLoadingManager", null, 0f, 0f, "LevelLoadingManager");
        LevelLoadingManager levelLoading = llmGo.AddComponent<LevelLoadingManager>();
        levelLoading.puzzleLevelList = worlds;
        levelLoading.puzzleUpdaterList = updaters;

        // 2. State and input singletons.
        Make("GameStateManager", null, 0f, 0f, "GameStateManager").AddComponent<GameStateManager>();
        Make("SelectionManager", null, 0f, 0f, "SelectionManager").AddComponent<SelectionManager>();
        Make("MouseCursor", null, 0f, 0f, "MouseCursor").AddComponent<MouseCursor>();

        // 3. Cameras.
        GameObject camGo = Make("MainCamera", null, 0f, 0f, "MainCamera");
        camGo.transform.position = new Vector3(0f, 0f, -10f);
        Camera cam = camGo.AddComponent<Camera>();
        cam.orthographic = true;
        cam.orthographicSize = CameraSize;
        camGo.AddComponent<MainCamera>();

        GameObject guiCamGo = Make("GUICamera", null, 0f, 0f, "GUICamera");
        guiCamGo.transform.position = new Vector3(0f, 0f, -10f);
        guiCamGo.AddComponent<TiltShift>();
        guiCamGo.AddComponent<NoiseAndScratches>();
        guiCamGo.AddComponent<GUICamera>();

        // 4. The one screen fader shared by GameManager, LevelLoadingManager and LevelSelectManager.
        GameObject fadeGo = Make("FadeScreen", null, 0f, 0f);
        SpriteRenderer fadeScreen = AddSprite(fadeGo, "fade_screen", new Color(0f, 0f, 0f, 0f));
        fadeScreen.enabled = false;
        fadeScreen.sortingOrder = 100;
        levelLoading.fadeScreen = fadeScreen;

        // 5. Prefabs (templates: no scene, no messages).
        ScenePrefabs prefabs = BuildPrefabs();
        Prefabs = prefabs;

        // 6. Title screen and the exit (quit prompt) button.
        // The title sprite is hidden by TitleScreen when a key ends the title.
        GameObject titleGo = Make("TitleScreen", null, 0f, 0f);
        AddSprite(titleGo, "title_screen");
        titleGo.AddComponent<TitleScreen>();

        // The quit prompt's owner (opened with Escape in world select; no art of its own).
        GameObject exitGo = Make("ExitButton", null, 0f, 0f, "ExitButton");
        ExitButton exitButton = exitGo.AddComponent<ExitButton>();

        // 7. GameManager (+ StatisticsManager on the same object).
        BuildGameManager(prefabs, fadeScreen);

        // 8. Level select (worlds are its descendants).
        BuildLevelSelect(worlds, prefabs, fadeScreen);

        // 9. Settings, settings button, other effects.
        BuildSettings();

        // 10. Menus: pause, quit prompt, back-to-levels prompt.
        BuildPauseMenu();
        BuildQuitMenu(exitButton);
        BuildBackToLevelsMenu();

        // 11. In-puzzle UI, next-level button, transition screen.
        BuildPuzzleUI();
        BuildNextLevelButton();
        BuildLevelTransitionScreen();

        // 12. Scenery and audio.
        BuildEnvironment();
        BuildBackground();
        BuildAudio();
    }

    // ------------------------------------------------------------------------------------------
    // Scene parts
    // ------------------------------------------------------------------------------------------

    static void BuildGameManager(ScenePrefabs prefabs, SpriteRenderer fadeScreen)
    {
        GameObject gmGo = Make("GameManager", null, 0f, 0f, "GameManager");
        GameManager gm = gmGo.AddComponent<GameManager>();
        gmGo.AddComponent<StatisticsManager>();
        AudioSource erase = gmGo.AddComponent<AudioSource>();

        gm.staffPrefab = prefabs.Staff;
        gm.staffBirdPrefab = prefabs.StaffBird;
        gm.flightBirdPrefab = prefabs.FlightBird;
        gm.birdNestPrefab = prefabs.BirdNest;
        gm.repeatBarsPrefab = prefabs.RepeatBars;
        gm.fadeScreen = fadeScreen;
        gm.eraseSound = erase;
        gm.eraseSoundList = new List<AudioClip> { Clip("erase_0", 0.6f), Clip("erase_1", 0.6f), Clip("erase_2", 0.6f) };
        gm.correct = new Sprite("tutorial_correct");
        gm.wrong = new Sprite("tutorial_wrong");

        // Tutorial sum "f + n = s" under the staff, then the nest and the check mark.
        gm.tutorialText = new List<TypogenicText>();
        for (int i = 0; i < 5; i++)
        {
            GameObject t = Make("TutorialText" + i, gmGo.transform, -2f + i, -1.9f);
            gm.tutorialText.Add(AddText(t, "", 1f));
        }
        gm.tutorialNest = AddSprite(Make("TutorialNest", gmGo.transform, 3.5f, -1.9f), "tutorial_nest");
        gm.tutorialNestText = AddText(Make("TutorialNestText", gmGo.transform, 3.5f, -1.9f), "5", 1f);
        gm.tutorialCheck = AddSprite(Make("TutorialCheck", gmGo.transform, 5f, -1.9f), "tutorial_check");
        gm.inversion = AddSprite(Make("Inversion", gmGo.transform, 0f, 0f), "inversion");
    }

    static void BuildLevelSelect(List<PuzzleManager> worlds, ScenePrefabs prefabs, SpriteRenderer fadeScreen)
    {
        GameObject lsmGo = Make("LevelSelectManager", null, 0f, 0f, "LevelSelectManager");
        LevelSelectManager lsm = lsmGo.AddComponent<LevelSelectManager>();
        AudioSource music = lsmGo.AddComponent<AudioSource>();
        music.clip = Clip("world_select_music", 120f);
        music.loop = true;

        lsm.labelText = AddText(Make("LabelText", lsmGo.transform, 0f, 4.2f), "select world", 1.5f);
        lsm.levelInfoText = AddText(Make("LevelInfoText", lsmGo.transform, 0f, 0f), "", 0.8f);
        lsm.infoTextBG = AddSprite(Make("InfoTextBG", lsm.levelInfoText.transform, 0f, 0f), "info_text_bg");
        lsm.levelSelectTree = AddSprite(Make("LevelSelectTree", lsmGo.transform, 0f, -0.49f), "level_select_tree");
        lsm.lsBG = AddSprite(Make("LS_BG", lsmGo.transform, 0f, 0f), "level_select_bg");
        lsm.lsLeft = AddSprite(Make("LS_Left", lsmGo.transform, -10f, 0f), "level_select_left");
        lsm.lsRight = AddSprite(Make("LS_Right", lsmGo.transform, 10f, 0f), "level_select_right");
        lsm.particleSystem = Make("Particles", lsmGo.transform, 0f, 5.5f).AddComponent<ParticleSystem>();
        lsm.fadeScreen = fadeScreen;

        lsm.maskFaders = new List<SpriteRenderer>();
        for (int i = 0; i < WorldPositions.Length; i++)
        {
            Vector3 p = WorldPositions[i];
            SpriteRenderer mask = AddSprite(Make("MaskFader" + i, lsmGo.transform, p.x, p.y), "mask_fader_" + i, Color.white);
            mask.enabled = false;
            lsm.maskFaders.Add(mask);
        }

        lsm.levelSelectWorldList = new List<LevelSelectWorld>();
        int count = Math.Min(worlds.Count, WorldPositions.Length);
        for (int i = 0; i < count; i++)
        {
            PuzzleManager pm = worlds[i];
            Vector3 p = WorldPositions[i];
            GameObject wGo = Make("World" + i + "_" + pm.name, lsmGo.transform, p.x, p.y);
            AddSprite(wGo, "world_" + i);
            AddBox(wGo, 3.2f, 2.6f);
            LevelSelectWorld w = wGo.AddComponent<LevelSelectWorld>();
            w.world = (LevelSelectWorld.LevelSelectEnum)i;
            w.environmentType = pm.environmentType;
            w.levelSelectBirdPrefab = prefabs.LevelSelectBird;

            GameObject glowGo = Make("Glow", wGo.transform, 0f, 0f);
            w.glowSprite = AddSprite(glowGo, "world_glow_" + i);
            glowGo.AddComponent<OscillateSpriteColor>();

            int levels = pm.GamePuzzleList != null ? pm.GamePuzzleList.Count : 0;
            int rows = Math.Max(1, (levels + LevelBirdsPerRow - 1) / LevelBirdsPerRow);
            float spacingY = rows > 5 ? 7.2f / (rows - 1) : LevelBirdSpacingY;
            w.startSpotList = new List<BirdStartSpots>();
            for (int r = 0; r < rows; r++)
            {
                w.startSpotList.Add(new BirdStartSpots
                {
                    startLocation = new Vector3(LevelBirdStartX, LevelBirdTopY - r * spacingY, LevelBirdSpacingX),
                    birdsPerRow = LevelBirdsPerRow,
                });
            }
            lsm.levelSelectWorldList.Add(w);
        }
    }

    static void BuildSettings()
    {
        // Settings button (top right), shown on world select.
        GameObject sbGo = Make("SettingsButton", null, 8.1f, 4.3f);
        AddSprite(sbGo, "settings_button");
        AddBox(sbGo, 0.9f, 0.9f);
        sbGo.AddComponent<SettingsButton>();

        // Other effects: colour tint and the volante text.
        GameObject oeGo = Make("OtherEffects", null, 0f, 0f);
        OtherEffects oe = oeGo.AddComponent<OtherEffects>();
        oe.colorTint = AddSprite(Make("ColorTint", oeGo.transform, 0f, 0f), "color_tint", Color.clear);
        oe.volanteText = AddText(Make("VolanteText", oeGo.transform, 0f, 0f), "volante!", 2f);
        oe.tintColors = new List<Color>
        {
            Color.clear,
            new Color(1f, 0.85f, 0.6f, 0.15f),
            new Color(0.6f, 0.8f, 1f, 0.15f),
            new Color(1f, 0.7f, 0.8f, 0.15f),
            new Color(0.7f, 1f, 0.7f, 0.15f),
        };
        oe.tintNames = new List<string> { "none", "sepia", "blue", "rose", "green" };

        // Settings screen, at the origin with unit scale (UnlockAllButton eases its localPosition).
        GameObject smGo = Make("SettingsManager", null, 0f, 0f, "SettingsManager");
        SettingsManager sm = smGo.AddComponent<SettingsManager>();
        sm.otherEffects = oe;
        sm.settingsBackground = AddSprite(Make("SettingsBackground", smGo.transform, 0f, 0f), "settings_background");

        float[] rowY = { 2f, 0.5f, -1f };
        const float unlockX = -8.2f;
        string[] headerNames = { "tint", "color option", "unlock" };
        sm.settingHeaders = new List<TypogenicText>();
        sm.settingHeaderColliderList = new List<SettingHeaderCollider>();
        for (int i = 0; i < headerNames.Length; i++)
        {
            sm.settingHeaders.Add(AddText(Make("Header" + i, smGo.transform, -3.5f, rowY[i]), headerNames[i], 1f));
            GameObject hcGo = Make("HeaderCollider" + i, smGo.transform, -3.5f, rowY[i], null, -1f);
            AddBox(hcGo, 4f, 1f);
            SettingHeaderCollider hc = hcGo.AddComponent<SettingHeaderCollider>();
            hc.settingsManager = sm;
            hc.val = i;
            sm.settingHeaderColliderList.Add(hc);
        }
        sm.settingValues = new List<TypogenicText>
        {
            AddText(Make("Value0", smGo.transform, 2f, rowY[0]), "none", 1f),
            AddText(Make("Value1", smGo.transform, 2f, rowY[1]), "random", 1f),
        };

        sm.unlockAllSpriteRenderer = AddSprite(Make("UnlockAllSprite", smGo.transform, unlockX, rowY[2]), "unlock_all");
        GameObject uaGo = Make("UnlockAllButton", smGo.transform, unlockX, rowY[2], null, 1f);
        TypogenicText uaText = AddText(uaGo, "unlock all\nlevels?", 12f);
        AddBox(uaGo, 1.1f, 0.8f);
        UnlockAllButton ua = uaGo.AddComponent<UnlockAllButton>();
        ua.buttonText = uaText;
        sm.unlockAllButton = ua;

        SettingsArrow.WhichArrow[] kinds =
        {
            SettingsArrow.WhichArrow.ArrowZero, SettingsArrow.WhichArrow.ArrowOne,
            SettingsArrow.WhichArrow.ArrowTwo, SettingsArrow.WhichArrow.ArrowThree,
            SettingsArrow.WhichArrow.Nada, SettingsArrow.WhichArrow.Nada,
        };
        sm.settingsArrows = new List<SettingsArrow>();
        for (int k = 0; k < kinds.Length; k++)
        {
            int row = k / 2;
            // Tint and colour arrows flank their values; the unlock pair sits above and below the
            // unlock button.
            float x = row < 2 ? ((k % 2 == 0) ? 0.3f : 3.7f) : unlockX;
            float y = row < 2 ? rowY[row] : rowY[row] + ((k % 2 == 0) ? 0.65f : -0.65f);
            GameObject aGo = Make("Arrow" + k, smGo.transform, x, y, null, -1f);
            AddSprite(aGo, row < 2 ? ((k % 2 == 0) ? "arrow_left" : "arrow_right") : ((k % 2 == 0) ? "arrow_down" : "arrow_up"));
            AddBox(aGo, 0.6f, 0.6f);
            SettingsArrow a = aGo.AddComponent<SettingsArrow>();
            a.settingsManager = sm;
            a.whichArrow = kinds[k];
            sm.settingsArrows.Add(a);
        }

        sm.birdCircleColorOptions = new List<BirdCircleColorOptions>
        {
            CircleColors(SettingsManager.ColorOptions.Protanopia,
                new Color(0f, 0.45f, 0.7f, 1f), new Color(0.9f, 0.6f, 0f, 1f), new Color(0.95f, 0.9f, 0.25f, 1f), new Color(0.35f, 0.7f, 0.9f, 1f)),
            CircleColors(SettingsManager.ColorOptions.Deuteranopia,
                new Color(0f, 0.45f, 0.7f, 1f), new Color(0.8f, 0.4f, 0f, 1f), new Color(0.95f, 0.9f, 0.25f, 1f), new Color(0.8f, 0.6f, 0.7f, 1f)),
            CircleColors(SettingsManager.ColorOptions.Tritanopia,
                new Color(0.85f, 0.1f, 0.1f, 1f), new Color(0f, 0.6f, 0.6f, 1f), new Color(0.9f, 0.5f, 0.6f, 1f), new Color(0.2f, 0.2f, 0.2f, 1f)),
        };
    }

    static BirdCircleColorOptions CircleColors(SettingsManager.ColorOptions group, params Color[] colors)
    {
        BirdCircleColorOptions c = new BirdCircleColorOptions(group);
        c.colorList = new List<Color>(colors);
        return c;
    }

    static void BuildPauseMenu()
    {
        GameObject pmGo = Make("PauseMenuManager", null, 0f, 0f, "PauseMenuManager");
        PauseMenuManager pm = pmGo.AddComponent<PauseMenuManager>();
        pm.background = AddSprite(Make("PauseBackground", pmGo.transform, 0f, 0f), "pause_background");
        pm.background.enabled = false;
        pm.optionList = new List<PauseMenuManagerButton>
        {
            PauseButton(pmGo.transform, "Resume", "resume", 1.2f, PauseMenuManager.PauseMenuButtonType.Resume),
            PauseButton(pmGo.transform, "LevelSelect", "level select", 0f, PauseMenuManager.PauseMenuButtonType.LevelSelect),
            PauseButton(pmGo.transform, "Quit", "quit", -1.2f, PauseMenuManager.PauseMenuButtonType.Quit),
        };
    }

    static PauseMenuManagerButton PauseButton(Transform parent, string name, string text, float y, PauseMenuManager.PauseMenuButtonType type)
    {
        GameObject go = Make(name, parent, 0f, y, null, -1f);
        AddText(go, text, 1.2f);
        AddBox(go, 3f, 0.9f);
        PauseMenuManagerButton b = go.AddComponent<PauseMenuManagerButton>();
        b.buttonType = type;
        return b;
    }

    static void BuildQuitMenu(ExitButton exitButton)
    {
        GameObject qmGo = Make("QuitMenuManager", null, 0f, 0f);
        QuitMenuManager qm = qmGo.AddComponent<QuitMenuManager>();
        TypogenicText header = AddText(Make("QuitHeader", qmGo.transform, 0f, 1.3f), "quit the game?", 1.2f);
        qm.quitHeaderRenderer = header.GetComponent<Renderer>();
        qm.quitBackground = AddSprite(Make("QuitBackground", qmGo.transform, 0f, 0f), "quit_background");

        QuitMenuButton resume = QuitButton(qmGo.transform, "Resume", "resume", -1.75f, QuitMenuManager.QuitMenuButtonType.Resume);
        resume.exitButton = exitButton;
        QuitMenuButton quit = QuitButton(qmGo.transform, "Quit", "quit", 1.75f, QuitMenuManager.QuitMenuButtonType.Quit);
        quit.exitButton = exitButton;
        qm.quitOptionList = new List<QuitMenuButton> { resume, quit };
    }

    static QuitMenuButton QuitButton(Transform parent, string name, string text, float x, QuitMenuManager.QuitMenuButtonType type)
    {
        GameObject go = Make(name, parent, x, -0.3f, null, -1f);
        AddText(go, text, 1.2f);
        AddBox(go, 2.6f, 0.9f);
        QuitMenuButton b = go.AddComponent<QuitMenuButton>();
        b.buttonType = type;
        return b;
    }

    static void BuildBackToLevelsMenu()
    {
        GameObject blGo = Make("BackToLvlsManager", null, 0f, 0f);
        BackToLvlsManager bl = blGo.AddComponent<BackToLvlsManager>();
        bl.buttonList = new List<BackToLvlsManagerButton>
        {
            BackButton(blGo.transform, "Back", "back", -1.75f, BackToLvlsManager.ButtonType.Back),
            BackButton(blGo.transform, "Levels", "levels", 1.75f, BackToLvlsManager.ButtonType.Levels),
        };
    }

    static BackToLvlsManagerButton BackButton(Transform parent, string name, string text, float x, BackToLvlsManager.ButtonType type)
    {
        GameObject go = Make(name, parent, x, -0.3f, null, -1f);
        AddText(go, text, 1.2f);
        AddBox(go, 2.6f, 0.9f);
        BackToLvlsManagerButton b = go.AddComponent<BackToLvlsManagerButton>();
        b.buttonType = type;
        return b;
    }

    static void BuildPuzzleUI()
    {
        // The panel's localPosition is driven by the script: (-14,-5) off screen, (-11.15,-5) on
        // screen, (-11.72,-5) during flight. The buttons sit in a row along the bottom-left corner,
        // below the bottom staff's lower flight birds and left of the staff birds' x range, so no
        // enabled button lies in a staff bird's ray during flight.
        GameObject uiGo = Make("PuzzleUIManager", null, -14f, -5f);
        PuzzleUIManager ui = uiGo.AddComponent<PuzzleUIManager>();
        ui.menuBackground = AddSprite(Make("MenuBackground", uiGo.transform, 4f, 0.4f), "menu_background");
        ui.menuBackground.enabled = false;
        ui.playButton = PuzzleButton(uiGo.transform, "Play", 3.0f, PuzzleUIManager.ButtonType.Play);
        ui.stopButton = PuzzleButton(uiGo.transform, "Stop", 3.0f, PuzzleUIManager.ButtonType.Stop);
        ui.resetButton = PuzzleButton(uiGo.transform, "Reset", 3.7f, PuzzleUIManager.ButtonType.Reset);
        PuzzleButton(uiGo.transform, "FlightPause", 3.7f, PuzzleUIManager.ButtonType.FlightPause);
        PuzzleButton(uiGo.transform, "Pause", 4.4f, PuzzleUIManager.ButtonType.Pause);
        ui.menuButton = PuzzleButton(uiGo.transform, "Menu", 5.1f, PuzzleUIManager.ButtonType.Menu);
    }

    static PuzzleUIManagerButton PuzzleButton(Transform parent, string name, float x, PuzzleUIManager.ButtonType type)
    {
        GameObject go = Make(name, parent, x, 0.4f);
        // Hidden and unclickable until OnStaffSetup shows the panel's buttons.
        AddSprite(go, "button_" + name.ToLowerInvariant(), Color.black).enabled = false;
        AddBox(go, 0.6f, 0.6f).enabled = false;
        PuzzleUIManagerButton b = go.AddComponent<PuzzleUIManagerButton>();
        b.buttonType = type;
        return b;
    }

    static void BuildNextLevelButton()
    {
        GameObject nlGo = Make("NextLevelButton", null, 7.6f, -4.3f);
        AddSprite(nlGo, "next_level_button", Color.black);
        AddBox(nlGo, 1.4f, 0.8f);
        NextLevelButton nl = nlGo.AddComponent<NextLevelButton>();
        nl.particleSystem = Make("Particles", nlGo.transform, 0f, 0f).AddComponent<ParticleSystem>();
    }

    static void BuildLevelTransitionScreen()
    {
        GameObject ltGo = Make("LevelTransitionScreen", null, 0f, -22f);
        ltGo.AddComponent<AudioSource>().clip = Clip("level_transition", 4f);
        LevelTransitionScreen lt = ltGo.AddComponent<LevelTransitionScreen>();
        lt.background = AddSprite(Make("Background", ltGo.transform, 0f, 0f), "transition_background");
        lt.background.enabled = false;
        lt.movingBirds = Make("MovingBirds", ltGo.transform, 0f, 0f).AddComponent<ParticleSystem>();
        lt.baseBirds = Make("BaseBirds", ltGo.transform, 0f, -3f).AddComponent<ParticleSystem>();
    }

    static void BuildEnvironment()
    {
        // One EnvironmentManager: tagged, and the parent of the scenery pieces, at the origin with
        // unit scale (the pieces move in world coordinates).
        GameObject emGo = Make("EnvironmentManager", null, 0f, 0f, "EnvironmentManager");
        EnvironmentManager em = emGo.AddComponent<EnvironmentManager>();
        List<SpriteRenderer> all = new List<SpriteRenderer>();

        GameObject busGo = Make("CityBus", emGo.transform, 20f, -4.1f);
        SpriteRenderer busSprite = AddSprite(busGo, "city_bus");
        CityBus bus = busGo.AddComponent<CityBus>();
        GameObject stopGo = Make("BusStop", emGo.transform, 0f, -4.1f);
        bus.busStopSprite = AddSprite(stopGo, "bus_stop");
        em.cityBus = bus;
        all.Add(busSprite);
        all.Add(bus.busStopSprite);

        GameObject umGo = Make("Umbrella", emGo.transform, 14f, -4.2f);
        all.Add(AddSprite(umGo, "umbrella"));
        umGo.AddComponent<AudioSource>();
        Umbrella umbrella = umGo.AddComponent<Umbrella>();
        umbrella.feetSounds = new List<AudioClip> { Clip("feet_0", 0.3f), Clip("feet_1", 0.3f), Clip("feet_2", 0.3f) };
        em.umbrella = umbrella;

        GameObject wmGo = Make("Windmill", emGo.transform, 6f, -1.5f);
        Windmill windmill = wmGo.AddComponent<Windmill>();
        windmill.windmillFans = AddSprite(Make("WindmillFans", wmGo.transform, 0f, 0.8f), "windmill_fans");
        all.Add(windmill.windmillFans);
        em.windmill = windmill;

        GameObject truckGo = Make("PickupTruck", emGo.transform, 15f, -4.75f);
        truckGo.AddComponent<AudioSource>().clip = Clip("truck_engine", 8f);
        PickupTruck truck = truckGo.AddComponent<PickupTruck>();
        truck.truckSpriteRenderer = AddSprite(Make("TruckSprite", truckGo.transform, 0f, 0f), "pickup_truck");
        truck.cargoSpriteRenderer = AddSprite(Make("CargoSprite", truckGo.transform, 1.8f, 0.3f), "cargo_0");
        truck.cargoSpriteList = new List<Sprite> { new Sprite("cargo_0"), new Sprite("cargo_1"), new Sprite("cargo_2") };
        all.Add(truck.truckSpriteRenderer);
        all.Add(truck.cargoSpriteRenderer);
        em.pickupTruck = truck;

        em.snowWalkOne = SnowWalker(emGo.transform, "SnowWalk1", 14f);
        em.snowWalkTwo = SnowWalker(emGo.transform, "SnowWalk2", -14f);

        em.cloudParticleSystem = Make("Clouds", emGo.transform, 0f, 4.5f).AddComponent<ParticleSystem>();
        em.snowParticleSystem = Make("Snow", emGo.transform, 0f, 5.5f).AddComponent<ParticleSystem>();

        GameObject rainGo = Make("BackgroundRain", emGo.transform, 0f, 0f);
        AddSprite(rainGo, "background_rain");
        rainGo.AddComponent<Animator>();
        rainGo.AddComponent<AudioSource>().clip = Clip("rain_loop", 20f);
        BackgroundRain rain = rainGo.AddComponent<BackgroundRain>();
        SetMember(rain, "rainAlpha", 0.6f);
        SetMember(rain, "rainSpeed", 1f);
        em.backgroundRain = rain;

        em.allSpritesList = all;
    }

    static SnowWalk SnowWalker(Transform parent, string name, float x)
    {
        // SnowWalk never shows or hides a sprite (it parks the walker off screen at x ±14), so the
        // walker's sprite stays out of allSpritesList, which EnvironmentManager hides at start.
        GameObject go = Make(name, parent, x, -4.4f);
        AddSprite(go, "snow_walker");
        AudioSource audio = go.AddComponent<AudioSource>();
        audio.clip = Clip("snow_steps", 6f);
        // SnowWalk plays the steps once when a walk starts and stops them when it ends, so they loop.
        audio.loop = true;
        audio.volume = 0.5f;
        SnowWalk walk = go.AddComponent<SnowWalk>();
        walk.audioSource = audio;
        return walk;
    }

    static void BuildBackground()
    {
        GameObject bmGo = Make("BackgroundManager", null, 0f, 0f);
        BackgroundManager bm = bmGo.AddComponent<BackgroundManager>();
        bm.paperBackground = AddSprite(Make("PaperBackground", bmGo.transform, 0f, 0f), "paper_0");
        bm.skylineSprite = AddSprite(Make("Skyline", bmGo.transform, 0f, -2f), "skyline");
        bm.leftPole = AddSprite(Make("LeftPole", bmGo.transform, -8.5f, 0f), "pole_0");
        bm.rightPole = AddSprite(Make("RightPole", bmGo.transform, 8.5f, 0f), "pole_0");
        bm.oldBackdropFlourish = AddSprite(Make("OldBackdropFlourish", bmGo.transform, 0f, 3.5f), "old_flourish_0");

        bm.backgroundList = Sprites("paper", 3);
        bm.basicStaffLines = Sprites("staff_lines", 1);
        bm.cityBackdropList = Sprites("city_backdrop", 3);
        bm.mountainFieldBackdrop = Sprites("mountain_backdrop", 3);
        bm.snowyBackdroplist = Sprites("snowy_backdrop", 3);
        bm.creekBackdropList = Sprites("creek_backdrop", 3);
        bm.oldBackdropList = Sprites("old_backdrop", 3);
        bm.poleSpriteList = Sprites("pole", 2);
        bm.oldBackdropFlourishList = Sprites("old_flourish", 2);
    }

    static void BuildAudio()
    {
        GameObject laGo = Make("LevelAudioManager", null, 0f, 0f);
        laGo.AddComponent<AudioSource>();
        LevelAudioManager la = laGo.AddComponent<LevelAudioManager>();
        la.levelAudioList = new List<LevelAudio>();
        foreach (EnvironmentManager.EnvironmentType t in Enum.GetValues(typeof(EnvironmentManager.EnvironmentType)))
        {
            string n = t.ToString().ToLowerInvariant();
            la.levelAudioList.Add(new LevelAudio
            {
                environmentType = t,
                audioClips = new List<AudioClip> { Clip(n + "_music_0", 90f), Clip(n + "_music_1", 75f) },
            });
        }

        GameObject saGo = Make("StaffAudioManager", null, 0f, 0f);
        StaffAudioManager sa = saGo.AddComponent<StaffAudioManager>();
        sa.flatBirdPitch = new AudioMixer("FlatBirdPitch");
        sa.sharpBirdPitch = new AudioMixer("SharpBirdPitch");
        sa.musicScalesList = new List<MusicScales>();
        string[] notes = Enum.GetNames(typeof(Staff.NoteSound));
        foreach (MusicScales.ScaleType s in Enum.GetValues(typeof(MusicScales.ScaleType)))
        {
            MusicScales scale = new MusicScales { scaleType = s, audioClipList = new List<AudioClip>() };
            foreach (string note in notes)
                scale.audioClipList.Add(Clip(s + "_" + note, 1.5f));
            sa.musicScalesList.Add(scale);
        }

        GameObject pgGo = Make("PostGameMusic", null, 0f, 0f);
        pgGo.AddComponent<AudioSource>();
        pgGo.AddComponent<PostGameMusic>();
    }

    // ------------------------------------------------------------------------------------------
    // Prefabs
    // ------------------------------------------------------------------------------------------

    /// <summary>The prefab templates the game scene hands to GameManager and the worlds.</summary>
    public sealed class ScenePrefabs
    {
        public Staff Staff;
        public StaffBird StaffBird;
        public FlightBird FlightBird;
        public BirdNest BirdNest;
        public RepeatBars RepeatBars;
        public LevelSelectBird LevelSelectBird;
        public ParticleSystem SleepParticles;
        public SpriteRenderer AngerBall;
    }

    public static ScenePrefabs BuildPrefabs()
    {
        ScenePrefabs p = new ScenePrefabs();
        p.SleepParticles = BuildSleepParticlesPrefab();
        p.AngerBall = BuildAngerBallPrefab();
        p.Staff = BuildStaffPrefab();
        p.StaffBird = BuildStaffBirdPrefab(p.SleepParticles, p.AngerBall);
        p.FlightBird = BuildFlightBirdPrefab();
        p.BirdNest = BuildBirdNestPrefab();
        p.RepeatBars = BuildRepeatBarsPrefab();
        p.LevelSelectBird = BuildLevelSelectBirdPrefab();
        return p;
    }

    static ParticleSystem BuildSleepParticlesPrefab()
    {
        GameObject go = EngineDriver.CreatePrefab("SleepParticles");
        return go.AddComponent<ParticleSystem>();
    }

    static SpriteRenderer BuildAngerBallPrefab()
    {
        GameObject go = EngineDriver.CreatePrefab("AngerBall");
        SpriteRenderer sr = AddSprite(go, "anger_ball");
        go.AddComponent<Animator>();
        return sr;
    }

    /// <summary>
    /// Staff: 15 rows (local y -0.5 + 0.25 i, each with its line sprite and a key-signature symbol
    /// child), the bird bucket as a direct child, the four flight-bird start spots and the four nest
    /// spots (order TL, TR, BL, BR), and the seven key-signature entries F, C, G, D, A, E, B with
    /// the rows of their symbols.
    /// </summary>
    static Staff BuildStaffPrefab()
    {
        GameObject root = EngineDriver.CreatePrefab("Staff");
        Staff staff = root.AddComponent<Staff>();

        Sprite line = new Sprite("staff_line");
        Sprite flat = new Sprite("flat");
        Sprite sharp = new Sprite("sharp");
        List<MusicRow> rows = new List<MusicRow>();
        for (int i = 0; i < RowCount; i++)
        {
            GameObject rowGo = Make("Row" + i.ToString("00"), root.transform, 0f, RowBottomY + RowStep * i);
            SpriteRenderer lineSprite = AddSprite(rowGo, "staff_line");
            lineSprite.sprite = line;
            lineSprite.color = Color.black;
            MusicRow row = rowGo.AddComponent<MusicRow>();
            row.lineSprite = lineSprite;
            // The five staff lines are rows 2, 4, 6, 8 and 10 (E4 G4 B4 D5 F5 in treble, G2 B2 D3 F3 A3 in bass).
            row.visibleLine = i >= 2 && i <= 10 && i % 2 == 0;
            lineSprite.enabled = row.visibleLine;
            row.flatSprite = flat;
            row.sharpSprite = sharp;
            SpriteRenderer symbol = AddSprite(Make("SignatureSymbol", rowGo.transform, -7.2f, 0f), "sharp");
            symbol.enabled = false;
            row.signatureSymbol = symbol;
            // Treble values until Staff.SetupStaff sets them for the staff's type.
            row.noteSound = (Staff.NoteSound)((int)Staff.NoteSound.C4 + i);
            row.noteValue = (Staff.NoteValue)(i - 6);
            rows.Add(row);
        }
        staff.musicRows = rows;

        // Key signature, in the order sharps are added: F C G D A E B. Rows per note (treble rows
        // 0..14 = C4..C6, bass rows 0..14 = E2..E4):
        //   treble sharps F5 C5 G5 D5 A4 E5 B4, treble flats  F4 C5 G4 D5 A4 E5 B4,
        //   bass sharps   F3 C3 G3 D3 A2 E3 B2, bass flats    F2 C3 G2 D3 A2 E3 B2.
        int[] trebleSharp = { 10, 7, 11, 8, 5, 9, 6 };
        int[] trebleFlat = { 3, 7, 4, 8, 5, 9, 6 };
        int[] bassSharp = { 8, 5, 9, 6, 3, 7, 4 };
        int[] bassFlat = { 1, 5, 2, 6, 3, 7, 4 };
        List<KeySignatureElement> signature = new List<KeySignatureElement>();
        for (int k = 0; k < 7; k++)
        {
            signature.Add(new KeySignatureElement
            {
                note = (KeySignatureElement.Note)k,
                tone = KeySignatureElement.Tone.Natural,
                trebleSharpRow = rows[trebleSharp[k]],
                trebleFlatRow = rows[trebleFlat[k]],
                bassSharpRow = rows[bassSharp[k]],
                bassFlatRow = rows[bassFlat[k]],
            });
        }
        staff.keySignature = signature;

        GameObject bucketGo = Make("BirdBucket", root.transform, 0f, 0f);
        AddSprite(bucketGo, "bird_bucket");
        BirdBucket bucket = bucketGo.AddComponent<BirdBucket>();
        staff.birdBucket = bucket;

        string[] corners = { "TL", "TR", "BL", "BR" };
        float[] xs = { -1f, 1f, -1f, 1f };
        float[] ys = { AboveY, AboveY, BelowY, BelowY };
        staff.startPositions = new List<Transform>();
        staff.nestStartPosition = new List<Transform>();
        for (int c = 0; c < corners.Length; c++)
            staff.startPositions.Add(Make("StartPos_" + corners[c], root.transform, xs[c] * FlightStartX, ys[c]).transform);
        for (int c = 0; c < corners.Length; c++)
            staff.nestStartPosition.Add(Make("NestPos_" + corners[c], root.transform, xs[c] * NestX, ys[c]).transform);

        staff.volanteSolution = new VolanteSolution();
        staff.audioClipList = new List<AudioClip>();
        staff.staffBirdList = new List<StaffBird>();
        staff.flightBirdList = new List<FlightBird>();
        staff.birdNestlist = new List<BirdNest>();
        staff.repeatBarsList = new List<RepeatBars>();
        return staff;
    }

    /// <summary>
    /// Staff bird: collider 0.5 x 0.45 (under 0.25 above and below the pivot, so its rays start
    /// outside it), arrows above and below, colour circle, value text, two ledger lines, the
    /// sprites of every bird type, and the sleep-particle and anger-ball prefabs.
    /// </summary>
    static StaffBird BuildStaffBirdPrefab(ParticleSystem sleepParticles, SpriteRenderer angerBall)
    {
        GameObject root = EngineDriver.CreatePrefab("StaffBird");
        AddBox(root, 0.5f, 0.45f);
        root.AddComponent<AudioSource>();
        StaffBird bird = root.AddComponent<StaffBird>();

        bird.birdSprite = AddSprite(Make("BirdSprite", root.transform, 0f, 0f), "staff_bird_normal_0", Color.black);
        bird.upArrow = Arrow(root.transform, "UpArrow", 0.5f, StaffBirdSelectionArrow.ArrowType.UpArrow);
        bird.downArrow = Arrow(root.transform, "DownArrow", -0.5f, StaffBirdSelectionArrow.ArrowType.DownArrow);
        GameObject circleGo = Make("ColorCircle", root.transform, 0f, 0f);
        AddSprite(circleGo, "color_circle", Color.clear);
        bird.colorCircle = circleGo.AddComponent<StaffBirdColorCircle>();
        bird.valueText = AddText(Make("ValueText", root.transform, 0.55f, 0.35f), "", 0.6f);
        bird.extraLineOne = AddSprite(Make("ExtraLineOne", root.transform, 0f, 0f), "ledger_line", Color.black);
        bird.extraLineTwo = AddSprite(Make("ExtraLineTwo", root.transform, 0f, -0.25f), "ledger_line", Color.black);
        bird.extraLineOne.enabled = false;
        bird.extraLineTwo.enabled = false;

        bird.invisibleMarker = new InvisibleMarker();
        bird.normalBirdSpriteList = Sprites("staff_bird_normal", 3);
        bird.upBirdSpriteList = Sprites("staff_bird_up", 2);
        bird.downBirdSpriteList = Sprites("staff_bird_down", 2);
        bird.sleepBirdSprite = new Sprite("staff_bird_sleep");
        bird.soleLineBirdSprite = new Sprite("staff_bird_sole_line");
        bird.soleLineAngrySprite = new Sprite("staff_bird_sole_line_angry");
        bird.restBirdSprite = new Sprite("staff_bird_rest");
        bird.invisibleSprite = new Sprite("staff_bird_invisible");
        bird.sleepParticlePrefab = sleepParticles;
        bird.angerBallPrefab = angerBall;
        bird.flatBirdMixer = new AudioMixerGroup("FlatBird");
        bird.sharpBirdMixer = new AudioMixerGroup("SharpBird");
        return bird;
    }

    static StaffBirdSelectionArrow Arrow(Transform parent, string name, float y, StaffBirdSelectionArrow.ArrowType type)
    {
        GameObject go = Make(name, parent, 0f, y);
        AddSprite(go, type == StaffBirdSelectionArrow.ArrowType.UpArrow ? "arrow_up" : "arrow_down", Color.black);
        AddBox(go, 0.4f, 0.3f);
        StaffBirdSelectionArrow a = go.AddComponent<StaffBirdSelectionArrow>();
        a.arrowType = type;
        return a;
    }

    static FlightBird BuildFlightBirdPrefab()
    {
        GameObject root = EngineDriver.CreatePrefab("FlightBird");
        root.tag = "FlightBird";
        // A trigger, so a flight bird parked over a Rest bird gets OnTriggerEnter2D from the next
        // one and multiplies it.
        AddBox(root, 0.6f, 0.4f).isTrigger = true;
        FlightBird bird = root.AddComponent<FlightBird>();
        GameObject spriteGo = Make("BirdSprite", root.transform, 0f, 0f);
        bird.birdSpriteRenderer = AddSprite(spriteGo, "flight_bird", Color.black);
        spriteGo.AddComponent<Animator>();
        bird.basicBirdSprite = new Sprite("flight_bird");
        bird.marcatoSprite = new Sprite("flight_bird_marcato");
        // The value sits under the bird, so it stays in view for the top staff's upper flight row.
        bird.numberText = AddText(Make("NumberText", root.transform, 0f, -0.4f), "3", 0.7f);
        return bird;
    }

    static BirdNest BuildBirdNestPrefab()
    {
        GameObject root = EngineDriver.CreatePrefab("BirdNest");
        BoxCollider2D box = AddBox(root, 0.7f, 0.6f);
        box.isTrigger = true;
        BirdNest nest = root.AddComponent<BirdNest>();
        nest.nestSprite = AddSprite(Make("NestSprite", root.transform, 0f, 0f), "nest_0", Color.black);
        nest.nestText = AddText(Make("NestText", root.transform, 0f, 0f), "0", 0.7f);
        nest.nestSpriteList = Sprites("nest", 3);
        return nest;
    }

    static RepeatBars BuildRepeatBarsPrefab()
    {
        GameObject root = EngineDriver.CreatePrefab("RepeatBars");
        RepeatBars bars = root.AddComponent<RepeatBars>();
        bars.leftBar = AddSprite(Make("LeftBar", root.transform, -1.5f, 0f), "repeat_bar_left", Color.black);
        bars.rightBar = AddSprite(Make("RightBar", root.transform, 1.5f, 0f), "repeat_bar_right", Color.black);
        return bars;
    }

    static LevelSelectBird BuildLevelSelectBirdPrefab()
    {
        GameObject root = EngineDriver.CreatePrefab("LevelSelectBird");
        AddSprite(root, "level_bird", Color.black);
        // 1.3 wide: the birds are parented to their world, which stays grown (x1.05) after it was
        // hovered or highlighted, so they sit up to ~0.56 from their grid spot; the box still covers
        // the spot, and (x1.05) stays narrower than the 1.5 spacing.
        AddBox(root, 1.3f, 1.3f);
        LevelSelectBird bird = root.AddComponent<LevelSelectBird>();
        bird.levelNumberText = AddText(Make("NumberText", root.transform, 0f, 0f), "1", 0.8f);
        bird.completeSprite = AddSprite(Make("CompleteSprite", root.transform, 0.35f, 0.35f), "level_complete");
        return bird;
    }

    // ------------------------------------------------------------------------------------------
    // Helpers
    // ------------------------------------------------------------------------------------------

    /// <summary>A new object under parent (or at the root) at local (x, y), with an optional tag.</summary>
    public static GameObject Make(string name, Transform parent, float x, float y, string tag = null, float z = 0f)
    {
        GameObject go = new GameObject(name);
        if (parent != null)
            go.transform.SetParent(parent, false);
        go.transform.localPosition = new Vector3(x, y, z);
        if (tag != null)
            go.tag = tag;
        return go;
    }

    /// <summary>A SpriteRenderer showing a blank named sprite.</summary>
    public static SpriteRenderer AddSprite(GameObject go, string spriteName, Color? color = null)
    {
        SpriteRenderer sr = go.AddComponent<SpriteRenderer>();
        sr.sprite = new Sprite(spriteName);
        sr.color = color ?? Color.white;
        return sr;
    }

    /// <summary>A TypogenicText with a Renderer on the same object (the scripts reach the text's renderer).</summary>
    public static TypogenicText AddText(GameObject go, string text, float size)
    {
        TypogenicText t = go.AddComponent<TypogenicText>();
        if (go.GetComponent<Renderer>() == null)
            go.AddComponent<MeshRenderer>();
        t.Text = text;
        t.Size = size;
        t.Alignment = TTextAlignment.Center;
        t.ColorTopLeft = Color.black;
        return t;
    }

    public static BoxCollider2D AddBox(GameObject go, float w, float h)
    {
        BoxCollider2D box = go.AddComponent<BoxCollider2D>();
        box.size = new Vector2(w, h);
        return box;
    }

    public static AudioClip Clip(string name, float length)
    {
        return new AudioClip(name, length);
    }

    static List<Sprite> Sprites(string prefix, int count)
    {
        List<Sprite> list = new List<Sprite>();
        for (int i = 0; i < count; i++)
            list.Add(new Sprite(prefix + "_" + i));
        return list;
    }

    const BindingFlags AnyInstance = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

    static MemberInfo FindMember(Type type, string name)
    {
        for (Type t = type; t != null; t = t.BaseType)
        {
            FieldInfo f = t.GetField(name, AnyInstance | BindingFlags.DeclaredOnly);
            if (f != null)
                return f;
            PropertyInfo p = t.GetProperty(name, AnyInstance | BindingFlags.DeclaredOnly);
            if (p != null && p.CanWrite)
                return p;
        }
        return null;
    }

    /// <summary>Sets a field (private serialized ones too) or a settable property by name.</summary>
    public static void SetMember(object target, string name, object value)
    {
        MemberInfo m = FindMember(target.GetType(), name);
        if (m == null)
            throw new MissingMemberException(target.GetType().Name, name);
        if (m is FieldInfo f)
            f.SetValue(target, value);
        else
            ((PropertyInfo)m).SetValue(target, value);
    }
}
