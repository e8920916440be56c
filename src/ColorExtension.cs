using UnityEngine;

/// <summary>
/// Colour helpers.
/// </summary>
public static class ColorExtension
{
	/// <summary>
	/// Changes the alpha of the colour in place (callers use it on colour fields, such as
	/// TypogenicText.ColorTopLeft, and keep no result).
	/// </summary>
	public static void SetAlpha(ref this Color c, float a)
	{
		c.a = a;
	}
}
