using System;
using UnityEngine;

[Serializable]
public class InvisibleMarker
{
	public MusicRow row;

	public Staff.NoteValue noteValue;

	public Staff.NoteSound noteSound;

	/// <summary>
	/// Copies r's note value and sound as they are at the time of this call.
	/// </summary>
	public void UpdateInfo(MusicRow r)
	{
		row = r;
		noteValue = r.noteValue;
		noteSound = r.noteSound;
	}
}
