/*
 * Startup step that records the build version, fills in any missing saved preferences from a
 * settings asset, and then loads the game scene. Start publishes the version to GameInformation
 * and runs CreatePrefs, which also schedules the scene load. It then compares the result against
 * the stored version. That comparison and its write finish in the same frame, before the delayed
 * load runs.
 */
using UnityEngine;
using System.Collections;

using UnityEngine.SceneManagement;

public class Loader : SPBehavior 
{
	public string version = "v.0";
	public SteamManager steamManager;
	public GameSettings savedGameSettings;
	/// <summary>
	/// Set true when the stored version differs from this build. That includes a first run, where
	/// the empty default differs from a non-empty version. Because it is static, other code can
	/// read it after the scene loads.
	/// </summary>
	public static bool ApplyUpdate = false;

	void Start()
	{
		GameInformation.Version = version;
		CreatePrefs();
		//check if it is a new build
		if (PlayerPrefsUtility.GetEncryptedString("version", "") != GameInformation.Version)
		{
			PlayerPrefsUtility.SetEncryptedString("version", GameInformation.Version);
			ApplyUpdate = true;
		}
	}

	/// <summary>
	/// Only keys that are not already stored get written, so existing player values survive every
	/// launch. Each entry's prefType picks which typed value is saved; a type outside the four
	/// cases writes nothing but is still logged.
	/// </summary>
	void CreatePrefs()
	{
		//create player preferences if there aren't any
		for (int i = 0; i < savedGameSettings.prefsList.Count; ++i)
		{
			if (!PlayerPrefsUtility.HasEncryptedKey(savedGameSettings.prefsList[i].prefKey))
			{
				switch(savedGameSettings.prefsList[i].prefType)
				{
				case PrefsHelper.PrefType.Int:
					PlayerPrefsUtility.SetEncryptedInt(savedGameSettings.prefsList[i].prefKey, savedGameSettings.prefsList[i].intValue);
					break;
				case PrefsHelper.PrefType.Float:
					PlayerPrefsUtility.SetEncryptedFloat(savedGameSettings.prefsList[i].prefKey, savedGameSettings.prefsList[i].floatValue);
					break;
				case PrefsHelper.PrefType.String:
					PlayerPrefsUtility.SetEncryptedString(savedGameSettings.prefsList[i].prefKey, savedGameSettings.prefsList[i].stringValue);
					break;
				case PrefsHelper.PrefType.Bool:
					PlayerPrefsUtility.SetEncryptedBool(savedGameSettings.prefsList[i].prefKey, savedGameSettings.prefsList[i].boolValue);
					break;
				}

				Debug.Log ("Creating pref: " + savedGameSettings.prefsList[i].prefKey);
			}
		}

		// The load is scheduled through the base class's delay helper with 1f and runs whether or
		// not any prefs were created.
		StartCoroutineWithDelay(LoadGame(), 1f);

	}

	IEnumerator LoadGame()
	{
		yield return null;

		// Loads by scene name, which must match a scene in the build settings.
		SceneManager.LoadScene("BirdGameScene");
	}
}
