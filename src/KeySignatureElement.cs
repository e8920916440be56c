/*
 * Holds one key-signature note with its natural, sharp or flat tone and the four staff rows that
 * can show its symbol; ClearRow blanks all four together.
 */
using UnityEngine;

[System.Serializable]
public class KeySignatureElement
{
	public enum Note
	{
		F,
		C,
		G,
		D,
		A,
		E,
		B
	}

	public enum Tone
	{
		Natural,
		Sharp,
		Flat
	}

	public Note note;
	public Tone tone;
	public MusicRow trebleSharpRow;
	public MusicRow trebleFlatRow;
	public MusicRow bassSharpRow;
	public MusicRow bassFlatRow;

	public void ClearRow()
	{
		trebleSharpRow.ClearSymbol();
		trebleFlatRow.ClearSymbol();
		bassSharpRow.ClearSymbol();
		bassFlatRow.ClearSymbol();
	}
	
	public void SetTone(Tone t)
	{
		tone = t;
	}
}
