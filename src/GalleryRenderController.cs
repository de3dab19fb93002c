using UnityEngine;

/// <summary>
/// Makes a rendered copy of a gallery character.
/// </summary>
public class GalleryRenderController : MonoBehaviour
{
	public GameObject StartRendering(GalleryItemController character)
	{
		GameObject rendered = Instantiate(character.gameObject);
		rendered.name = character.name + "_render";
		return rendered;
	}
}
