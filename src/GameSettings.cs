using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The default player preferences, written by the Loader on first start.
/// </summary>
public class GameSettings : ScriptableObject
{
	public List<PrefsHelper> prefsList = new List<PrefsHelper>();
}
