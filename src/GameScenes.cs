/// <summary>
/// Scene indices of the build; Andrew is the start scene with the gallery.
/// </summary>
public enum GameScenes
{
	Andrew = 2
}
