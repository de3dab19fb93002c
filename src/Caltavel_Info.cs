using Beldero.Utils;
using UnityEngine;

/// <summary>
/// The character on the dance screen: plays the radio melodies and keeps the chosen dance on their
/// beat through DanceMechanism.
/// </summary>
public class Caltavel_Info : MonoBehaviour
{
    /// <summary>
    /// The dance music source; the AudioSource beside this one when left empty.
    /// </summary>
    public AudioSource _sound;

    /// <summary>
    /// The three radio melodies, in the order of the dot's places; each one loops.
    /// </summary>
    public AudioClip[] sounds;

    private DataForDance _data;
    private DanceMechanism _mechanism;
    private int _numSound;
    private int _numAnim = -1;

    /// <summary>
    /// Plays melody i from its start and restarts the beat clock; a running dance starts again on
    /// the new melody at its speed for it.
    /// </summary>
    public void PlaySound(int i)
    {
        FindData();
        _numSound = i;

        // The start screen's music gives way to the dance music.
        if (Caltavel_StartScrn.Instance && Caltavel_StartScrn.Instance.bckg != _sound)
        {
            Caltavel_StartScrn.Instance.bckg.Stop();
        }

        _sound.clip = sounds[i];
        _sound.loop = true;
        _sound.Play();

        // DanceMechanism counts its beats from zeroTime and cannot be rewound, so each melody
        // takes a fresh one.
        if (_mechanism)
        {
            Destroy(_mechanism);
            _mechanism = gameObject.AddComponent<DanceMechanism>();
        }
        else
        {
            _mechanism = GetComponent<DanceMechanism>();
            if (!_mechanism)
            {
                _mechanism = gameObject.AddComponent<DanceMechanism>();
            }
        }
        _mechanism.currentData = _data;
        _mechanism.audioFon = _sound;
        _mechanism.zeroTime = Time.time;

        if (_numAnim >= 0)
        {
            _mechanism.curSpeed = AnimSpeed(_numAnim);
            _mechanism.curAnimBasic = Anim.PlayWithSound(_data.animaObject, _data.animaClips[_numAnim].name, _mechanism.curSpeed);
        }
    }

    /// <summary>
    /// Dance i of DataForDance.animaClips (0..5 the figure buttons, 6 the opening dance). While one
    /// is dancing, the new one waits for DanceMechanism to switch at the end of a loop, on a beat.
    /// </summary>
    public void PlayAnim(int i)
    {
        FindData();
        _numAnim = i;
        float speed = AnimSpeed(i);
        AnimBasic anim = Anim.PlayWithSound(_data.animaObject, _data.animaClips[i].name, speed);

        // Before the music starts the dance plays freely; PlaySound puts it on the beat.
        if (!_mechanism)
            return;

        if (_mechanism.curAnimBasic == null)
        {
            _mechanism.curAnimBasic = anim;
            _mechanism.curSpeed = speed;
        }
        else
        {
            _mechanism.nextAnimBasic = anim;
            _mechanism.nextSpeed = speed;
        }
    }

    void FindData()
    {
        if (!_data)
        {
            _data = GetComponentInParent<DataForDance>();
        }
        if (!_sound)
        {
            _sound = GetComponent<AudioSource>();
        }
    }

    /// <summary>
    /// The speed of dance i for the current melody.
    /// </summary>
    float AnimSpeed(int i)
    {
        switch (_numSound)
        {
            case 1:
                return _data.animaSpeedSecondSound[i];
            case 2:
                return _data.animaSpeedThirdSound[i];
            default:
                return _data.animaSpeed[i];
        }
    }

    void Update()
    {
        if (!_mechanism || _mechanism.curAnimBasic == null)
            return;

        _mechanism.LengthOfTact();
        _mechanism.IsPlayingSound();
        _mechanism.InsteadAudioFonTime();
        _mechanism.CountOfTactInOneAnim();
        _mechanism.FactNumOfTact();
        _mechanism.CurrNumTactOfAnim();
        // A queued dance has just taken over: its beats per loop replace the old one's.
        if (!_mechanism.continueFunction)
        {
            _mechanism.continueFunction = true;
            _mechanism.CountOfTactInOneAnim();
        }
        _mechanism.PartOfTact();
        _mechanism.CoefForTact();
        _mechanism.TimeOfAnim();
        _mechanism.SampleOfAnim();
    }
}
