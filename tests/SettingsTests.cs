// The settings screen (tint, colour option, unlock all), played through the start.
using System.Linq;
using UnityEngine;
using Xunit;

public class SettingsTests
{
	/// <summary>
	/// Row 0 is the tint and row 1 the colour option, as the assertions below use them.
	/// </summary>
	static string Text(SettingsManager s, int i) { return s.settingValues[i].Text; }

	/// <summary>
	/// Both flags must be off for the button to be hidden and unclickable.
	/// </summary>
	static bool[] UnlockButtonShown(SettingsManager s)
	{
		return new[] { s.unlockAllButton.GetComponent<Renderer>().enabled, s.unlockAllButton.GetComponent<Collider2D>().enabled };
	}

	[Fact]
	public void SettingsAreChangedSavedAndReadBackAndUnlockAllUnlocksEveryWorld()
	{
		using (var game = new GameSession())
		{
			game.Play("wait 2", "key Space", "wait 5");
			SettingsManager settings = game.Find<SettingsManager>();
			OtherEffects effects = game.Find<OtherEffects>();
			Assert.Equal(new[] { false, false }, UnlockButtonShown(settings));
			// The settings button sits at world position 8.1, 4.3. Clicking it enters the Settings
			// state and only then shows the unlock button.
			game.Play("mouse 8.1 4.3", "click");
			Assert.Equal(GameStateManager.GameState.Settings, game.State);
			Assert.True(settings.settingsBackground.enabled);
			Assert.All(settings.settingHeaders, h => Assert.True(h.GetComponent<Renderer>().enabled));
			Assert.Equal(new[] { true, true }, UnlockButtonShown(settings));

			// Right twice on the tint row gives tint 2 (blue). Down moves to the colour-option
			// row, where Right twice gives option 2 (deuteranopia). Both values are written to
			// encrypted prefs at once, before the screen is closed.
			game.Play("key RightArrow", "key RightArrow", "key DownArrow", "key RightArrow", "key RightArrow");
			Assert.Equal("blue", Text(settings, 0));
			Assert.Equal(effects.tintColors[2], effects.colorTint.color);
			Assert.Equal("deuteranopia", Text(settings, 1));
			Assert.Equal(2, PlayerPrefsUtility.GetEncryptedInt("tint"));
			Assert.Equal(2, PlayerPrefsUtility.GetEncryptedInt("coloroption"));
			game.Play("key Escape", "wait 0.1");
			Assert.Equal(GameStateManager.GameState.WorldSelect, game.State);
			Assert.False(settings.settingsBackground.enabled);
			Assert.Equal(new[] { false, false }, UnlockButtonShown(settings));

			// Unlock all: four presses on the unlock row, then the unlock transition reloads the scene.
			game.Play("mouse 8.1 4.3", "click", "key DownArrow", "key Return", "key Return", "key Return");
			// Three presses leave one to go, and nothing is saved yet. The fourth press sets
			// unlockall to 1 and starts the transition, which ends on the title screen.
			Assert.Equal("click 1\nmore time\n to confirm.", settings.unlockAllButton.buttonText.Text);
			Assert.Equal(0, PlayerPrefsUtility.GetEncryptedInt("unlockall"));
			game.Play("key Return", "wait 1");
			Assert.Equal(1, PlayerPrefsUtility.GetEncryptedInt("unlockall"));
			Assert.True(game.Find<LevelTransitionScreen>().background.enabled);
			game.Play("wait 4");
			Assert.Equal(GameStateManager.GameState.TitleScreen, game.State);
			Assert.Empty(EngineDriver.Exceptions);

			// The next start on the same data folder.
			using (var next = new GameSession(dataDir: game.DataDir))
			{
				next.Play("wait 2", "key Space", "wait 5");
				effects = next.Find<OtherEffects>();
				settings = next.Find<SettingsManager>();
				// The second start reads back the saved tint 2 and applies it to the tint colour,
				// and reads back the Deuteranopia option.
				Assert.Equal(2, effects.SelectedTintNumber);
				Assert.Equal(effects.tintColors[2], effects.colorTint.color);
				Assert.Equal(SettingsManager.ColorOptions.Deuteranopia, settings.colorOption);
				LevelSelectWorld[] worlds = Object.FindObjectsOfType<LevelSelectWorld>();
				Assert.Equal(4, worlds.Length);
				Assert.All(worlds, w => Assert.Equal(LevelSelectWorld.WorldLockedStatus.Unlocked, w.worldLockedStatus));
				Assert.All(worlds, w => Assert.True(w.GetComponent<SpriteRenderer>().enabled));

				// The staff birds' circles take the Deuteranopia palette.
				next.Play("key RightArrow", "key Return", "wait 4", "key RightArrow", "key Return", "wait 5");
				StaffBird bird = next.Find<StaffBird>();
				// The circle's start colour must be one of entry 1's colours in
				// birdCircleColorOptions.
				Assert.Contains(bird.colorCircle.startColor, settings.birdCircleColorOptions[1].colorList);
				Assert.Empty(EngineDriver.Exceptions);
			}
		}
	}

	[Fact]
	public void ValuesWrapABadSavedColourFallsBackAndAnUnfinishedUnlockStartsOverAfterClosing()
	{
		using (var game = new GameSession())
		{
			game.Play("wait 0.5");
			// An out-of-range option is saved before settings open, so the screen must show its
			// fallback, "random".
			PlayerPrefsUtility.SetEncryptedInt("coloroption", 7);
			game.Play("wait 1.5", "key Space", "wait 5", "mouse 8.1 4.3", "click");
			SettingsManager settings = game.Find<SettingsManager>();
			Assert.Equal("random", Text(settings, 1));

			// Left from the first tint and from the first colour option wraps to the last.
			game.Play("key LeftArrow", "key DownArrow", "key LeftArrow");
			Assert.Equal("green", Text(settings, 0));
			Assert.Equal("inverse", Text(settings, 1));
			// Left from option 0 wraps to the last entry, saved as 4, so the options run 0 to 4.
			Assert.Equal(4, PlayerPrefsUtility.GetEncryptedInt("coloroption"));

			// Down from the colour option, and Up from the tint, both reach the unlock row.
			game.Play("key DownArrow", "key Return", "key UpArrow", "key UpArrow", "key UpArrow", "key Return");
			// Each route pressed Return once, two presses in all. The marker has moved from arrow
			// 0 to arrow 4.
			Assert.Equal("click 2\n more times\n to confirm.", settings.unlockAllButton.buttonText.Text);
			Assert.True(settings.settingsArrows[4].GetComponent<SpriteRenderer>().enabled);
			Assert.False(settings.settingsArrows[0].GetComponent<SpriteRenderer>().enabled);

			// Closing starts the count over: four more presses are needed.
			game.Play("key Escape", "mouse 8.1 4.3", "click", "key Return", "key Return", "key Return");
			// After reopening, three presses leave one to go, so the two earlier presses were
			// dropped, and unlockall stays 0.
			Assert.Equal("click 1\nmore time\n to confirm.", settings.unlockAllButton.buttonText.Text);
			Assert.Equal(0, PlayerPrefsUtility.GetEncryptedInt("unlockall"));
			Assert.Empty(EngineDriver.Exceptions);
		}
	}
}
