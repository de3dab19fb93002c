using UnityEngine;

/// <summary>
/// Sits on the "Main Camera"; holds when the main music last started, which DanceOnMainScreen
/// counts its beats from.
/// </summary>
public class MyAudioModeButton : MonoBehaviour
{
    /// <summary>
    /// Time.time at which the main music started; Caltavel_StartScrn writes it.
    /// </summary>
    public float timeOfStart;
}
