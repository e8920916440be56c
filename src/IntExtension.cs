/// <summary>
/// Range test for ints, used for the coin-flip choices (Random.Range(0, 100) in 0..49).
/// </summary>
public static class IntExtension
{
	/// <summary>
	/// True when min <= v <= max (both ends included).
	/// </summary>
	public static bool Between(this int v, int min, int max)
	{
		return v >= min && v <= max;
	}
}
