using UnityEngine;
using System.Collections;

/// <summary>
/// The first screen of the game scene. It puts the game in the TitleScreen state and waits for any
/// key; then it hides its own sprite (if it has one) and hands over to world select.
/// </summary>
public class TitleScreen : SPBehavior
{
	public delegate void PreGoWorldSelectDelegate();
	public static event PreGoWorldSelectDelegate OnPreGoWorldSelect;

	public delegate void GoToWorldSelectDelegate();
	public static event GoToWorldSelectDelegate OnGoToWorldSelect;

	public delegate void TitleScreenOverDelegate();
	public static event TitleScreenOverDelegate OnTitleScreenOver;

	private GameStateManager gameStateManager;
	private SpriteRenderer titleSprite;

	void Awake()
	{
		gameStateManager = GameObject.FindGameObjectWithTag("GameStateManager").GetComponent<GameStateManager>();
		titleSprite = GetComponent<SpriteRenderer>();
	}

	void Start()
	{
		gameStateManager.gameState = GameStateManager.GameState.TitleScreen;
		StartCoroutine(ReadInputRoutine());
	}

	private IEnumerator ReadInputRoutine()
	{
		// Only a key pressed while the title is up counts.
		while (!(gameStateManager.gameState == GameStateManager.GameState.TitleScreen && Input.anyKeyDown))
		{
			yield return null;
		}

		EndTitleScreen();
	}

	private void EndTitleScreen()
	{
		if (titleSprite)
		{
			titleSprite.enabled = false;
		}

		if (OnPreGoWorldSelect != null)
		{
			OnPreGoWorldSelect();
		}

		if (OnGoToWorldSelect != null)
		{
			OnGoToWorldSelect();
		}

		if (OnTitleScreenOver != null)
		{
			OnTitleScreenOver();
		}
	}
}
