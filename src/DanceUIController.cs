/*
 * Drives a dance screen. Each frame it watches for a tap, raycasts it to a 2D object and routes it
 * by the hit object's DanceButton type. Figure buttons fill the next of eight free slots under
 * shadowFlow and start a grow-then-settle bounce, which Update steps frame by frame through shared
 * scale flags. The radio button fades the current character's sound out, moves a dot to the next
 * of three positions, plays the matching sound and fades back in. The home button either shows a
 * rate prompt or fades out and loads the start scene. The static Instance lets AudioFadeOut
 * re-enable the radio when a fade-in ends.
 */
using Beldero.Utils;
using UnityEngine;
using UnityEngine.SceneManagement;

public class DanceUIController : MonoBehaviour
{
    public GameObject shadowFlow;

    DanceButton _senderType = null;
    GameObject _currFig = null;
    Vector3 _currScale;
    Vector3 _bounce;

    bool _canBounce;

    bool _canScaleForward = false;
    bool _canScaleBack = false;

    bool _canDesign;

    bool _canPlay;

    /// <summary>
    /// Three parallel eight-slot arrays, indexed alike: _isEmpty marks a free slot, _activeFig
    /// holds the figure placed there and _activeScale its working scale.
    /// </summary>
    private bool[] _isEmpty = new bool[8];
    private GameObject[] _activeFig = new GameObject[8];
    private Vector3[] _activeScale = new Vector3[8];

    int _numPosDot;
    /// <summary>
    /// Dot x positions indexed by _numPosDot, which MoveDot cycles 0, 1, 2, 0; it starts at 0, so
    /// the first radio tap moves the dot to index 1 (x = 0) and plays sound 1.
    /// </summary>
    private float[] _positionsDot = {-60f, 0f, 56f};

    public GameObject[] buttons;
    GameObject dot;
    public GameObject play;
    public GameObject rec;
    public GameObject stop;
    public GameObject pause;
    public GameObject radio;
    public GameObject home;
    private RandomNotRepeat rndm;

    public Caltavel_Buttons_Anim control;

    /// <summary>
    /// Set by the first instance to wake; AudioFadeOut.FadeIn reads it to switch the radio collider
    /// back on.
    /// </summary>
    public static DanceUIController Instance;

    public Color[] colorsRadio;
    internal Caltavel_Info currAndrew_infoPers;

    #region адишки
    /// <summary>
    /// Кнопка Домой.
    /// </summary>
    public void Home()
    {
        // Starts the fade, then one second later unloads unused assets, loads the start scene and
        // restarts the start screen's background clip named by its bckgInfo.
        Fading.instance.BeginFade(1);
        StartCoroutine(MgCoroutineHelper.WaitThenCallback(1.0f, delegate ()
        {
            Resources.UnloadUnusedAssets();
            SceneManager.LoadScene((int)GameScenes.Andrew);
            Caltavel_StartScrn.Instance.bckg.clip = Resources.Load<AudioClip>("Sounds/" + Caltavel_StartScrn.Instance.bckgInfo.soundName);
            Caltavel_StartScrn.Instance.bckg.Play();
            Caltavel_StartScrn.Instance.InitSound();
        }));
    }
    #endregion

    #region Smart_functions
    /// <summary>
    /// Takes the lowest free slot, marks it used, finds ico_numFig under S_&lt;slot&gt;/Ico and
    /// starts its bounce; for numFig 3 with slots 1 and 2 taken it picks S_3/Ico/ico_3. When all
    /// eight slots are taken nothing changes.
    /// </summary>
    void ChooseFig(int numFig)
    {
        for (int i = 1; i <= _isEmpty.Length; i++)
        {
            if (_isEmpty[i-1])
            {
                _isEmpty[i - 1] = false;
                _currFig = shadowFlow.FindChild("S_" + (i)).FindChild("Ico").FindChild("ico_" + (numFig));
                _activeFig[i - 1] = _currFig;
                _activeScale[i-1] = _currFig.transform.localScale;
                _currScale = _currFig.transform.localScale;
                _canScaleForward = true;
                _canBounce = true;
                break;
            }
        }
    }

    /// <summary>
    /// Only while _canDesign is set does a tap place a figure and swap the button's NB child for
    /// its AB child.
    /// </summary>
    void ChooseBut(int numFig, int numBut)
    {
        if (_canDesign)
        {
            ChooseFig(numFig);

            buttons[numBut].FindChild("NB").SetActive(false);
            buttons[numBut].FindChild("AB").SetActive(true);
        }
        else if (_canPlay)
        {
        }
    }
    #endregion

    void MoveDot()
    {
        if (!DanceHandHelper.Instance.userTouchRadio)
        {
            DanceHandHelper.Instance.userTouchRadio = true;
        }
        AnimBasic animOutDot = Anim.PlayWithSound(dot, "Dot_out");
        // The handle is kept so the callback can stop this fade if it is still running when the
        // dot returns. The radio collider stays off until AudioFadeOut.FadeIn switches it on, so
        // radio taps in between are ignored.
        var fadeSoundOut = StartCoroutine(AudioFadeOut.FadeOut(currAndrew_infoPers._sound, 0.5f));
        radio.GetComponent<BoxCollider2D>().enabled = false; //чтобы при перетягивании пальца "меняло" не произошло утечки памяти
        Anim.PlayWithSound(radio, "Ch_melody_bounce");
        ChangeColor();

        StartCoroutine(MgCoroutineHelper.WaitThenCallback(animOutDot.length, delegate()
        {
            // Cycles the index 0→1→2→0; any value outside 0..1, including 2 or a negative one,
            // resets to 0, which keeps the array index in range.
            if (_numPosDot >= 0 && _numPosDot <= 1)
            {
                _numPosDot++;
            }
            else
            {
                _numPosDot = 0;
            }
            if (dot != null)
            {
                dot.transform.localPosition = new Vector3(_positionsDot[_numPosDot], dot.transform.localPosition.y, dot.transform.localPosition.z);
            }
            Anim.PlayWithSound(dot, "Dot_in");
            currAndrew_infoPers.PlaySound(_numPosDot);
            // Stopping the fade-out first keeps its end step from stopping the source and
            // restoring its volume after FadeIn has begun; FadeIn restarts playback from volume 0
            // either way.
            StopCoroutine(fadeSoundOut);
            StartCoroutine(AudioFadeOut.FadeIn(currAndrew_infoPers._sound, 0.5f));
        }));
    }

    /// <summary>
    /// Изменение цвета радио. 
    /// </summary>
    void ChangeColor()
    {
        // Picks one colour index with no immediate repeat and gives it to every SetVertexColor
        // under the radio, so all its parts share one colour.
        int lenghOfChild = radio.GetComponentsInChildren<SetVertexColor>().Length;
        int num = rndm.Next();
        for (int i = 0; i < lenghOfChild; i++)
        {
            radio.GetComponentsInChildren<SetVertexColor>()[i].color = colorsRadio[num];
        }
    }

    void HomeOff()
    {
        home.GetComponent<BoxCollider2D>().enabled = false;
    }
    void DetectObject(GameObject sender)
    {
        if (!sender.GetComponent<DanceButton>()) return;

        _senderType = sender.GetComponent<DanceButton>();

        // Figure numbers and button indices follow the order of the cases, 1..6 and 0..5, so B_5N
        // places figure 4 with button 3; each case also passes its button index and a shape name
        // to control.
        switch (_senderType.btnType)
        {
            case DanceButtonType.B_1N:
                ChooseBut(1, 0);
                control.ClickButton(0, "diamond");
                break;
            case DanceButtonType.B_2N:
                ChooseBut(2, 1);
                control.ClickButton(1, "hourglass");
                break;
            case DanceButtonType.B_3N:
                ChooseBut(3, 2);
                control.ClickButton(2, "star");
                break;
            case DanceButtonType.B_5N:
                ChooseBut(4, 3);
                control.ClickButton(3, "pentagon");
                break;
            case DanceButtonType.B_6N:
                ChooseBut(5, 4);
                control.ClickButton(4, "triangle");
                break;
            case DanceButtonType.B_7N:
                ChooseBut(6, 5);
                control.ClickButton(5, "circle");
                break;
            
            case DanceButtonType.home:
                // The home collider is switched off at once, so further taps are ignored while
                // the fade and the scene load run.
                HomeOff();
                // Either the rate prompt is shown or the scene is left, never both.
                if(MonoBehaviourSingleton<GameController>.Instance.CheckShowRate())
                {
                    MonoBehaviourSingleton<GameController>.Instance.ShowRate();
                }
                else
                {
                    Home();
                }
                break;

            case DanceButtonType.radio:
                MoveDot();
                break;
            default:
                break;
        }
    }
    void Awake()
    {
        // Only the first instance registers itself; every slot starts free.
        if (!Instance)
            Instance = this;
        for (int i = 0; i < _isEmpty.Length; i++)
        {
            _isEmpty[i] = true;
        }

        // Bounce ceiling: a figure grows until its x scale passes 1.15.
        _bounce = new Vector3(1.15f, 1.15f, 1.0f);
        // Colour indices range over 0..Length-1 of colorsRadio, so the array must be filled before
        // Awake runs.
        rndm = new RandomNotRepeat(0, colorsRadio.Length-1);
        
    }

    void Start()
    {
        // The dot is found here, and the first colour is set once rndm exists from Awake.
        dot = radio.FindChild("dot");
        ChangeColor();
    }

    // Update is called once per frame
    void Update()
    {
        // Forward bounce for the last placed figure: +0.1 per frame until x passes 1.15 (from 1.0:
        // 1.1, then 1.2), then −0.02 per frame. The stop test runs before the final step, and a
        // 0.02 step cannot skip the 0.96–1 window, so the figure ends one step below its first
        // value inside it. Steps are per frame, so bounce speed follows frame rate.
        if (_canScaleForward)
        {
            if (!(_currScale.x > _bounce.x) && _canBounce)
            {
                _currScale = new Vector3(_currScale.x + 0.1f, _currScale.y + 0.1f, 1);
                _currFig.transform.localScale = _currScale;
            }
            else
            {
                if (_currScale.x >= 0.96 && _currScale.x <= 1)
                {
                    _canScaleForward = false;
                }
                _canBounce = false;
                _currScale = new Vector3(_currScale.x - 0.02f, _currScale.y - 0.02f, 1);
                _currFig.transform.localScale = _currScale;
            }
        }



        // Group bounce for every occupied slot, with slot 0 as the gauge, so slot 0 must hold a
        // figure. All grow by 0.1 per frame until slot 0 passes 1.15, then shrink by 0.1 until
        // slot 0 is at or below 0.1. After that, each figure is set to zero scale and all eight
        // slots are freed.
        if (_canScaleBack)
        {
            if (!(_activeFig[0].transform.localScale.x > _bounce.x) && _canBounce)
            {
                for (int i = 0; i < _activeFig.Length; i++)
                {
                    if (!_isEmpty[i])
                    {
                        _activeScale[i] = new Vector3(_activeScale[i].x + 0.1f, _activeScale[i].y + 0.1f, 1);
                        _activeFig[i].transform.localScale = _activeScale[i];
                    }
                }
            }
            else
            {
                
                _canBounce = false;
                if (_activeScale[0].x > 0.1)
                {
                    for (int i = 0; i < _activeFig.Length; i++)
                    {
                        if (!_isEmpty[i])
                        {
                            _activeScale[i] = new Vector3(_activeScale[i].x - 0.1f, _activeScale[i].y - 0.1f, 1);
                            _activeFig[i].transform.localScale = _activeScale[i];
                        }
                    }
                }
                else
                {
                    _canScaleBack = false;
                    for (int i = 0; i < _activeFig.Length; i++)
                    {
                        if (!_isEmpty[i])
                        {
                            _activeScale[i] = Vector3.zero;
                            _activeFig[i].transform.localScale = _activeScale[i];
                        }

                        _isEmpty[i] = true;
                    }
                }
            }
        }

        // A hit object without a DanceButton is ignored by DetectObject.
        if (InputMT.GetMouseButtonDown(0))
        {
            Transform objectHit = CustomScreen.GetClickObj2D();

            if (objectHit)
            {
                DetectObject(objectHit.gameObject);
            }
        }

    }

    void LateUpdate()
    {
    }
}
