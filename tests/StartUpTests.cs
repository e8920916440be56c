using System.IO;
using UnityEngine;
using Xunit;

public class StartUpTests
{
	[Fact]
	public void ANewDataFolderGetsTheDefaultPreferencesAndTheGameSceneOpens()
	{
		using (var game = new GameSession())
		{
			game.Play("wait 0.1");
			Assert.True(game.Logged("Creating pref: tint"));
			Assert.Equal("v.1.0", PlayerPrefsUtility.GetEncryptedString("version"));
			game.Play("wait 0.8");
			Assert.Equal("Loader", EngineDriver.ActiveSceneName);
			game.Play("wait 0.2");
			Assert.Equal("BirdGameScene", EngineDriver.ActiveSceneName);
			Assert.True(Loader.ApplyUpdate);
		}
	}
}
