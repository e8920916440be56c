using UnityEngine;

/// <summary>
/// Placeholder behaviour with no fields or logic.
/// </summary>
public class NoteZone : MonoBehaviour 
{

	// Use this for initialization
	private void Start () 
	{
	
	}
	
	// Update is called once per frame
	private void Update () 
	{
	
	}
}
