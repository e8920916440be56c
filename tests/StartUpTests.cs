/*
 * Starts a session on a new data folder whose settings file is the default preferences with the
 * first entry's intValue changed to 2. It then checks that the loader creates the tint pref with
 * that value, that the scene moves from Loader to BirdGameScene, and that the tint is applied.
 */
using System.IO;
using System.Text.Json.Nodes;
using UnityEngine;
using Xunit;

public class StartUpTests
{
	[Fact]
	public void ANewDataFolderGetsTheDefaultPreferencesAndTheGameSceneOpens()
	{
		// The default preferences with a tint of 2, kept in the data folder the session deletes: the player starts with it.
		string dir = Saves.NewFolder();
		string settings = Path.Combine(dir, "GameSettings.json");
		JsonNode defaults = Saves.Read(HostOptions.ForRepository(null).ResolvedSettingsFile);
		// The first prefsList entry is the tint, as the "Creating pref: tint" log line and the
		// tint value of 2 below confirm.
		defaults["prefsList"][0]["intValue"] = 2;
		Directory.CreateDirectory(dir);
		File.WriteAllText(settings, defaults.ToJsonString());
		using (var game = new GameSession(dataDir: dir, settingsFile: settings))
		{
			game.Play("wait 0.1");
			Assert.True(game.Logged("Creating pref: tint"));
			Assert.Equal(2, PlayerPrefsUtility.GetEncryptedInt("tint"));
			Assert.Equal("v.1.0", PlayerPrefsUtility.GetEncryptedString("version"));
			game.Play("wait 0.8");
			Assert.Equal("Loader", EngineDriver.ActiveSceneName);
			game.Play("wait 0.2");
			Assert.Equal("BirdGameScene", EngineDriver.ActiveSceneName);
			Assert.True(Loader.ApplyUpdate);
			game.Play("wait 0.1");
			Assert.Equal(2, game.Find<OtherEffects>().SelectedTintNumber);
		}
	}
}
