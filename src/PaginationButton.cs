using UnityEngine;

/// <summary>
/// Page button of the gallery; the current page shows its "on" look.
/// </summary>
public class PaginationButton : MonoBehaviour
{
	public GameObject onState;
	public GameObject offState;

	public void SetBtnState(bool isCurrent)
	{
		onState.SetActive(isCurrent);
		offState.SetActive(!isCurrent);
	}
}
