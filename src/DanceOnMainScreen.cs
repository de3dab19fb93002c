/*
 * Keeps gallery items dancing in time with the main screen's music, using the same tact arithmetic
 * as DanceMechanism but timed from MyAudioModeButton's start time. StartDance must run first to
 * find the audio source and tact length. GoDance or GoDancePlate then starts an animation, after
 * which CountOfTactInOneAnim, FactCountTact, CurNumOfTact, PartOfTact, CoefForTact, TimeOfAnim and
 * Sample place it. CurNumOfTact decides when a dance has looped long enough and starts the next,
 * and the static _goSampleAnimUnit flag coordinates item and plate dances across all instances.
 */
using System;
using System.Collections.Generic;
using Beldero.Utils;
using UnityEngine;


public class DanceOnMainScreen : MonoBehaviour
{

    private float _lenghtTact;
    private List<int> _arrNum = new List<int>();
    private int _curNumOfTact;
    private int _factCountTact;
    private int _countOfAnim;
    private float _partOfTact;
    private float _lengthOfOneAnim;
    private float _timeOfAnim;
    private int _countOfTactInOneAnim;
    private Animation _currAnimation;
    private float _coefForTact;
    private int _comonCountOfTact;
    private float _insteadAudioFonTime;
    private float _zeroTime;
    private int _numOfAnim;

    internal int amountOfTact;
    internal AnimBasic _curAnimBasic;
    internal float _curSpeed;
    /// <summary>
    /// When false, finished loops still reset the counters but no new dance is started.
    /// </summary>
    internal bool canSample = true;
    internal bool _canGo = true;
    /// <summary>
    /// Index last drawn from rndm; -1 until GoDance runs.
    /// </summary>
    internal int rIndex = -1;
    private AudioSource _audioFon;
    /// <summary>
    /// Its values must be valid indices into the list passed to GoDance.
    /// </summary>
    internal RandomNotRepeat rndm;
    internal GalleryPlateController _plateForSample;

    /// <summary>
    /// Finds the music source and camera by object name, so both must exist and be active. A 60 s
    /// clip with 30 tacts gives 2 s tacts.
    /// </summary>
    public void StartDance()
    {
        _audioFon = GameObject.Find("_fvtAuto_audioFon").GetComponent<AudioSource>();
        _zeroTime = GameObject.Find("Main Camera").GetComponent<MyAudioModeButton>().timeOfStart;
        _lenghtTact = _audioFon.clip.length / amountOfTact;
    }

    /// <summary>
    /// Picks a random item, plays its gallery animation with sound, and stores its Animation and
    /// main-screen speed for sampling. With _goBubbles, the item's plate is first sampled at
    /// anim-Bubbles and Bubbles_party plays on a higher ancestor. Once that clip's length has
    /// passed, the plate is sampled again and its bubbles play.
    /// </summary>
    public void GoDance(List<GalleryItemController> _goForRandAnim, bool _goBubbles)
    {
        // An empty list leaves the previous animation, speed and index in place.
        if (_goForRandAnim.Count == 0)
            return;
        rIndex = rndm.Next();
        if (_goBubbles)
        {
            _goForRandAnim[rIndex].gameObject.transform.parent.gameObject.transform.parent.GetComponent<GalleryPlateController>().SampleAnimation("anim-Bubbles");
            var lenght = Anim.PlayWithSound(_goForRandAnim[rIndex].objectForPlay.transform.parent.gameObject.transform.parent.transform.parent.gameObject, "Bubbles_party").length;
            // The callback reads the rIndex field when it fires, so a later GoDance call changes
            // which plate it targets.
            StartCoroutine(MgCoroutineHelper.WaitThenCallback(lenght, () =>
            {
                _goForRandAnim[rIndex].gameObject.transform.parent.gameObject.transform.parent.GetComponent<GalleryPlateController>().SampleAnimation("anim-Bubbles");
                _goForRandAnim[rIndex].gameObject.transform.parent.gameObject.transform.parent.GetComponent<GalleryPlateController>().PlayBubbles();
            }));

        }
        _curAnimBasic = Anim.PlayWithSound(
            _goForRandAnim[rIndex].objectForPlay, _goForRandAnim[rIndex].animationInGallery.name);
        _curSpeed = _goForRandAnim[rIndex].gameObject
            .GetComponent<DataForDance>().animaSpeedMainScreenMode;
        _currAnimation = _goForRandAnim[rIndex].objectForPlay.GetComponent<Animation>();
        _numOfAnim = 3;
    }

    /// <summary>
    /// Plays Unit_party on the item's great-great-grandparent at speed 1 and samples through the
    /// Animation on the item's grandparent. The index comes from the caller rather than rndm.
    /// </summary>
    public void GoDancePlate(List<GalleryItemController> _goForRandAnim, int rIndex)
    {
        if (_goForRandAnim.Count == 0)
            return;
        _curAnimBasic = Anim.PlayWithSound(_goForRandAnim[rIndex].objectForPlay.transform.parent.gameObject.transform.parent.transform.parent.transform.parent.gameObject, "Unit_party");
        _curSpeed = 1.0f;
        _currAnimation = _goForRandAnim[rIndex].gameObject.transform.parent.gameObject.transform.parent.GetComponent<Animation>();
        _numOfAnim = 3;
    }

    public void CountOfTactInOneAnim()
    {
        _lengthOfOneAnim = _curAnimBasic.length * _curSpeed;
        _countOfTactInOneAnim = Convert.ToInt32(_lengthOfOneAnim / _lenghtTact);
    }

    /// <summary>
    /// Reads the elapsed music time itself, then floors it into whole tacts the same way as
    /// DanceMechanism.FactNumOfTact: 5.6 s over 2 s tacts gives 2.
    /// </summary>
    public void FactCountTact()
    {
        _insteadAudioFonTime = Time.time - _zeroTime;
        if (_insteadAudioFonTime / _lenghtTact * 10 % 10 != 0 && _insteadAudioFonTime / _lenghtTact * 10 % 10 >= 5)
        {
            _factCountTact = Convert.ToInt32((_insteadAudioFonTime) / _lenghtTact - 1);
        }
        else
        {
            _factCountTact = Convert.ToInt32((_insteadAudioFonTime) / _lenghtTact);
        }
    }

    /// <summary>
    /// Finds the tact index inside the current loop and, at each loop end, decides whether to
    /// switch. A switch happens after 3 loops, or after one loop for a plate when canSample is set
    /// and the shared flag is false.
    /// </summary>
    public void CurNumOfTact(List<GalleryItemController> _goForRandAnim, int index, bool isPlate)
    {
        // On the first call, the current tact count becomes the base, so the first dance counts
        // tacts from its own start rather than the music's.
        if (_countOfAnim == 0 && _comonCountOfTact == 0)
        {
            _comonCountOfTact = _factCountTact;
        }
        if (_insteadAudioFonTime / _lenghtTact * 10 % 10 != 0 && _insteadAudioFonTime / _lenghtTact * 10 % 10 >= 5)
        {
            _curNumOfTact = Convert.ToInt32(_insteadAudioFonTime / _lenghtTact - 1) - (_countOfAnim * _countOfTactInOneAnim + _comonCountOfTact);
        }
        else
        {
            _curNumOfTact = Convert.ToInt32(_insteadAudioFonTime / _lenghtTact) - (_countOfAnim * _countOfTactInOneAnim + _comonCountOfTact);
        }
        if (_curNumOfTact == _countOfTactInOneAnim)
        {
            _curNumOfTact = 0;
            _countOfAnim++;
            if (_countOfAnim == 3 || (canSample && isPlate != false && !_goSampleAnimUnit))
            {
                _comonCountOfTact += _countOfAnim * _countOfTactInOneAnim;
                _countOfAnim = 0;
                _timeOfAnim = 0.0f;
                // Item dances are sampled at time 0, set just above, and stopped, so the object
                // returns to its first frame before the next random dance.
                if (!isPlate)
                {
                    Sample(false);
                    _currAnimation.Stop();
                }
                if (canSample && !isPlate)
                {
                    GoDance(_goForRandAnim, true);
                    // Clearing the shared flag lets a plate instance start its Unit_party dance at
                    // its next loop end.
                    _goSampleAnimUnit = false;
                }
                else if (canSample && !_goSampleAnimUnit)
                {             
                    if (isPlate)
                    {
                        GoDancePlate(_goForRandAnim, index);
                        _goSampleAnimUnit = true;
                    }
                }
                // Cleared after every switch; this class never sets it back to true.
                _canGo = false;
            }
        }
    }

    private static bool _goSampleAnimUnit = true;

    public void PartOfTact()
    {
        float timeOfFactLength = _factCountTact * _lenghtTact;
        _partOfTact = _insteadAudioFonTime - timeOfFactLength;
    }

    public void CoefForTact()
    {
        if (_lenghtTact * _countOfTactInOneAnim > _curAnimBasic.length)
        {
            _coefForTact = 1 / ((_lenghtTact * _countOfTactInOneAnim) / _curAnimBasic.length);
        }
        else
        {
            _coefForTact = _curAnimBasic.length / (_lenghtTact * _countOfTactInOneAnim);
        }
    }

    public void TimeOfAnim()
    {
        if (_curNumOfTact == 0)
        {
            _timeOfAnim = _partOfTact * _coefForTact;
        }
        else
        {
            _timeOfAnim = (_partOfTact + _lenghtTact * _curNumOfTact) * _coefForTact;
        }
    }

    /// <summary>
    /// For plates, the sample point is shifted by half the clip and wrapped once. With a 2 s clip
    /// and _timeOfAnim of 1.5 s, 1.5 + 1 = 2.5 exceeds 2, so time 0.5 is used.
    /// </summary>
    public void Sample(bool isPlate)
    {
        _currAnimation.Play(_curAnimBasic.anim_name);
        _curAnimBasic.enabled = true;
        if (isPlate)
        {
            float checkingAnimSampling = _timeOfAnim + _curAnimBasic.length / 2;
            if (_curAnimBasic.length < checkingAnimSampling)
            {
                _curAnimBasic.time = checkingAnimSampling - _curAnimBasic.length;
            }
            else
            {
                _curAnimBasic.time = checkingAnimSampling;
            }
        }
        else
        {
            _curAnimBasic.time = _timeOfAnim;
        }
        _currAnimation.Sample();
        _curAnimBasic.enabled = false;
    }
}
