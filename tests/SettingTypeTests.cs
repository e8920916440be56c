/*
 * Tests SettingType on its own, without a game session: labelled integers with inclusive or
 * exclusive bounds, floats, booleans, string lists and enums. Each value is stepped with Increase
 * or Decrease and read back through GetValue<T> and the name properties. The constructor resets
 * EngineDriver, and xUnit builds a new instance for every test.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class SettingTypeTests
{
	/// <summary>
	/// The values 1, 5 and 10 are not 0, 1 and 2, so the enum test shows that stepping goes by
	/// declaration index: index 0 stepped up gives Normal (5), not 2.
	/// </summary>
	public enum Speed { Slow = 1, Normal = 5, Fast = 10 }

	public SettingTypeTests()
	{
		EngineDriver.Reset();
	}

	static List<string> Labels() { return new List<string> { "Low", "Mid", "High" }; }

	[Fact]
	public void StepsALabelledIntegerSettingAndReadsItsValue()
	{
		// min 0 and max 4, both exclusive: the value runs 1..3
		var volume = new SettingType(1, 0, 4, false, false, Labels());

		// Two steps from 1 reach 3, the highest value below the exclusive maximum 4. A third step
		// wraps to 1, the lowest value above the exclusive minimum 0, instead of stopping.
		volume.Increase();
		volume.Increase();
		Assert.Equal(3, volume.GetValue<int>());
		Assert.Equal("High", volume.ValueName);

		volume.Increase();
		Assert.Equal(1, volume.GetValue<int>());
		Assert.Equal("Low", volume.ValueName);
	}

	/// <summary>
	/// Row 1 starts at the inclusive minimum 0, and Decrease wraps to the inclusive maximum 4. Row
	/// 2 starts at 3, and Increase jumps over the exclusive maximum 4 to the inclusive minimum 0.
	/// Row 3 starts at 1, the lowest allowed value, and Decrease wraps to 4.
	/// </summary>
	[Theory]
	[InlineData(true, true, 0, false, 4, "High")]  // below the minimum wraps to the maximum
	[InlineData(false, true, 3, true, 0, "Mid")]   // an exclusive maximum stops one short
	[InlineData(true, false, 1, false, 4, "High")] // an exclusive minimum starts one above
	public void AnIntegerWrapsWithinItsBounds(bool inclusiveMax, bool inclusiveMin, int start, bool up, int expected, string label)
	{
		var setting = new SettingType(start, 0, 4, inclusiveMax, inclusiveMin, Labels());

		if (up)
			setting.Increase();
		else
			setting.Decrease();

		Assert.Equal(expected, setting.GetValue<int>());
		Assert.Equal(label, setting.ValueName);
	}

	[Theory]
	[InlineData(1f, true, 1.5f)]
	[InlineData(1.75f, true, 2f)]
	[InlineData(0.25f, false, 0f)]
	public void AFloatStepsByHalfWithinItsBounds(float start, bool up, float expected)
	{
		// Steps are 0.5 and are clamped, not wrapped: 1.75 + 0.5 gives 2, the maximum, and 0.25 −
		// 0.5 gives 0, the minimum.
		var setting = new SettingType(start, 0f, 2f);

		if (up)
			setting.Increase();
		else
			setting.Decrease();

		Assert.Equal(expected, setting.GetValue<float>());
	}

	[Fact]
	public void ABooleanTogglesAndGoesBackToItsDefault()
	{
		var setting = new SettingType(SettingType.SettingValue.Boolean) { DefaultBoolValue = true, BoolValue = true };

		// Increase and Decrease both flip the value: true, false, true, false, true, false.
		// SetDefaultValue then restores DefaultBoolValue.
		setting.Increase();
		Assert.False(setting.BoolValue);
		setting.Decrease();
		Assert.True(setting.GetValue<bool>());
		setting.Decrease();
		Assert.False(setting.GetValue<bool>());
		setting.Decrease();
		setting.Decrease();
		Assert.False(setting.BoolValue);

		setting.SetDefaultValue();
		Assert.True(setting.BoolValue);
	}

	[Theory]
	[InlineData(1, 0, "Mid")]
	[InlineData(3, 0, "Low")]
	[InlineData(0, 1, "High")]
	public void AStringListWrapsAroundItsEntries(int increases, int decreases, string expected)
	{
		// The selection starts at Low and wraps at both ends: one Increase gives Mid, three give
		// Low again, and one Decrease gives High.
		var setting = new SettingType(SettingType.SettingValue.StringList) { StringList = Labels() };

		for (int i = 0; i < increases; i++)
			setting.Increase();
		for (int i = 0; i < decreases; i++)
			setting.Decrease();

		Assert.Equal(expected, setting.StringListSelection);
		Assert.Equal(expected, setting.GetValue<string>());
	}

	[Theory]
	[InlineData(0, true, Speed.Normal)]
	[InlineData(2, true, Speed.Slow)]
	[InlineData(0, false, Speed.Fast)]
	public void AnEnumStepsByIndexAndWraps(int index, bool up, Speed expected)
	{
		// Speed.Slow supplies the enum type and the index picks the start: index 2 (Fast) steps up
		// to Slow, and index 0 steps down to Fast.
		var setting = new SettingType(Speed.Slow, index);

		if (up)
			setting.Increase();
		else
			setting.Decrease();

		Assert.Equal(expected, setting.GetValue<Speed>());
		Assert.Equal(expected, setting.Enumeration);
		Assert.Equal(expected.ToString(), setting.ValueName);
	}
}
