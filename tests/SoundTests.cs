// Key signatures and the staff birds' sounds, played through the start.
using System.Linq;
using UnityEngine;
using Xunit;

public class SoundTests
{
	[Fact]
	public void SharpsAndFlatsShowOnTheirRowsAndSoundThroughTheirMixerGroups()
	{
		EngineDriver.LogSounds = true;
		try
		{
			using (var game = new GameSession(dataDir: Saves.WithAllUnlocked()))
			{
				// WorldThree level 1 "Low Winds": bass staff, B flat + C sharp.
				game.OpenLevel(0, 2);
				Staff staff = game.Find<Staff>();
				var shown = staff.musicRows.Where(r => r.signatureSymbol.enabled).Select(r => staff.musicRows.IndexOf(r) + " " + r.signatureSymbol.sprite.name);
				Assert.Equal(new[] { "4 flat", "5 sharp" }, shown.ToArray());

				StaffAudioManager audio = game.Find<StaffAudioManager>();
				float flat, sharp;
				Assert.True(audio.flatBirdPitch.GetFloat("flatbird", out flat));
				Assert.True(audio.sharpBirdPitch.GetFloat("sharpbird", out sharp));
				Assert.Equal(0.94387f, flat, 4);
				Assert.Equal(1.05946f, sharp, 4);

				// The Normal bird starts on C3 (sharp), then goes down to B2 (flat) and flies.
				StaffBird bird = staff.staffBirdList[0];
				Assert.Equal("SharpBird", bird.GetComponent<AudioSource>().outputAudioMixerGroup.name);
				game.Play("key DownArrow", "key Space", "wait 9");
				Assert.True(game.Logged("(Normal) plays Pianos_B2 via FlatBird"));

				// Up to A3 (natural): no group; the SoleLine bird on F3 is natural too.
				game.Play("key UpArrow", "key UpArrow", "key UpArrow", "key UpArrow", "key UpArrow", "key Space", "wait 9");
				Assert.Contains(game.Log, l => l.EndsWith("(Normal) plays Pianos_A3"));
				Assert.Contains(game.Log, l => l.EndsWith("(SoleLine) plays Pianos_F3"));
				Assert.True(game.Logged("LEVEL IS COMPLETE"));
				Assert.Empty(EngineDriver.Exceptions);
			}
		}
		finally
		{
			EngineDriver.LogSounds = false;
		}
	}

	[Fact]
	public void AnInvisibleBirdAlwaysSoundsItsSecretNoteFromTheWorldsScale()
	{
		EngineDriver.LogSounds = true;
		try
		{
			using (var game = new GameSession(dataDir: Saves.WithAllUnlocked()))
			{
				// WorldFour level 1 "Hidden Stone": the Invisible bird sits on B4, its secret note is D5.
				game.OpenLevel(0, 3);
				game.Play("key Space", "wait 3");
				Assert.True(game.Logged("Bird *not* on secret spot"));
				Assert.Contains(game.Log, l => l.EndsWith("(Invisible) plays Creek_D5"));
				Assert.Empty(EngineDriver.Exceptions);
			}
		}
		finally
		{
			EngineDriver.LogSounds = false;
		}
	}
}
