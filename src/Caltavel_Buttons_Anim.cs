using Beldero.Utils;
using UnityEngine;

/// <summary>
/// Figure buttons of the dance screen: a tap plays the button's own animation and the character's
/// matching dance.
/// </summary>
public class Caltavel_Buttons_Anim : MonoBehaviour
{
    /// <summary>
    /// The six figure buttons, in DanceUIController's order; each has a clip named after its shape.
    /// </summary>
    public GameObject[] buttons;

    /// <summary>
    /// i is the button index (0..5) and the dance index in DataForDance.animaClips.
    /// </summary>
    public void ClickButton(int i, string shape)
    {
        Anim.PlayWithSound(buttons[i], shape);
        DanceUIController.Instance.currAndrew_infoPers.PlayAnim(i);
    }
}
