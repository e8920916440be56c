/*
 * Opens levels in the city, mountain and snowy worlds and checks the scenery each one brings:
 * backdrop and pole sprites, weather effects, moving props and level music. The checks follow one
 * order: they appear when a level opens, hold still while paused, move again after resuming, and
 * stop or hide once BackToLevelSelect has left the level. Each test seeds EngineDriver before a
 * level opens, so the random weather and backdrop choices repeat on every run. Shown and Music
 * read the visible state that the assertions compare.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class SceneryTests
{
	/// <summary>
	/// Key script used by all three tests to leave a level. Escape pauses, then two Right presses
	/// and Return are entered twice. The trailing 7 s wait lets the way back finish, so the state
	/// is LevelSelect when the next assertion reads it.
	/// </summary>
	static readonly string[] BackToLevelSelect =
		{ "key Escape", "key RightArrow", "key RightArrow", "key Return", "key RightArrow", "key RightArrow", "key Return", "wait 7" };

	/// <summary>
	/// Visibility is taken from the SpriteRenderer's enabled flag only, so a prop that is enabled
	/// but fully transparent still counts as shown.
	/// </summary>
	static bool Shown(Component c) { return c.GetComponent<SpriteRenderer>().enabled; }

	/// <summary>
	/// The music source is looked up again on each call, so it stays valid after the level changes.
	/// </summary>
	static AudioSource Music(GameSession game) { return game.Find<LevelAudioManager>().GetComponent<AudioSource>(); }

	[Fact]
	public void CitySceneryStartsWithTheLevelHoldsOnPauseAndStopsOnTheWayBack()
	{
		using (var game = new GameSession())
		{
			EngineDriver.Seed(2); // a rainy day
			game.OpenLevel(0);
			EnvironmentManager em = game.Find<EnvironmentManager>();
			BackgroundManager bm = game.Find<BackgroundManager>();
			Assert.True(Shown(em.cityBus) && em.cityBus.busStopSprite.enabled && Shown(em.umbrella) && Shown(em.backgroundRain));
			Assert.StartsWith("city_backdrop_", bm.skylineSprite.sprite.name);
			Assert.True(bm.skylineSprite.enabled && bm.leftPole.enabled && bm.rightPole.enabled);
			Assert.True(Music(game).isPlaying);
			Assert.StartsWith("city_music_", Music(game).clip.name);

			// Positions are sampled after pausing: 2 s of game time must leave them unchanged,
			// while 1 s after the second Escape the umbrella has moved.
			game.Play("key Escape");
			float bus = em.cityBus.transform.position.x, umbrella = em.umbrella.transform.position.x;
			game.Play("wait 2");
			Assert.Equal(bus, em.cityBus.transform.position.x);
			Assert.Equal(umbrella, em.umbrella.transform.position.x);
			game.Play("key Escape", "wait 1");
			Assert.NotEqual(umbrella, em.umbrella.transform.position.x);

			game.Play(BackToLevelSelect);
			Assert.Equal(GameStateManager.GameState.LevelSelect, game.State);
			Assert.False(Shown(em.cityBus) || em.cityBus.busStopSprite.enabled || Shown(em.umbrella));
			// Rain is judged by its alpha reaching 0 rather than by Shown.
			Assert.Equal(0f, em.backgroundRain.GetComponent<SpriteRenderer>().color.a);
			Assert.False(bm.skylineSprite.enabled || bm.leftPole.enabled);
			Assert.False(Music(game).isPlaying);
			Assert.Empty(EngineDriver.Exceptions);
		}
	}

	[Fact]
	public void RainAndMusicComeBackWithTheNextVisitOnly()
	{
		using (var game = new GameSession())
		{
			EngineDriver.Seed(2); // rain on the first visit
			game.OpenLevel(0);
			EnvironmentManager em = game.Find<EnvironmentManager>();
			Assert.True(Shown(em.backgroundRain));
			game.Play(BackToLevelSelect);

			// the first track has run out: no next track starts in level select
			int start = game.Log.Count;
			// LogSounds is a static switch and is reset in finally, so only this stretch is logged
			// and later tests do not see it turned on.
			EngineDriver.LogSounds = true;
			try
			{
				// 95 s in level select gives the first track time to end; the music source must
				// then be idle.
				game.Play("wait 95");
				Assert.False(Music(game).isPlaying);
				// Reseeding before the second entry repeats the rainy choice, so the rain and
				// umbrella checks below hold.
				EngineDriver.Seed(2); // rain again
				game.Play("key RightArrow", "key Return", "wait 6");
			}
			finally
			{
				EngineDriver.LogSounds = false;
			}
			Assert.Equal(GameStateManager.GameState.StaffSetup, game.State);
			Assert.True(Shown(em.backgroundRain) && Shown(em.umbrella));
			// The comparison uses three decimal places, so an alpha such as 0.6002 still passes.
			Assert.Equal(0.6f, em.backgroundRain.GetComponent<SpriteRenderer>().color.a, 3);
			// Exactly one LevelAudioManager line after the mark: the track for the new visit, with
			// none started during the idle wait.
			Assert.Equal(1, game.Log.Skip(start).Count(l => l.StartsWith("Sound: LevelAudioManager plays")));
			Assert.Empty(EngineDriver.Exceptions);
		}
	}

	[Fact]
	public void MountainCloudsAndTruckThenSnowAndWalkersCome()
	{
		using (var game = new GameSession())
		{
			EngineDriver.Seed(2); // a backdrop with the pickup truck
			// World index 1 and level index 0, both 0-based, reached through the unlock-all route.
			UnlockedWorlds.OpenLevel(game, 1, 0);
			EnvironmentManager em = game.Find<EnvironmentManager>();
			BackgroundManager bm = game.Find<BackgroundManager>();
			Assert.Equal("mountain_backdrop_0", bm.skylineSprite.sprite.name);
			Assert.True(em.cloudParticleSystem.isPlaying && em.pickupTruck.truckSpriteRenderer.enabled);
			Assert.False(em.windmill.windmillFans.enabled);
			Assert.StartsWith("mountainfield_music_", Music(game).clip.name);
			game.Play("key Escape");
			// As in the city test, the truck must stand still over 2 s of pause and move within 1
			// s of resuming.
			float truck = em.pickupTruck.transform.position.x;
			game.Play("wait 2");
			Assert.Equal(truck, em.pickupTruck.transform.position.x);
			game.Play("key Escape", "wait 1");
			Assert.NotEqual(truck, em.pickupTruck.transform.position.x);
			game.Play(BackToLevelSelect);
			Assert.False(em.cloudParticleSystem.isPlaying || em.pickupTruck.truckSpriteRenderer.enabled);

			// WorldThree: snow at once, a walker within 65 s
			game.Play("key Escape", "wait 3", "key RightArrow", "key RightArrow", "key RightArrow", "key Return", "wait 4",
				"key RightArrow", "key Return", "wait 6");
			Assert.StartsWith("snowy_backdrop_", bm.skylineSprite.sprite.name);
			Assert.StartsWith("snowyplace_music_", Music(game).clip.name);
			Assert.True(em.snowParticleSystem.isPlaying);
			SnowWalk[] walkers = { em.snowWalkOne, em.snowWalkTwo };
			// Polls in 1 s steps, at most 65 times, until a walker is enabled and within 8 units
			// of the centre. Running out of steps does not fail by itself; the Contains check
			// below does, and it also needs the walker's sprite shown and its audio source
			// playing.
			for (int i = 0; i < 65 && !walkers.Any(w => w.SnowWalkEnabled && Mathf.Abs(w.transform.position.x) < 8f); i++)
				game.Play("wait 1");
			Assert.Contains(walkers, w => Shown(w) && Mathf.Abs(w.transform.position.x) < 8f && w.audioSource.isPlaying);

			game.Play(BackToLevelSelect);
			Assert.False(em.snowParticleSystem.isPlaying);
			// Both walkers must be disabled and silent after leaving, not just off screen.
			Assert.All(walkers, w => Assert.False(w.SnowWalkEnabled || w.audioSource.isPlaying));
			Assert.Empty(EngineDriver.Exceptions);
		}
	}
}
