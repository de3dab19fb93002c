using UnityEngine;

/// <summary>
/// Marks a choose-screen button with its type; ChooseUIController handles the tap.
/// </summary>
public class ChooseButton : MonoBehaviour
{
	public ButtonChooseType btnType;
}
