/// <summary>
/// One default preference: its key, its type and the value of that type the Loader writes when
/// the key is missing.
/// </summary>
[System.Serializable]
public class PrefsHelper
{
	public enum PrefType
	{
		Int,
		Float,
		String,
		Bool
	}

	public string prefKey;
	public PrefType prefType;
	public int intValue;
	public float floatValue;
	public string stringValue;
	public bool boolValue;
}
