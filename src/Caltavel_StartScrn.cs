using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The start screen's music, kept across scene loads, and its dance: while goCoroutine is set and
/// the music plays, a random visible character and its plate dance on the beat through two
/// DanceOnMainScreen.
/// </summary>
public class Caltavel_StartScrn : MonoBehaviour
{
    /// <summary>
    /// Names a sound in Resources "Sounds/".
    /// </summary>
    [Serializable]
    public class BckgInfo
    {
        public string soundName;
    }

    public static Caltavel_StartScrn Instance;

    /// <summary>
    /// The main music source, on the "_fvtAuto_audioFon" object that DanceOnMainScreen looks up.
    /// </summary>
    public AudioSource bckg;
    public BckgInfo bckgInfo = new BckgInfo();

    /// <summary>
    /// Every gallery character's animation and its plate body's, by character index.
    /// </summary>
    public Animation[] persesAnim;
    public Animation[] framesAnim;

    /// <summary>
    /// The characters and plate bodies on screen, set by GalleryController.TakeAnimObj.
    /// </summary>
    public List<Animation> randPersesAnim = new List<Animation>();
    public List<Animation> randFramesAnim = new List<Animation>();
    public int countPerses;

    /// <summary>
    /// The main-screen dance runs while this is set.
    /// </summary>
    public bool goCoroutine;

    private float _timeOfStart;
    private Coroutine _danceCor;
    private DanceOnMainScreen _persDance;
    private DanceOnMainScreen _plateDance;
    private List<Animation> _dancersSource;
    private List<GalleryItemController> _dancers = new List<GalleryItemController>();
    /// <summary>
    /// The list the character dance last picked from, so rIndex still finds its plate after the
    /// visible characters change.
    /// </summary>
    private List<GalleryItemController> _persList;
    private GalleryItemController _plateItem;

    void Awake()
    {
        // The first one stays for the whole game; the copy a reloaded scene brings goes away.
        if (Instance && Instance != this)
        {
            Destroy(gameObject);
            return;
        }
        Instance = this;
        DontDestroyOnLoad(gameObject);
    }

    void Start()
    {
        if (Instance != this)
            return;

        if (!bckg.clip)
        {
            bckg.clip = Resources.Load<AudioClip>("Sounds/" + bckgInfo.soundName);
        }
        bckg.Play();
        InitSound();
    }

    public void SetPersesAnim(Animation anim, int num)
    {
        persesAnim[num] = anim;
    }

    public void SetFrameAnim(Animation anim, int num)
    {
        framesAnim[num] = anim;
    }

    /// <summary>
    /// Call when the main music starts: its beats are counted from now and the main-screen dance
    /// starts again.
    /// </summary>
    public void InitSound()
    {
        _timeOfStart = Time.time;
        SetTimeOfStart();
        goCoroutine = true;
        StartCaltavelStrtScnCoroutine();
    }

    public void StartCaltavelStrtScnCoroutine()
    {
        StopCaltavelStrtScnCoroutine();
        _danceCor = StartCoroutine(DanceOnBeat());
    }

    /// <summary>
    /// Stops the dance and puts the dancing character and plate back at rest.
    /// </summary>
    public void StopCaltavelStrtScnCoroutine()
    {
        if (_danceCor != null)
        {
            StopCoroutine(_danceCor);
            _danceCor = null;
        }
        ResetDance();
    }

    IEnumerator DanceOnBeat()
    {
        while (goCoroutine)
        {
            if (CanDance())
            {
                if (!_persDance)
                {
                    BeginDance();
                }
                StepDance();
            }
            else
            {
                ResetDance();
            }
            yield return null;
        }
        ResetDance();
    }

    /// <summary>
    /// The music plays, the gallery has picked its visible characters and they are all still there.
    /// </summary>
    bool CanDance()
    {
        if (!bckg || !bckg.isPlaying || !GalleryController.Instance || GalleryController.Instance.rndm == null)
            return false;

        if (randPersesAnim != _dancersSource)
        {
            _dancersSource = null;
            List<GalleryItemController> dancers = new List<GalleryItemController>();
            foreach (Animation anim in randPersesAnim)
            {
                GalleryItemController item = anim ? anim.GetComponentInParent<GalleryItemController>() : null;
                if (!item)
                    return false;
                dancers.Add(item);
            }
            _dancers = dancers;
            _dancersSource = randPersesAnim;
        }

        if (_dancers.Count == 0 || _dancers.Count != countPerses || !_dancers.TrueForAll(x => x))
            return false;

        if (_persDance && !_persList[_persDance.rIndex])
            return false;

        return _dancers[0].GetComponent<DataForDance>().amountOfTactMainScreenMode > 0;
    }

    /// <summary>
    /// Fresh DanceOnMainScreen each time: their beat counters only count forward from the first
    /// beat they see.
    /// </summary>
    void BeginDance()
    {
        SetTimeOfStart();

        _persDance = gameObject.AddComponent<DanceOnMainScreen>();
        _plateDance = gameObject.AddComponent<DanceOnMainScreen>();

        // The main music's beats per loop; every character carries the same number.
        int amountOfTact = _dancers[0].GetComponent<DataForDance>().amountOfTactMainScreenMode;
        _persDance.amountOfTact = amountOfTact;
        _plateDance.amountOfTact = amountOfTact;
        _persDance.rndm = GalleryController.Instance.rndm;
        _plateDance.rndm = GalleryController.Instance.rndm;

        _persDance.StartDance();
        _plateDance.StartDance();

        _persDance.GoDance(_dancers, true);
        _persList = _dancers;
        _plateItem = _persList[_persDance.rIndex];
        _plateDance.GoDancePlate(_persList, _persDance.rIndex);
    }

    /// <summary>
    /// One frame of the dance: the character's pose, then its plate's. A new character is picked
    /// after three loops; its plate follows at the end of the plate's own loop.
    /// </summary>
    void StepDance()
    {
        _persDance.rndm = GalleryController.Instance.rndm;

        _persDance.CountOfTactInOneAnim();
        _persDance.FactCountTact();
        _persDance.CurNumOfTact(_dancers, _persDance.rIndex, false);
        if (!_persDance._canGo)
        {
            _persDance._canGo = true;
            _persList = _dancers;
            _persDance.CountOfTactInOneAnim();
        }
        _persDance.PartOfTact();
        _persDance.CoefForTact();
        _persDance.TimeOfAnim();
        _persDance.Sample(false);

        _plateDance.CountOfTactInOneAnim();
        _plateDance.FactCountTact();
        _plateDance.CurNumOfTact(_persList, _persDance.rIndex, true);
        if (!_plateDance._canGo)
        {
            _plateDance._canGo = true;
            _plateDance.CountOfTactInOneAnim();
            if (_plateItem != _persList[_persDance.rIndex])
            {
                RestPose(PlateAnimation(_plateItem), "Unit_party");
                _plateItem = _persList[_persDance.rIndex];
            }
        }
        _plateDance.PartOfTact();
        _plateDance.CoefForTact();
        _plateDance.TimeOfAnim();
        _plateDance.Sample(true);
    }

    void ResetDance()
    {
        if (!_persDance)
            return;

        GalleryItemController pers = _persList[_persDance.rIndex];
        if (pers)
        {
            RestPose(pers.objectForPlay.GetComponent<Animation>(), pers.animationInGallery.name);
        }
        RestPose(PlateAnimation(_plateItem), "Unit_party");

        Destroy(_persDance);
        Destroy(_plateDance);
        _persDance = null;
        _plateDance = null;
        _persList = null;
        _plateItem = null;
    }

    /// <summary>
    /// The animation DanceOnMainScreen samples a character's plate on.
    /// </summary>
    Animation PlateAnimation(GalleryItemController item)
    {
        return item ? item.transform.parent.parent.GetComponent<Animation>() : null;
    }

    void RestPose(Animation anim, string clipName)
    {
        if (anim)
        {
            GameController.Instance.SampleAnimation(anim, clipName);
        }
    }

    /// <summary>
    /// DanceOnMainScreen reads the music's start from the Main Camera, which a reloaded scene
    /// replaces.
    /// </summary>
    void SetTimeOfStart()
    {
        GameObject cam = GameObject.Find("Main Camera");
        if (cam && cam.GetComponent<MyAudioModeButton>())
        {
            cam.GetComponent<MyAudioModeButton>().timeOfStart = _timeOfStart;
        }
    }
}
