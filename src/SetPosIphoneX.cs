using UnityEngine;

/// <summary>
/// Layout for tall screens: present while the iPhoneX object is on, it places the choose-screen
/// bubbles for that layout.
/// </summary>
public class SetPosIphoneX : MonoBehaviour
{
	public static SetPosIphoneX Instance;

	public Vector3 bubblesOffset = new Vector3(0, -150, 0);

	void Awake()
	{
		Instance = this;
	}

	void OnDestroy()
	{
		if (Instance == this) Instance = null;
	}

	public void SetPosBubbles(Transform bubbles)
	{
		bubbles.position += bubblesOffset;
	}
}
