/// <summary>
/// Build information shared by every scene. The Loader stores the version it was given.
/// </summary>
public static class GameInformation
{
	public static string Version { get; set; }
}
