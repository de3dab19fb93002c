/// <summary>
/// Buttons of the drawing screen.
/// </summary>
public enum ButtonType
{
	color,
	random,
	eraser,
	next,
	prev,
	home,
	cheat
}
