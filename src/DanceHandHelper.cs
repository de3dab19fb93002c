using UnityEngine;

/// <summary>
/// Dance screen helper that remembers whether the child has touched the radio yet.
/// </summary>
public class DanceHandHelper : MonoBehaviour
{
    public static DanceHandHelper Instance;

    /// <summary>
    /// Set by DanceUIController on the first radio tap.
    /// </summary>
    public bool userTouchRadio;

    void Awake()
    {
        // A reloaded scene brings a new helper, which replaces the destroyed one.
        Instance = this;
    }
}
