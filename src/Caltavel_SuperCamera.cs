using UnityEngine;

/// <summary>
/// Camera helper of the drawing screen; the drawing UI switches it off on a step back and the rate
/// prompt switches it off too.
/// </summary>
public class Caltavel_SuperCamera : MonoBehaviour
{
}
