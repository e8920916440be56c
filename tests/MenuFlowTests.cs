// The title, world select and level select, played through the start.
using UnityEngine;
using Xunit;

public class MenuFlowTests
{
	/// <summary>
	/// The same text shows completed counts in world select and attempts and time in level select.
	/// </summary>
	static string Info(GameSession game) { return game.Find<LevelSelectManager>().levelInfoText.Text; }

	[Fact]
	public void AKeyAtTheTitleGoesOnToWorldSelect()
	{
		using (var game = new GameSession())
		{
			// Two seconds brings up the title, and any key, here A, moves on from it.
			game.Play("wait 2");
			SpriteRenderer title = game.Find<TitleScreen>().GetComponent<SpriteRenderer>();
			Assert.Equal(GameStateManager.GameState.TitleScreen, game.State);
			Assert.True(title.enabled);
			game.Play("key A", "wait 5");
			Assert.False(title.enabled);
			Assert.Equal(GameStateManager.GameState.WorldSelect, game.State);
			Assert.Equal("select world", game.Find<LevelSelectManager>().labelText.Text);
			Assert.Empty(EngineDriver.Exceptions);
		}
	}

	// WorldOne needs amountToUnlock (2) solved puzzles before WorldTwo opens. The keys wrap over the
	// unlocked worlds only; a click on the highlighted world opens its levels.
	[Theory]
	[InlineData(1, 1, "1/3\ncompleted")]
	[InlineData(2, 2, "0/2\ncompleted")]
	public void WorldSelectMovesOverUnlockedWorldsAndAClickOpensOne(int solved, int unlocked, string secondInfo)
	{
		// One solved puzzle stays below the 2 needed, so only WorldOne opens. Two solved puzzles
		// meet the limit and open WorldTwo, whose info reads 0/2.
		string dir = Saves.WithSolved("WorldOne", solved == 1 ? new[] { 0 } : new[] { 0, 1 });
		using (var game = new GameSession(dataDir: dir))
		{
			game.Play("wait 2", "key Space", "wait 5");
			LevelSelectManager select = game.Find<LevelSelectManager>();
			Assert.Equal(unlocked, select.unlockedWorldList.Count);
			// From no highlight, D highlights the first world.
			game.Play("key D", "wait 0.2");
			Assert.Equal(0, select.HighlightedWorld);
			Assert.Equal(solved + "/3\ncompleted", Info(game));
			// J steps back and wraps to the last unlocked world: index 0 with one world and 1 with
			// two.
			game.Play("key J", "wait 0.2");
			Assert.Equal(unlocked - 1, select.HighlightedWorld);
			Assert.Equal(secondInfo, Info(game));
			// These seven moves are expected to cancel out, leaving world 0 highlighted in both
			// cases.
			game.Play("key K", "key L", "key W", "key S", "key LeftArrow", "key RightArrow", "key H", "wait 0.2");
			Assert.Equal(0, select.HighlightedWorld);

			LevelSelectWorld last = select.unlockedWorldList[unlocked - 1];
			// The pointer goes to the world's own scene position, and the wait covers the move
			// into level select.
			game.Play("mouse " + last.transform.position.x + " " + last.transform.position.y, "click", "wait 4");
			Assert.Equal(GameStateManager.GameState.LevelSelect, game.State);
			Assert.Same(last, select.activeWorld);
			Assert.All(last.levelBirdList, b => Assert.True(b.GetComponent<SpriteRenderer>().enabled));
			Assert.Empty(EngineDriver.Exceptions);
		}
	}

	// WorldTwo's puzzles solved, WorldOne's not: WorldTwo stays locked and WorldThree is open. Return opens
	// the world the pointer is on.
	[Fact]
	public void ReturnOpensTheHoveredWorldWhenALockedWorldComesBeforeIt()
	{
		using (var game = new GameSession(dataDir: Saves.WithSolved("WorldTwo", 0, 1)))
		{
			game.Play("wait 2", "key Space", "wait 5");
			LevelSelectManager select = game.Find<LevelSelectManager>();
			LevelSelectWorld third = select.levelSelectWorldList[2];
			// The locked WorldTwo at index 1 is left out, so the unlocked list holds the first and
			// third worlds.
			Assert.Equal(new[] { select.levelSelectWorldList[0], third }, select.unlockedWorldList);
			game.Play("mouse " + third.transform.position.x + " " + third.transform.position.y, "wait 0.5", "key Return", "wait 4");
			Assert.Equal(GameStateManager.GameState.LevelSelect, game.State);
			Assert.Same(third, select.activeWorld);
			Assert.Empty(EngineDriver.Exceptions);
		}
	}

	[Fact]
	public void LevelSelectStepsJumpsShowsStatsGoesBackAndReturnLoadsTheLevelWithTheFade()
	{
		using (var game = new GameSession(dataDir: Saves.WithSolved("WorldOne", 0)))
		{
			game.OpenWorld();
			LevelSelectManager select = game.Find<LevelSelectManager>();
			game.Play("key RightArrow", "wait 0.2");
			Assert.Equal(0, select.HighlightedLevel);
			// The saves mark WorldOne's first puzzle solved, so its stats show; the second, never
			// played, shows 0 and ---.
			Assert.Equal("Attempts: 2\nTime: 0:42", Info(game));
			game.Play("key D", "wait 0.2");
			Assert.Equal("Attempts: 0\nTime: ---", Info(game));
			// Level 3's bird laid out in the bottom-right quarter: its info text goes below right of it.
			LevelSelectBird third = select.activeWorld.levelBirdList[2];
			third.transform.position = new Vector3(3f, -2f, 0f);
			// SetInfoTextPosition is rerun after the move so the text follows the bird: a bird at
			// (3, −2) puts the text at (4, −2.5).
			third.SetInfoTextPosition();
			// Left goes back to level 0, and A wraps from there to the last level, 2.
			game.Play("key LeftArrow", "key A");
			Assert.Equal(2, select.HighlightedLevel);
			Assert.Equal(new Vector3(4f, -2.5f, 0f), select.levelInfoText.transform.position);
			// Up jumps to the first level and S to the last.
			game.Play("key UpArrow");
			Assert.Equal(0, select.HighlightedLevel);
			game.Play("key S");
			Assert.Equal(2, select.HighlightedLevel);

			game.Play("key Escape", "wait 3");
			Assert.Equal(GameStateManager.GameState.WorldSelect, game.State);
			// Back in world select, the level highlight is −1 and the level birds are hidden.
			Assert.Equal(-1, select.HighlightedLevel);
			Assert.False(select.activeWorld.levelBirdList[0].GetComponent<SpriteRenderer>().enabled);

			game.Play("key RightArrow", "key Return", "wait 4", "key L", "key L", "key Return", "wait 0.5");
			Assert.True(game.Logged("Loading WorldOne, Level 1"));
			// Half a second into the load the fade is almost opaque, and four seconds later it has
			// cleared in staff setup.
			Assert.True(game.Find<LevelLoadingManager>().fadeScreen.color.a > 0.9f);
			game.Play("wait 4");
			Assert.Equal(GameStateManager.GameState.StaffSetup, game.State);
			Assert.Equal(0f, game.Find<GameManager>().fadeScreen.color.a, 2);
			Assert.Equal("Sleepy Neighbour", game.Find<GameManager>().loadedPuzzle.LevelName);
			Assert.Empty(EngineDriver.Exceptions);
		}
	}
}
