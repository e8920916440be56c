/*
 * Flies WorldOne level 1 with two different staff-bird placements and samples the tilt-shift blur
 * and the volante text for 10 seconds. Solve presses the keys and Space, then polls every 0.1
 * seconds for 100 steps. It keeps the largest blurArea and, only while the text renderer is
 * enabled, the largest top-left alpha. Both placements must log a success with a value of 10.
 */
using UnityEngine;
using UnityStandardAssets.ImageEffects;
using Xunit;

public class VolanteTests
{
	/// <summary>Flies and solves WorldOne "Sleepy Neighbour"; returns the most blur and volante-text alpha seen.</summary>
	static void Solve(GameSession game, string[] keys, out float maxBlur, out float maxTextAlpha)
	{
		game.OpenLevel(1);
		game.Play(keys);
		game.Play("key Space");
		TiltShift blur = game.Find<TiltShift>();
		OtherEffects effects = game.Find<OtherEffects>();
		maxBlur = 0f;
		maxTextAlpha = 0f;
		for (int i = 0; i < 100; i++)
		{
			game.Play("wait 0.1");
			maxBlur = System.Math.Max(maxBlur, blur.blurArea);
			// Alpha counts only while the renderer is on, so leftover alpha on hidden text does
			// not raise the maximum.
			if (effects.volanteText.GetComponent<Renderer>().enabled)
				maxTextAlpha = System.Math.Max(maxTextAlpha, effects.volanteText.ColorTopLeft.a);
		}
		Assert.True(game.Logged("Bird value: 10. Nest Value: 10 **SUCCESS**"));
		Assert.Empty(EngineDriver.Exceptions);
	}

	[Fact]
	public void BirdsOnTheVolanteNotesShowTheVolanteEffect()
	{
		using (var game = new GameSession())
		{
			// rows 7, 9 (the sleeping bird) and 11: C5, E5, G5, the level's volante
			float blur, text;
			Solve(game, new[] { "key UpArrow", "key RightArrow", "key RightArrow",
				"key UpArrow", "key UpArrow", "key UpArrow", "key UpArrow", "key UpArrow" }, out blur, out text);

			Assert.True(game.Logged("Found All Volvantes"));
			Assert.True(blur > 14f, "blur " + blur);
			Assert.True(text > 0.9f, "text alpha " + text);
			// Once sampling ends the blur is back at 0, so the effect does not persist.
			Assert.Equal(0f, game.Find<TiltShift>().blurArea);
		}
	}

	[Fact]
	public void AnotherSolutionShowsNoVolanteEffect()
	{
		using (var game = new GameSession())
		{
			// rows 9, 9, 9 (E5, E5, E5): 1 + 3 + 3 + 3 = 10 solves the level off the volante
			float blur, text;
			Solve(game, new[] { "key UpArrow", "key UpArrow", "key UpArrow", "key RightArrow", "key RightArrow",
				"key UpArrow", "key UpArrow", "key UpArrow" }, out blur, out text);

			Assert.False(game.Logged("Found All Volvantes"));
			Assert.Equal(0f, blur);
			// Both maxima are exactly 0, which means neither blur nor text showed at any sampled
			// step.
			Assert.Equal(0f, text);
		}
	}
}
