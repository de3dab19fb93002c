using UnityEngine;

/// <summary>
/// A character of the gallery: what plays its gallery animation, its drawing and act scenarios and
/// its place on a small, medium or big plate.
/// </summary>
public class GalleryItemController : MonoBehaviour
{
	public GameObject objectForPlay;
	public AnimationClip animationInGallery;
	public GameObject drawScenario;
	public GameObject actScenario;

	#region placement on the plate
	public Vector3 positionS = new Vector3(0, -40, -50);
	public Vector3 positionM = new Vector3(0, -50, -50);
	public Vector3 positionB = new Vector3(0, -60, -50);
	public float scaleS = 0.6f;
	public float scaleM = 0.8f;
	public float scaleB = 1f;

	public void SetS()
	{
		Place(positionS, scaleS);
	}

	public void SetM()
	{
		Place(positionM, scaleM);
	}

	public void SetB()
	{
		Place(positionB, scaleB);
	}

	void Place(Vector3 position, float scale)
	{
		transform.localPosition = position;
		transform.localScale = new Vector3(scale, scale, 1f);
	}
	#endregion
}
