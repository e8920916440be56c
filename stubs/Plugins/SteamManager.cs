// Stand-in for SteamManager (the Steamworks.NET bridge to the Steam client, outside code).
// Nothing is sent anywhere: it listens for GameManager.OnUnlockAchievement and logs the name.
using UnityEngine;

public class SteamManager : MonoBehaviour
{
	void OnEnable()
	{
		GameManager.OnUnlockAchievement += OnUnlockAchievement;
	}

	void OnDisable()
	{
		GameManager.OnUnlockAchievement -= OnUnlockAchievement;
	}

	void OnUnlockAchievement(string achievement)
	{
		Debug.Log("Achievement unlocked: " + achievement);
	}
}
