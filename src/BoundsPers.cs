using UnityEngine;


/// <summary>
/// CatchPlateEvent counts its calls and sets the forward flag.
/// </summary>
public class BoundsPers : MonoBehaviour
{

    bool _canBoundForward;
    bool _canBoundBack;
    int frstOrScndCall = 0;

    public void CatchPlateEvent()
    {
        _canBoundForward = true;
        frstOrScndCall++;
    }
    // Update is called once per frame
    void Update()
    {
    }
}
