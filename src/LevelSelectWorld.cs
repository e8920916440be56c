// a "world" is a canvas that has one set (oher than the create and misc stuff folderes)
// like, there is a city canvas, and each instance of the canvase has sprites and levels

using System;
using System.Collections;
using UnityEngine;
using System.Collections.Generic;
using Random=UnityEngine.Random;


/// <summary>
/// Describes one row of level birds. startLocation x and y place the first bird, z is used as the
/// horizontal gap between birds, and birdsPerRow sets how many fit before the next row starts.
/// </summary>
[System.Serializable]
public class BirdStartSpots {
	public Vector3 startLocation;
	public int birdsPerRow  = 5;
}

/// <summary>
/// Represents a selectable world on the level-select screen. At Start it spawns and lays out one
/// bird per puzzle from its PuzzleManager. When level select is enabled, an unlocked world fades
/// in. A click asks LevelSelectManager to select it, and when OnSelectWorld comes back, only the
/// world flagged as selected shows its birds.
/// </summary>
public class LevelSelectWorld : SPBehavior {
	
	public enum LevelSelectEnum {WorldOne, WorldTwo, WorldThree, WorldFour};
	public enum WorldLockedStatus {Locked, Unlocked}
    public WorldLockedStatus worldLockedStatus;
    public LevelSelectEnum world;
    public EnvironmentManager.EnvironmentType environmentType;
    /// <summary>
    /// Overwritten in CreateLevels from the puzzle manager's amountToUnlock, so a value set in the
    /// inspector does not last past Start.
    /// </summary>
    public int unlockNextWorldCount;

    private LevelLoadingManager levelLoadingManager;
    private PuzzleManager worldPuzzles;
    /// <summary>
    /// Recounted from levelIsSolved flags whenever level select opens or the player returns to this
    /// world; it feeds the info text in GrowLevel.
    /// </summary>
    private int solvedLevels;
    private GameStateManager gameStatemanager;
    private LevelSelectManager.InfoTextPosition infoTextPosition;

    private LevelSelectManager levelSelectManager;
	private SpriteRenderer spriteRenderer;
    public SpriteRenderer glowSprite;
	private Collider2D collider;
    private bool worldEnabled;
    private bool worldIsSelected;
    private bool inputEnabled;

	/// <summary>
	/// Filled by CreateLevels in the same order as GamePuzzleList, so bird i belongs to puzzle i.
	/// </summary>
	public List<LevelSelectBird> levelBirdList = new List<LevelSelectBird>();
	public LevelSelectBird levelSelectBirdPrefab;
	private float levelStartX = -1.5f;
	private float xDist = 3;
	private float levelStartY = 1f;
	private float yDist = 2;
	public List<BirdStartSpots> startSpotList = new List<BirdStartSpots>();

    private Vector3 normalSize;
    private Vector3 largeSize;
    private bool worldIsHighlighted;
    private bool mouseInsideWorld;


    #region properties

    public bool WorldIsSelected
    {
        get { return worldIsSelected; }
        set { worldIsSelected = value; }
    }

    public PuzzleManager WorldPuzzles
    {
        get { return worldPuzzles; }
    }

    #endregion
    
    public delegate void SendPuzzleManagerDelegate (PuzzleManager p);
    /// <summary>
    /// Raised from GoToWorld with this world's puzzles, right after LevelSelectManager.SelectWorld.
    /// </summary>
    public static event SendPuzzleManagerDelegate OnSendPuzzleManager;

	void OnEnable() {
		LevelSelectManager.OnEnableLevelSelect += OnEnableLevelSelect;
        LevelSelectManager.OnPreWorldSelect += OnPreWorldSelect;
        LevelSelectManager.OnSelectWorld += OnSelectWorld;
        LevelSelectManager.OnReturnToWorld += OnReturnToWorld;

        LevelLoadingManager.OnMoveToLevel += OnMoveToLevel;

        ExitButton.OnPreExitQuitButton += OnPreExitQuitButton;
        ExitButton.OnExitQuitButton += OnExitQuitButton;
        ExitButton.OnHideExitQuit += OnHideExitQuit;

        UnlockAllButton.OnUnlockAll += OnUnlockAll;
   }

	void OnDisable() {
        LevelSelectManager.OnEnableLevelSelect -= OnEnableLevelSelect;
        LevelSelectManager.OnPreWorldSelect -= OnPreWorldSelect;
        LevelSelectManager.OnSelectWorld -= OnSelectWorld;
        LevelSelectManager.OnReturnToWorld -= OnReturnToWorld;

        LevelLoadingManager.OnMoveToLevel -= OnMoveToLevel;

        ExitButton.OnPreExitQuitButton -= OnPreExitQuitButton;
        ExitButton.OnExitQuitButton -= OnExitQuitButton;
        ExitButton.OnHideExitQuit -= OnHideExitQuit;

        UnlockAllButton.OnUnlockAll -= OnUnlockAll;
	}

    private void OnEnableLevelSelect()
    {
        // Counted for every world, but only unlocked ones fade in. Locked worlds stay invisible
        // because Start turned their renderer off.
        GetSolvedLevelsCount();

        // the first world is unlocked - every other world needs prerequisites met to be unlocked
        // by default, every world except for the first is locked
        if (worldLockedStatus == WorldLockedStatus.Unlocked)
        {
            Debug.LogWarning ("TODO HERE!!");
            ShowWorld ();
        }
    }

    private void OnReturnToWorld()
    {
        // the first world is unlocked - every other world needs prerequisites met to be unlocked
        // by default, every world except for the first is locked
        // this will prevent any unlocked worlds from getting blacked out
        if (worldLockedStatus == WorldLockedStatus.Unlocked)
        {
            GetSolvedLevelsCount();

            // Unlike ShowWorld, this restores the world at once at full alpha with no fade, and
            // re-enables the collider right away.
            spriteRenderer.enabled = true;
            glowSprite.GetComponent<OscillateSpriteColor>().StartOscillateColor();
            glowSprite.enabled = true;
            spriteRenderer.SetAlpha(1f);
            
            EnableWorld ();
            worldIsSelected = false;
        }
    }
	
    private void OnPreWorldSelect(LevelSelectWorld w)
    {
        // the first world is unlocked - every other world needs prerequisites met to be unlocked
        // by default, every world except for the first is locked
        if (worldLockedStatus == WorldLockedStatus.Unlocked)
        {
            // Every unlocked world runs this for any selection. Only the clicked world, and only
            // if it was clickable, marks itself selected before all of them fade out and lose
            // their colliders. The later OnSelectWorld then shows the birds of that one world.
            if (this == w && worldEnabled) {
                worldIsSelected = true;
            }

            glowSprite.enabled = false;
            worldEnabled = false;
            HideWorld ();
            DisableWorld ();
        }
    }

    private void OnSelectWorld(LevelSelectWorld w)
    {
        if (worldIsSelected) {
            ShowLevels ();
        }
    }
    
    void OnExitQuitButton(GameStateManager.GameState ps, GameStateManager.GameState gs)
    {   
        // The renderer check limits this to worlds that were shown, so locked worlds are never
        // made clickable.
        if (spriteRenderer.enabled)
            DisableWorld ();
    }

    void OnHideExitQuit()
    {   
        if (spriteRenderer.enabled)
            EnableWorld ();
    }

    private void OnMoveToLevel()
    {
        DisableWorld ();
    }

    private void OnPreExitQuitButton()
    {
        UnHighlightWorld ();
    }

    private void OnUnlockAll()
    {
        collider.enabled = false;
    }

    // Use this for initialization
	void Awake () {
		// Needs a LevelSelectManager on a parent, and scene objects tagged LevelLoadingManager and
		// GameStateManager.
		levelSelectManager = GetComponentInParent<LevelSelectManager>();
		collider = GetComponent<Collider2D>();
		spriteRenderer = GetComponent<SpriteRenderer>();
        levelLoadingManager = GameObject.FindGameObjectWithTag("LevelLoadingManager").GetComponent<LevelLoadingManager>();
        gameStatemanager = GameObject.FindGameObjectWithTag("GameStateManager").GetComponent<GameStateManager>();
	}

	void Start () {
        normalSize = transform.localScale;
        // A base scale of 2 gives a hover scale of 2.1.
        largeSize = normalSize * 1.05f;
        
        // The world starts hidden and unclickable until OnEnableLevelSelect or OnReturnToWorld
        // shows it.
        DeselectWorld ();
        spriteRenderer.enabled = false;
        glowSprite.enabled = false;
        
        mouseInsideWorld = false;
        glowSprite.GetComponent<OscillateSpriteColor>().StopOscillateColor();
        
        DisableWorld ();

        CreateLevels ();
        SetInfoTextPosition ();
	}

	// add the start spot here
	void CreateLevels( ){
        // The world enum value is used as an index (WorldOne is 0), so puzzleLevelList must be in
        // the same order as LevelSelectEnum.
        worldPuzzles = levelLoadingManager.puzzleLevelList[(int)world];

        unlockNextWorldCount = worldPuzzles.amountToUnlock;

        for (int i=0; i<worldPuzzles.GamePuzzleList.Count; i++)
        {
            // Each bird gets its index and puzzle, and is parented only after its position is set.
            LevelSelectBird newBird = Instantiate(levelSelectBirdPrefab);
            newBird.transform.eulerAngles = Vector3.zero;
            
			newBird.SetupBird (this, i, worldPuzzles.GamePuzzleList[i]);
			levelBirdList.Add (newBird);
		}

        int row = 0;
        int col = 0;
		for (int i=0; i<levelBirdList.Count; i++)
        {
			// For a spot at (-4, 2) with z 1.5 and birdsPerRow 3, birds land at x -4, -2.5 and -1
			// with y 2; the fourth bird moves to the next spot.
			Vector3 birdPos = new Vector3 (startSpotList[row].startLocation.x + col * startSpotList[row].startLocation.z, startSpotList[row].startLocation.y);
            
			col++;

			levelBirdList [i].transform.position = birdPos;
			// Assigning transform.parent keeps the world position just set, so the birds do not
			// move when the world is placed.
			levelBirdList [i].transform.parent = transform;

			// instead, if the col is greater than the startSpotList[row] amount
            if (col >= startSpotList[row].birdsPerRow) {
				row++;
				col = 0;
			}

            // Once the spots run out, row wraps to 0 with a warning. Later birds then reuse the
            // first row's positions.
            if (row > startSpotList.Count -1 ) {
                row = 0;
                Debug.LogWarning ("** not enough spots for birds created");
            }

			// now set the info text
			levelBirdList [i].SetInfoTextPosition ();
		}
	}


    // called when the world is created
    void SetInfoTextPosition()
    {
        // Worlds left of x = 0 show their info text top-left, and all others top-right.
        if (transform.position.x < 0)
        {
            infoTextPosition = LevelSelectManager.InfoTextPosition.TopLeft;
        }
        else
        {
            infoTextPosition = LevelSelectManager.InfoTextPosition.TopRight;
        }
    }



    void GetSolvedLevelsCount()
    {
        solvedLevels = 0;
        for (int i=0; i<worldPuzzles.GamePuzzleList.Count; i++)
        {
            if (worldPuzzles.GamePuzzleList[i].levelIsSolved)
            {
                solvedLevels++;
            }
        }
    }

	void ShowWorld(){

        // The collider and glow are only turned on in the callback passed to FadeEaseIn, so the
        // world is not clickable while it fades in.
        StartCoroutine(spriteRenderer.FadeEaseIn(0f, 1f, 1f, 0f, delegate (){
            EnableWorld ();
            glowSprite.GetComponent<OscillateSpriteColor>().StartOscillateColor();
            glowSprite.enabled = true;
        }));
	}

	void HideWorld(   ){
        StartCoroutine(spriteRenderer.FadeEaseIn(1f, 0f, 3f, 0f, null));

        // The glow is cut at once while the sprite fades on its own coroutine.
        glowSprite.enabled = false;
        mouseInsideWorld = false;
        glowSprite.GetComponent<OscillateSpriteColor>().StopOscillateColor();
	}

	void EnableWorld(){
        worldEnabled = true;
		collider.enabled = true;
		transform.localScale = normalSize;
	}

	void DisableWorld(){
        worldEnabled = false;
		collider.enabled = false;
	}

    void SelectWorld()
    {
        worldIsSelected = true;
    }

    public void DeselectWorld()
    {
        worldIsSelected = false;
    }

    public void HighlightWorld()
    {
        worldIsHighlighted = true;
        // The coroutines are started by name so that StopCoroutine with a string can stop the
        // opposite one before it fights the new animation.
        StopCoroutine("ShrinkLevel");
        StartCoroutine("GrowLevel");
        glowSprite.SetAlpha(1f);
        glowSprite.color = Color.white;
        glowSprite.GetComponent<OscillateSpriteColor>().PauseOscillation();
    }

    public void UnHighlightWorld()
    {
        worldIsHighlighted = false;
        StopCoroutine("GrowLevel");
        StartCoroutine("ShrinkLevel");
        // worldIsHighlighted goes false here, so mouse enter and exit can animate the world again.
        glowSprite.GetComponent<OscillateSpriteColor>().ResumeOsciallation();
    }

    void ShowLevels()
    {
        foreach (LevelSelectBird b in levelBirdList)
        {
            b.ShowBirdLevel ();
        }
    }

    void HideLevels()
    {
        foreach (LevelSelectBird b in levelBirdList)
        {
            b.HideBirdLevel ();
        }
    }
    
    /// <summary>
    /// t rises by deltaTime each frame, so the loop lasts about one second. Lerping from the
    /// current scale toward largeSize eases in and reaches it once t hits 1, since Lerp clamps t.
    /// </summary>
    IEnumerator GrowLevel()
    {
        float t = 0;
        levelSelectManager.ShowWorldInfoText (solvedLevels, worldPuzzles.GamePuzzleList.Count, transform.position, infoTextPosition);
        while (t < 1)
        {
            t += Time.deltaTime * 1f;
            transform.localScale = Vector3.Lerp(transform.localScale, largeSize, t);
            yield return null;
        }
    }

    IEnumerator ShrinkLevel()
    {
        float t = 0;
        levelSelectManager.HideLevelInfoText ();
        while (t < 1)
        {
            // Seven times the growth rate, so shrinking takes about a seventh of a second.
            t += Time.deltaTime * 7f;
            transform.localScale = Vector3.Lerp(transform.localScale, normalSize, t);
            yield return null;
        }
    }
    
    void OnMouseDown()
    {
        GoToWorld();
    }
    
    public void GoToWorld()
    {
        // Only acts while the world is clickable and the game is in WorldSelect. This guards both
        // mouse clicks and other callers.
        if (worldEnabled && gameStatemanager.gameState == GameStateManager.GameState.WorldSelect)
        {
            levelSelectManager.SelectWorld(this);
            // The null check skips the event when no listener is subscribed.
            if (OnSendPuzzleManager != null)
            {
                OnSendPuzzleManager(worldPuzzles);
            }
        }
    }

    void OnMouseUp()
    {
    }
    
    void OnMouseEnter()
    {
        if (worldEnabled && gameStatemanager.gameState == GameStateManager.GameState.WorldSelect)
        {
            mouseInsideWorld = true;
            // While HighlightWorld holds the highlight, mouse enter and exit leave the scale and
            // glow alone.
            if (!worldIsHighlighted)
            {
                StopCoroutine("ShrinkLevel");
                StartCoroutine("GrowLevel");
                // The index is taken from unlockedWorldList, so IndexOf gives -1 if this world is
                // missing from it.
                levelSelectManager.HighlightedWorld = levelSelectManager.unlockedWorldList.IndexOf(this);
                glowSprite.color = Color.white;
                glowSprite.SetAlpha(1f);
                glowSprite.GetComponent<OscillateSpriteColor>().PauseOscillation();
            }
        }
    }
    
    void OnMouseExit()
    {
        if (worldEnabled && gameStatemanager.gameState == GameStateManager.GameState.WorldSelect)
        {
            mouseInsideWorld = false;
            if (!worldIsHighlighted)
            {
                StopCoroutine("GrowLevel");
                StartCoroutine("ShrinkLevel");
                glowSprite.GetComponent<OscillateSpriteColor>().ResumeOsciallation();
            }
        }
    }

    public bool IsNextWorldUnlocked()
    {
        // Compares against the threshold with >=. With amountToUnlock 5, five completed levels
        // unlock the next world.
        if (worldPuzzles.CompletedLevels() >= unlockNextWorldCount)
            return true;
        return false;
    }
}
