/*
 * Poses a dance animation to match how far the background music has played. It divides the music
 * into equal tacts and maps the elapsed tact time onto the clip. Each public step reads fields set
 * by earlier ones, so they need to run in the order LengthOfTact, InsteadAudioFonTime,
 * CountOfTactInOneAnim, FactNumOfTact, CurrNumTactOfAnim, PartOfTact, CoefForTact, TimeOfAnim and
 * finally SampleOfAnim. CurrNumTactOfAnim also counts finished loops of the clip and, at a loop
 * boundary, swaps in a queued nextAnimBasic and nextSpeed.
 */
using System;
using Beldero.Utils;
using UnityEngine;

public class DanceMechanism : MonoBehaviour
{
    public DataForDance currentData;

    public AudioSource audioFon;
    /// <summary>
    /// Set to false whenever a queued animation is switched in; the class never sets it back to
    /// true.
    /// </summary>
    public bool continueFunction = true;
    public AnimBasic curAnimBasic;
    public AnimBasic nextAnimBasic;

    public float curSpeed;
    public float nextSpeed;
    /// <summary>
    /// Time.time value taken as the start of the music; InsteadAudioFonTime measures elapsed time
    /// from it.
    /// </summary>
    public float zeroTime;

    /// <summary>
    /// Index of the tact within the current loop of curAnimBasic, counted from 0.
    /// </summary>
    private int _curCountOfTact;
    private int _factCountTact;
    /// <summary>
    /// Loops of curAnimBasic completed since the last animation switch.
    /// </summary>
    private int _countOfAnim;
    private float _partOfTact;
    private float _lengthOfOneAnim;
    private float _timeOfAnim;
    private int _countOfTactInOneAnim;
    private float _lenghtTact;
    private Animation _currAnimation;
    private float _coefForTact;
    private bool _breakWork;
    /// <summary>
    /// Tacts used up by animations already switched out; subtracted so the new clip's tacts count
    /// from 0.
    /// </summary>
    private int _comonCountOfTact;
    private float _insteadAudioFonTime;
    private float timeOfFactLength;

    /// <summary>
    /// Caches the Animation on the data's animaObject on the first call, then splits the music
    /// length into amountOfTact equal tacts. For example, a 60 s clip with 30 tacts gives 2 s per
    /// tact, and an amountOfTact of 0 gives an infinite length.
    /// </summary>
    public void LengthOfTact()
    {
        if (_currAnimation == null)
        {
            _currAnimation = currentData.animaObject.GetComponent<Animation>();
            Debug.Log("_currAnimation = " + _currAnimation.name);
        }

        _lenghtTact = audioFon.clip.length / currentData.amountOfTact;
        Debug.Log("_lenghtTact  =  " + _lenghtTact);
    }

    /// <summary>
    /// Restarts the music when it has stopped, but only while the loaded clip is the dance's own
    /// sound.
    /// </summary>
    public void IsPlayingSound()
    {
        if (!audioFon.isPlaying && audioFon.clip == currentData.animaSound)
        {
            Debug.Log("THIS ====================== IS ======================================== END ============================ OF =============================SOUND");
            audioFon.Play();
        }
    }

    public void InsteadAudioFonTime()
    {
        Debug.Log("Time.time  =  " + Time.time);
        _insteadAudioFonTime = Time.time - zeroTime;
        Debug.Log("_insteadAudioFonTime  =  " + _insteadAudioFonTime);
    }

    /// <summary>
    /// Converts the clip length times curSpeed into whole tacts, rounding to nearest. A 4 s clip at
    /// speed 1 with 2 s tacts gives 2, and a 4.6 s clip also gives 2, since 2.3 rounds down.
    /// </summary>
    public void CountOfTactInOneAnim()
    {
        _lengthOfOneAnim = curAnimBasic.length * curSpeed;
        Debug.Log("lengthOfOneAnim  =  " + _lengthOfOneAnim);
        _countOfTactInOneAnim = Convert.ToInt32(_lengthOfOneAnim / _lenghtTact);
        Debug.Log("countOfTactInOneAnim  =  " + _countOfTactInOneAnim);
    }

    /// <summary>
    /// Counts whole elapsed tacts. Convert.ToInt32 rounds to nearest, so when the first decimal
    /// digit of the ratio is 5 or more the code subtracts 1 first, which yields the floor. For 5.6
    /// s over 2 s tacts the ratio is 2.8, digit 8, and ToInt32(1.8) = 2; for 4.6 s it is 2.3, digit
    /// 3, and ToInt32(2.3) = 2.
    /// </summary>
    public void FactNumOfTact()
    {
        if (_insteadAudioFonTime / _lenghtTact * 10 % 10 != 0 && _insteadAudioFonTime / _lenghtTact * 10 % 10 >= 5)
        {
            _factCountTact = Convert.ToInt32((_insteadAudioFonTime) / _lenghtTact - 1);
        }
        else
        {
            _factCountTact = Convert.ToInt32((_insteadAudioFonTime) / _lenghtTact);
        }
        Debug.Log("factCountTact = " + _factCountTact);
    }

    /// <summary>
    /// Floors elapsed tacts the same way, then subtracts tacts used by finished loops and earlier
    /// animations. With 2 tacts per loop, 1 finished loop and 3 floored tacts, 3 - 2 = 1 is the
    /// loop's second tact. When the result equals _countOfTactInOneAnim a loop has ended, so the
    /// index resets to 0 and _countOfAnim grows.
    /// </summary>
    public void CurrNumTactOfAnim()
    {
        if (_insteadAudioFonTime / _lenghtTact * 10 % 10 != 0 && _insteadAudioFonTime / _lenghtTact * 10 % 10 >= 5)
        {
            if (_countOfAnim == 0 && _comonCountOfTact == 0)
            {
                _curCountOfTact = Convert.ToInt32(_insteadAudioFonTime / _lenghtTact - 1);
            }
            else if (_countOfAnim == 0 && _comonCountOfTact != 0)
            {
                _curCountOfTact = Convert.ToInt32(_insteadAudioFonTime / _lenghtTact - 1) - _comonCountOfTact;
            }
            else
            {
                _curCountOfTact = Convert.ToInt32(_insteadAudioFonTime / _lenghtTact - 1) - (_countOfAnim * _countOfTactInOneAnim + _comonCountOfTact);
            }
            // If a next animation is queued, it starts at nextSpeed, the finished loops fold into
            // _comonCountOfTact and _countOfAnim returns to 0.
            if (_curCountOfTact == _countOfTactInOneAnim)
            {
                _curCountOfTact = 0;
                _countOfAnim++;
                if (nextAnimBasic != null)
                {
                    curAnimBasic = nextAnimBasic;
                    curSpeed = nextSpeed;
                    curAnimBasic.Play(curSpeed, false);
                    // _countOfAnim was already incremented, so this adds the tacts of every
                    // completed loop, including the one that just ended.
                    _comonCountOfTact += _countOfAnim * _countOfTactInOneAnim;
                    _countOfAnim = 0;
                    Debug.Log("_nextAnimBasic != null =====================================================================" + Time.time);
                    continueFunction = false;
                    nextAnimBasic = null;
                }
            }
        }
        else
        {
            if (_countOfAnim == 0 && _comonCountOfTact == 0)
            {
                _curCountOfTact = Convert.ToInt32(_insteadAudioFonTime / _lenghtTact);
            }
            else if (_countOfAnim == 0 && _comonCountOfTact != 0)
            {
                _curCountOfTact = Convert.ToInt32(_insteadAudioFonTime / _lenghtTact) - _comonCountOfTact;
            }
            else
            {
                _curCountOfTact = Convert.ToInt32(_insteadAudioFonTime / _lenghtTact) - (_countOfAnim * _countOfTactInOneAnim + _comonCountOfTact);
            }
            if (_curCountOfTact == _countOfTactInOneAnim)
            {
                _curCountOfTact = 0;
                _countOfAnim++;
                if (nextAnimBasic != null)
                {
                    curAnimBasic = nextAnimBasic;
                    curSpeed = nextSpeed;
                    curAnimBasic.Play(curSpeed, false);
                    _comonCountOfTact += _countOfAnim * _countOfTactInOneAnim;
                    _countOfAnim = 0;
                    Debug.Log("_nextAnimBasic != null =====================================================================" + Time.time);
                    continueFunction = false;
                    nextAnimBasic = null;
                }
            }
        }

        Debug.Log("curCountOfTact = " + _curCountOfTact);
        Debug.Log("comonCountOfTact = " + _comonCountOfTact);
    }

    /// <summary>
    /// Gives the same results as the parameterless overload: the case left out here, both counters
    /// 0, reduces to the same value through the general subtraction.
    /// </summary>
    public void CurrNumTactOfAnim(bool isButton)
    {
        if (_insteadAudioFonTime / _lenghtTact * 10 % 10 != 0 && _insteadAudioFonTime / _lenghtTact * 10 % 10 >= 5)
        {
            if (_countOfAnim == 0 && _comonCountOfTact != 0)
            {
                _curCountOfTact = Convert.ToInt32(_insteadAudioFonTime / _lenghtTact - 1) - _comonCountOfTact;
            }
            else
            {
                _curCountOfTact = Convert.ToInt32(_insteadAudioFonTime / _lenghtTact - 1) - (_countOfAnim * _countOfTactInOneAnim + _comonCountOfTact);
            }
            if (_curCountOfTact == _countOfTactInOneAnim)
            {
                _curCountOfTact = 0;
                _countOfAnim++;

                if (nextAnimBasic != null)
                {
                    curAnimBasic = nextAnimBasic;
                    curSpeed = nextSpeed;
                    curAnimBasic.Play(curSpeed, false);
                    _comonCountOfTact += _countOfAnim * _countOfTactInOneAnim;
                    _countOfAnim = 0;
                    continueFunction = false;
                    nextAnimBasic = null;
                    Debug.Log("_nextAnimBasic != null =====================================================================" + Time.time);
                }
            }
        }
        else
        {
            if (_countOfAnim == 0 && _comonCountOfTact != 0)
            {
                _curCountOfTact = Convert.ToInt32(_insteadAudioFonTime / _lenghtTact) - _comonCountOfTact;
            }
            else
            {
                _curCountOfTact = Convert.ToInt32(_insteadAudioFonTime / _lenghtTact) - (_countOfAnim * _countOfTactInOneAnim + _comonCountOfTact);
            }
            if (_curCountOfTact == _countOfTactInOneAnim)
            {
                _curCountOfTact = 0;
                _countOfAnim++;
                if (nextAnimBasic != null)
                {
                    curAnimBasic = nextAnimBasic;
                    curSpeed = nextSpeed;
                    curAnimBasic.Play(curSpeed, false);
                    _comonCountOfTact += _countOfAnim * _countOfTactInOneAnim;
                    _countOfAnim = 0;
                    continueFunction = false;
                    nextAnimBasic = null;
                    Debug.Log("_nextAnimBasic != null =====================================================================" + Time.time);
                }
            }
        }

        Debug.Log("curCountOfTact = " + _curCountOfTact);
        Debug.Log("comonCountOfTact = " + _comonCountOfTact);
    }

    /// <summary>
    /// Time already spent inside the current tact: 5.6 s elapsed with 2 s tacts and 2 whole tacts
    /// gives 5.6 - 4 = 1.6 s.
    /// </summary>
    public void PartOfTact()
    {
        timeOfFactLength = _factCountTact * _lenghtTact;
        Debug.Log("timeOfFactLength = " + timeOfFactLength);
        _partOfTact = _insteadAudioFonTime - timeOfFactLength;
        Debug.Log("_partOfTact = " + _partOfTact);
    }

    /// <summary>
    /// Both branches compute clip length divided by the time its tacts span. A 3.8 s clip over 2
    /// tacts of 2 s gives 0.95, so the end of the last tact maps exactly onto the clip's end.
    /// </summary>
    public void CoefForTact()
    {
        if (_lenghtTact * _countOfTactInOneAnim > curAnimBasic.length)
        {
            _coefForTact = 1 / ((_lenghtTact * _countOfTactInOneAnim) / curAnimBasic.length);
            Debug.Log("(_lenghtTact * countOfTactInOneAnim) > _curAnimBasic.length");
        }
        else
        {
            _coefForTact = curAnimBasic.length / (_lenghtTact * _countOfTactInOneAnim);
            Debug.Log("(_lenghtTact * countOfTactInOneAnim) < _curAnimBasic.length");
        }
        Debug.Log("_coefForTact = " + _coefForTact);
    }

    /// <summary>
    /// Time into the clip is the time inside the current tact plus the whole tacts already played
    /// in this loop, scaled by the coefficient. For 1.6 s into tact 1 with 2 s tacts and 0.95, that
    /// is (1.6 + 2) * 0.95 = 3.42 s; index 0 is the same formula without the second term.
    /// </summary>
    public void TimeOfAnim()
    {
        if (_curCountOfTact == 0)
        {
            _timeOfAnim = _partOfTact * _coefForTact;
        }
        else
        {
            _timeOfAnim = (_partOfTact + _lenghtTact * _curCountOfTact) * _coefForTact;
        }
        Debug.Log("_timeOfAnim = " + _timeOfAnim);
    }

    /// <summary>
    /// Plays the clip so its state is active, moves it to _timeOfAnim and samples once.
    /// curAnimBasic is then disabled again so the pose is held rather than played on.
    /// </summary>
    public void SampleOfAnim()
    {
        _currAnimation.Play(curAnimBasic.anim_name);
        curAnimBasic.enabled = true;
        curAnimBasic.time = _timeOfAnim;
        _currAnimation.Sample();
        curAnimBasic.enabled = false;
    }

    private void Awake()
    {

    }

    private void Start()
    {

    }

    private void Update()
    {

    }

}
