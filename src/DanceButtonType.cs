/// <summary>
/// Buttons of the dance screen: six figures, home and the radio.
/// </summary>
public enum DanceButtonType
{
	B_1N,
	B_2N,
	B_3N,
	B_5N,
	B_6N,
	B_7N,
	home,
	radio
}
