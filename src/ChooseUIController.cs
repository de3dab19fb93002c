/*
 * Handles taps on the choice screen that opens from a gallery plate. Update turns each mouse-down
 * into the clicked 2D object: ChooseButton hits go to DetectObject, and GalleryItemController hits
 * replay that item's gallery animation. DetectObject first disables all three button colliders,
 * then returns to the gallery, starts drawing, or starts the dance, and sends an analytics event
 * for the two mini-games. The static Instance and currentPlateController are shared with other
 * code, and currentPlateController must be set before the back or dance button is tapped.
 */
using System.Collections.Generic;
using Beldero;
using Beldero.Utils;
using UnityEngine;
using UnityEngine.Analytics;

public class ChooseUIController : MonoBehaviour
{
    /// <summary>
    /// Last clicked ChooseButton; DetectObject overwrites it on every tap.
    /// </summary>
    private ChooseButton _senderType;
    public GameObject bubblesClones;

    /// <summary>
    /// Plate whose choice screen is open; BackToGallery and the dance branch dereference it, so it
    /// must be assigned before either runs.
    /// </summary>
    internal static GalleryPlateController currentPlateController;

    public static ChooseUIController Instance;

    public GameObject krokodil;
    public GameObject kist;
    public GameObject backToGallery;

    /// <summary>
    /// Keeps the first instance as Instance; later copies do not replace it but are not destroyed
    /// either.
    /// </summary>
    private void Awake()
    {
        if (!Instance)
        {
            Instance = this;

        }
    }

    /// <summary>
    /// Returns to the gallery in two timed stages. First the back button and the plate's item
    /// become untappable and the two choice buttons are posed by SampleAnimation. Then, once the
    /// bubbles animation length has passed, the gallery scene replaces the choice scene.
    /// </summary>
    public void BackToGallery()
    {
        GameObject.Find("back_button").GetComponent<BoxCollider2D>().enabled =
            false;
        currentPlateController.gameObject.GetComponentInChildren<GalleryItemController>().gameObject
            .GetComponent<BoxCollider2D>().enabled = false;
        GameController.Instance.SampleAnimation(krokodil.GetComponent<Animation>(),
            krokodil.GetComponent<Animation>().clip.name);
        GameController.Instance.SampleAnimation(kist.GetComponent<Animation>(), kist.GetComponent<Animation>().clip.name);
        // The back button is looked up by name again when the 0.6 s callback fires, and
        // GameObject.Find only finds active objects, so it must still be active then.
        StartCoroutine(MgCoroutineHelper.WaitThenCallback(.6f, () =>
        {
            GameObject.Find("back_button").SetActive(false);
        }));
        Anim.PlayWithSound(krokodil.GetComponentInParent<ChooseButton>().gameObject, "2scrButton_IN", -1);
        Anim.PlayWithSound(kist.transform.parent.gameObject, "2scrButton_IN", -1);
        // The bubbles clip's length becomes the delay before the scene switch, so a longer clip
        // delays the switch by the same amount.
        float playingTime = Anim
            .PlayWithSound(GameController.Instance.bubblesClone, "Bubbles", -0.7f)
            .length;
        StartCoroutine(MgCoroutineHelper.WaitThenCallback(playingTime, () =>
        {
            GameController.Instance.galleryScene.SetActive(true);
            GameController.Instance.chooseScene.SetActive(false);
            // Resets the controller's movement flags for gallery mode before the plate's close
            // animation starts.
            GameController.Instance.moveCharachter = false;
            GameController.Instance._isMoveCloneObj = true;
            GameController.Instance.first = false;
            // Plays the plate's close animation at speed 1.4.
            Anim.PlayWithSound(
                currentPlateController.playGameObj,
                currentPlateController.closeGameAnimation.name, 1.4f);
        }));
    }
    

    private void DetectObject(GameObject sender)
    {
        _senderType = sender.GetComponent<ChooseButton>();
        // Objects without a ChooseButton end the tap here, leaving only the colliders untouched.
        if (!_senderType)
            return;
        switch (_senderType.btnType)
        {
            case ButtonChooseType.back_button:
                ColliderOff();
                BackToGallery();
                break;
            case ButtonChooseType.drawing_button:
                ColliderOff();
                Anim.PlayWithSound(kist.transform.parent.gameObject, "2scrButDraw_OUT");
                GameController.Instance.RunDraw(true);
                Analytics.CustomEvent("RepeatMiniGame", new Dictionary<string, object>
                {
                    {
                        "Drawing", "Picked"
                    }
                });
                break;
            case ButtonChooseType.dance_button:
                ColliderOff();
                // Escape stays blocked until the 1.5 s callback below fades back in and sets
                // _canEsc again.
                GameController.Instance._canEsc = false;
                Anim.PlayWithSound(krokodil.GetComponentInParent<ChooseButton>().gameObject, "2scrButDanc_OUT");
                // BeginFade(1) starts the fade that BeginFade(-1) in the callback reverses.
                Fading.instance.BeginFade(1);
                GameController.Instance.KostulForBigPerses();
                Analytics.CustomEvent("RepeatMiniGame", new Dictionary<string, object>
                {
                    {
                        "Playing", "Picked"
                    }
                });
                StartCoroutine(MgCoroutineHelper.WaitThenCallback(1.5f, () =>
                {
                    Fading.instance.BeginFade(-1);
                    GameController.Instance._canEsc = true;
                }));
                currentPlateController.CharacterOriginal.SetActive(true);
                GameController.Instance.RunDance();
                break;
        }
    }

    /// <summary>
    /// Disables the colliders of the dance button (krokodil's ChooseButton parent), the drawing
    /// button (kist's parent) and the back button, so further taps on them are not picked up while
    /// a transition runs.
    /// </summary>
    private void ColliderOff()
    {
        krokodil.GetComponentInParent<ChooseButton>().gameObject.GetComponent<BoxCollider2D>().enabled = false;
        kist.transform.parent.gameObject.GetComponent<BoxCollider2D>().enabled = false;
        backToGallery.GetComponent<BoxCollider2D>().enabled = false;
    }

    private void PlayPers(GameObject pers)
    {
        Anim.PlayWithSound(pers.GetComponent<GalleryItemController>().objectForPlay,
                           pers.GetComponent<GalleryItemController>().animationInGallery.name);
    }

    private void Update()
    {
        // A tap that hits nothing fails both tf checks and is ignored.
        if (InputMT.GetMouseButtonDown(0))
        {
            var tf = CustomScreen.GetClickObj2D();
            if (tf && tf.GetComponent<ChooseButton>())
            {
                DetectObject(tf.gameObject);
            }
            else if (tf && tf.GetComponent<GalleryItemController>())
            {
                PlayPers(tf.gameObject);
            }
        }
    }
}
