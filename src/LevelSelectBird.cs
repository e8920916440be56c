/*
 * Drives one clickable level marker on the level select screen. SetupBird gives it a zero-based
 * level index and its PuzzleElement, then leaves it hidden and unclickable until ShowBirdLevel is
 * called. Static events from the level select, loading, cursor, exit and unlock code then hide it
 * or switch its collider. Hovering or HighlightLevel runs GrowBird, which scales the bird up and
 * shows the puzzle's attempts and time, and ShrinkBird undoes that. Both coroutines are started
 * and stopped by name so each can cancel the other, and a click while birdEnabled raises
 * OnLoadLevel with the world and index.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class LevelSelectBird : SPBehavior {
	LevelSelectManager levelSelectManager;
	LevelSelectWorld levelSelectWorld;
	LevelSelectWorld.LevelSelectEnum world;
	PuzzleElement puzzle;
	LevelSelectManager.InfoTextPosition infoTextPosition;
	SpriteRenderer spriteRenderer;
	Collider2D collider;
	public TypogenicText levelNumberText;
	Renderer numberTextRenderer;
	public SpriteRenderer completeSprite;
	bool birdEnabled;
	int levelToLoad;
	bool levelIsHighlighted;

	public delegate void LoadLevelDelegate(LevelSelectWorld.LevelSelectEnum w, int i);
	public static event LoadLevelDelegate OnLoadLevel;

	public bool levelIsSolved{
		get{ return puzzle.levelIsSolved; }
		set{ puzzle.levelIsSolved = value; }
	}

	Vector3 normalSize;
	Vector3 largeSize;

	bool mouseInsideBird;

	/// <summary>
	/// Every handler added here is removed in OnDisable, so a disabled bird no longer reacts to
	/// these static events.
	/// </summary>
	void OnEnable(){
		LevelSelectManager.OnEnableLevelSelect += OnEnableLevelSelect;
		LevelSelectManager.OnPreReturnToWorld += OnPreReturnToWorld;
		LevelSelectManager.OnReturnToWorld += OnReturnToWorld;
		LevelLoadingManager.OnPreMoveToLevel += OnPreMoveToLevel;
		LevelLoadingManager.OnMoveToLevel += OnMoveToLevel;
		MouseCursor.OnMouseHasMoved += OnMouseHasMoved;
		ExitButton.OnExitQuitButton += OnExitQuitButton;
		ExitButton.OnHideExitQuit += OnHideExitQuit;
		UnlockAllButton.OnUnlockAll += OnUnlockAll;
	}

	void OnDisable(){
		LevelSelectManager.OnEnableLevelSelect -= OnEnableLevelSelect;
		LevelSelectManager.OnPreReturnToWorld -= OnPreReturnToWorld;
		LevelSelectManager.OnReturnToWorld -= OnReturnToWorld;
		LevelLoadingManager.OnPreMoveToLevel -= OnPreMoveToLevel;
		LevelLoadingManager.OnMoveToLevel -= OnMoveToLevel;
		MouseCursor.OnMouseHasMoved -= OnMouseHasMoved;
		ExitButton.OnExitQuitButton -= OnExitQuitButton;
		ExitButton.OnHideExitQuit -= OnHideExitQuit;
		UnlockAllButton.OnUnlockAll -= OnUnlockAll;
	}

//
// Class Methods
//

	void OnEnableLevelSelect(){
		if(birdEnabled){
			HideBirdLevel();
		}
	}

	void OnPreReturnToWorld(){
		if(birdEnabled){
			HideBirdLevel();
		}
	}

	void OnReturnToWorld(){
		if(birdEnabled){
			HideBirdLevel();
		}
	}

	void OnMoveToLevel(){
		HideBirdLevel();
	}

	/// <summary>
	/// Only clears birdEnabled, so hover and clicks are ignored while the bird stays visible until
	/// OnMoveToLevel hides it.
	/// </summary>
	void OnPreMoveToLevel(){
		birdEnabled = false;
	}

	/// <summary>
	/// Moving the cursor shrinks an enlarged bird, including one grown by HighlightLevel;
	/// levelIsHighlighted is left as it is.
	/// </summary>
	void OnMouseHasMoved(){
		if(birdEnabled){
			StopCoroutine("GrowBird");
			StartCoroutine("ShrinkBird");
		}
	}

	void OnExitQuitButton(GameStateManager.GameState ps, GameStateManager.GameState gs){
		// Only visible birds are disabled, so OnHideExitQuit re-enables exactly those and hidden
		// birds stay unclickable.
		if(spriteRenderer.enabled){
			DisableBird();
		}
	}

	void OnHideExitQuit(){
		if(spriteRenderer.enabled){
			EnableBird();
		}
	}

	void OnUnlockAll(){
		// Only the collider is turned off; birdEnabled keeps its value.
		collider.enabled = false;
	}

	void Awake(){
		collider = GetComponent<Collider2D>();
		spriteRenderer = GetComponent<SpriteRenderer>();
		// Needs an object tagged LevelSelectManager in the scene, or GetComponent is called on
		// null.
		levelSelectManager = GameObject.FindGameObjectWithTag("LevelSelectManager").GetComponent<LevelSelectManager>();
		levelSelectWorld = GetComponentInParent<LevelSelectWorld>();
		numberTextRenderer = levelNumberText.GetComponent<Renderer>();
	}

	void Start(){
		normalSize = transform.localScale;
		// Example: a normalSize of (1,1,1) gives a largeSize of (1.3,1.3,1.3).
		largeSize = normalSize * 1.3f;
	}

	public void SetupBird(LevelSelectWorld w, int i, PuzzleElement pz){
		levelSelectWorld = w;
		levelToLoad = i;
		// i is zero-based, so level 0 is labelled "1".
		levelNumberText.Text = (i+1).ToString();
		world = w.world;
		puzzle = pz;
		HideBird();
		DisableBird();
	}

	public void SetInfoTextPosition(){
		// A position with x or y exactly zero matches no branch and keeps the previous
		// infoTextPosition.
		if(transform.position.x < 0 && transform.position.y > 0){
			infoTextPosition = LevelSelectManager.InfoTextPosition.TopRight;
			return;
		}
		if(transform.position.x > 0 && transform.position.y > 0){
			infoTextPosition = LevelSelectManager.InfoTextPosition.TopLeft;
			return;
		}
		if(transform.position.x < 0 && transform.position.y < 0){
			infoTextPosition = LevelSelectManager.InfoTextPosition.BottomLeft;
			return;
		}
		if(transform.position.x > 0 && transform.position.y < 0){
			infoTextPosition = LevelSelectManager.InfoTextPosition.BottomRight;
		}
	}

	void ShowBird(){
		spriteRenderer.enabled = true;
		numberTextRenderer.enabled = true;
		if(puzzle.levelIsSolved){
			completeSprite.enabled = true;
		}else{
			completeSprite.enabled = false;
		}
	}

	void HideBird(){
		spriteRenderer.enabled = false;
		numberTextRenderer.enabled = false;
		completeSprite.enabled = false;
	}

	void EnableBird(){
		birdEnabled = true;
		collider.enabled = true;
	}

	void DisableBird(){
		birdEnabled = false;
		collider.enabled = false;
	}

	public void ShowBirdLevel(){
		ShowBird();
		EnableBird();
		birdEnabled = true;
	}

	public void HideBirdLevel(){
		HideBird();
		DisableBird();
		birdEnabled = false;
		// Resets the scale so a bird hidden partway through growing comes back at normal size.
		transform.localScale = normalSize;
	}

	public void HighlightLevel(){
		levelIsHighlighted = true;
		StopCoroutine("ShrinkBird");
		StartCoroutine("GrowBird");
	}

	public void UnHighlightLevel(){
		if(birdEnabled){
			levelIsHighlighted = false;
			// A bird still under the cursor stays large after losing the highlight; OnMouseExit
			// shrinks it later.
			if(!mouseInsideBird){
				StopCoroutine("GrowBird");
				StartCoroutine("ShrinkBird");
			}
		}
	}

	void OnMouseEnter(){
		if(birdEnabled){
			mouseInsideBird = true;
			if(!levelIsHighlighted){
				StopCoroutine("ShrinkBird");
				StartCoroutine("GrowBird");
				// Reports this bird's position in its world's levelBirdList; IndexOf gives -1 if
				// the bird is not in that list.
				levelSelectManager.HighlightedLevel = levelSelectWorld.levelBirdList.IndexOf(this);
			}
		}
	}

	void OnMouseExit(){
		if(birdEnabled){
			mouseInsideBird = false;
			if(!levelIsHighlighted){
				StopCoroutine("GrowBird");
				StartCoroutine("ShrinkBird");
			}
		}
	}

	void OnMouseDown(){
		if(birdEnabled){
			LoadBirdLevel();
		}
	}

	void OnMouseUp(){
	}

	IEnumerator GrowBird(){
		float t = 0f;
		if(puzzle.levelIsSolved){
			levelSelectManager.ShowLevelInfoText(puzzle.attempts, puzzle.levelTimeString, transform.position, infoTextPosition);
		}else{
			levelSelectManager.ShowLevelInfoText(puzzle.attempts, "---", transform.position, infoTextPosition);
		}
		// t grows by 7 per second, so the loop ends after about 0.14 s (about 9 frames at 60 fps);
		// Lerp clamps t at 1, so the last step lands exactly on largeSize.
		while(t < 1){
			t += Time.deltaTime * 7f;
			transform.localScale = Vector3.Lerp(transform.localScale, largeSize, t);
			yield return null;
		}
	}

	IEnumerator ShrinkBird(){
		float t = 0f;
		levelSelectManager.HideLevelInfoText();
		while(t < 1){
			t += Time.deltaTime * 7f;
			transform.localScale = Vector3.Lerp(transform.localScale, normalSize, t);
			yield return null;
		}
	}

	public void LoadBirdLevel(){
		// With no subscriber nothing happens and the bird stays enabled; otherwise birdEnabled is
		// cleared first so further clicks are ignored.
		if(OnLoadLevel != null){
			birdEnabled = false;
			OnLoadLevel(world, levelToLoad);
		}
	}
}
