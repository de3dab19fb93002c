using Beldero.Utils;
using UnityEngine;

/// <summary>
/// A plate of the gallery: the character it holds (original and clone), its open and close
/// animations and its bubbles.
/// </summary>
public class GalleryPlateController : MonoBehaviour
{
	public GameObject playGameObj;
	public AnimationClip openGameAnimation;
	public AnimationClip closeGameAnimation;

	internal GameObject CharacterOriginal;
	internal GameObject CharacterClone;

	const string bubblesClip = "anim-Bubbles";

	/// <summary>
	/// Puts the bubbles at the first frame of the clip and stops them there.
	/// </summary>
	public void SampleAnimation(string clipName)
	{
		GameController.Instance.SampleAnimation(gameObject.FindChild("Bubbles").GetComponent<Animation>(), clipName);
	}

	public void PlayBubbles()
	{
		Anim.PlayWithSound(gameObject.FindChild("Bubbles"), bubblesClip, 1, false, WrapMode.Loop);
	}
}
