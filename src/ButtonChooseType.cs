/// <summary>
/// Buttons of the choose screen.
/// </summary>
public enum ButtonChooseType
{
	back_button,
	drawing_button,
	dance_button
}
