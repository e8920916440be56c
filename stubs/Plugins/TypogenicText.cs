// Stand-in for Typogenic (the TypogenicText text-mesh renderer plugin, outside code).
// It only holds the values the scripts set; the object also carries a Renderer, which the scripts
// switch on and off and whose material takes the "_OutlineColor".
using UnityEngine;

public enum TTextAlignment
{
	Left,
	Center,
	Right
}

public class TypogenicText : MonoBehaviour
{
	public string Text = "";
	public float Size = 16f;
	public float Tracking = 0f;
	public TTextAlignment Alignment = TTextAlignment.Left;
	/// <summary>
	/// A field, not a property: SettingsManager changes its alpha in place (Color.SetAlpha).
	/// </summary>
	public Color ColorTopLeft = Color.white;
}
