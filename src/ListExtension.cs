using System.Collections.Generic;

/// <summary>
/// List helpers for the puzzle list editor.
/// </summary>
public static class ListExtension
{
	/// <summary>
	/// Exchanges the elements at indices a and b.
	/// </summary>
	public static void Swap<T>(this List<T> list, int a, int b)
	{
		T temp = list[a];
		list[a] = list[b];
		list[b] = temp;
	}
}
