/*
 * Runs the drawing screen's toolbar. Each frame it refreshes the prev/next arrows from the drawing
 * stage's state, raycasts a tap through the UI camera and dispatches on the hit DrawingButton's
 * type. Colour taps set the marker colour on the shared ContourAnalyzisSettings. The random button
 * picks a non-repeating palette entry, shows a copy of it on itself and turns on random mode; in
 * that mode each next step re-rolls the colour, and when the stage raises its trigger it picks
 * again after the button's tap animation. Start swaps the background music to drawingSound, and
 * Home restores the saved clip after loading the start scene.
 */
using System.Collections.Generic;
using Beldero.Utils;
using UnityEngine;
using UnityEngine.SceneManagement;

public class DrawingUIController : MonoBehaviourSingleton<DrawingUIController>
{
    public GameObject nextBtn;
    public GameObject prevBtn;
    public GameObject randomBtn;
    public GameObject casGO;

    public AudioClip drawingSound;
    public GameObject home;
    public GameObject eraser;

    public List<GameObject> forRandomSelect = new List<GameObject>();

    ContourAnalyzisSettings _cas;
    DrawingButton _senderType;
    DrawingButton _prevColorButton;
    private GameObject _randomBut;
    /// <summary>
    /// Random mode: set by the random button and by the end-of-scenario event, cleared by picking a
    /// colour directly. While it is set, next steps re-roll the colour and the eraser clears the
    /// random highlight.
    /// </summary>
    private bool _goRandom;
    private int _indexPrevColor = -1;//для рандома цветов при переключении
    private int _prevNum = -1;//чтобы цвета не повторялись

    private GameObject _prevBtnOff;
    private GameObject _nextBtnOff;

    /// <summary>
    /// True while a palette button is highlighted because random mode picked it, so the next
    /// SetColor unselects it.
    /// </summary>
    private bool _isPrevSetRan;

    private GameObject _prevColorCircle;
    private GameObject _prevColorSegment = null;
    internal bool isClickPrevDrawStep;
    internal bool isClickHomeButt;
    Caltavel_SuperCamera superAndrewScript;
    RandomNotRepeat rndm;

    AudioSource _audioFon;
    AudioClip _mainSound;

    #region Custom Void & Function

    /// <summary>
    /// Acts only when an off variant exists. The off object shows when state is false. The arrow
    /// and all its descendants, inactive ones included, take state, as does the BoxCollider2D
    /// reached through GetComponentInParent, so a disabled arrow cannot be tapped.
    /// </summary>
    void SetArrowState(GameObject arrow, GameObject arrow_off, bool state)
    {
        if (arrow_off != null)
        {
            arrow_off.SetActive(!state);
            Component[] comp = arrow.GetComponentsInChildren(typeof(Transform), true);
            foreach (Component item in comp)
                item.gameObject.SetActive(state);

            arrow.GetComponentInParent<BoxCollider2D>().enabled = state;
        }
    }
    /// <summary>
    /// Триггер обновления случайного цвета.
    /// </summary>
    public void TriggerButton_Next()
    {
        if(_goRandom)//вначале - GoRandom == false, потом - после Next_Btn, включаетсяGoRandom == true
        {
            // The stage flag is cleared at once, so each trigger yields one random pick. The pick
            // waits for the random button's tap-animation length, so that clip must be set.
            if (ScenarioStages.Stage_Draw.trigger_random_color)
            {
                ScenarioStages.Stage_Draw.trigger_random_color = false;

                if (_randomBut != null) 
                {
                    float animLength = _randomBut.GetComponent<DrawingButton>().animAfterTap.length;
                    StartCoroutine(MgCoroutineHelper.WaitThenCallback(animLength, delegate()
                    {
                        _randomBut.GetComponent<DrawingButton>().SelectBtn();
                        MgAudioHelper.Click();
                        SetRandomColor();
                    }));
                }
            }
        }
    }
    
    /// <summary>
    /// выбор цвета (рандомного, или нет)
    /// </summary>
    void SetColor(Color senderColor)
    {
        // The old highlight is removed before the sender is selected; _senderType must already
        // hold the tapped button, or the random button when called from SetRandomColor.
        if (_prevColorButton != null)
        {                
            _prevColorButton.UnselectBtn();
        }
        
        _senderType.SelectBtn();
        _cas.MarkerColor = senderColor;
        // Samples the eraser's Eraser_act clip and then stops its Animation, ending the loop that
        // SetEraser starts.
        MonoBehaviourSingleton<GameController>.Instance.SampleAnimation(eraser.GetComponent <Animation>(), "Eraser_act");
        eraser.GetComponent<Animation>().Stop();
        _cas.MarkerIsEraser = false;
        _prevColorButton = _senderType;
        // When the last colour came from a random pick, that palette button is unselected too.
        // Inside SetRandomColor this runs before _indexPrevColor is updated, so it clears the old
        // random pick, not the new one.
        if (_indexPrevColor >= 0 && _isPrevSetRan)
        {
            forRandomSelect[_indexPrevColor].GetComponent<DrawingButton>().UnselectBtn();
            _isPrevSetRan = false;
        }
    }
    
    /// <summary>
    /// Расчет положения кружка, выделяющего рандомный цвет+изменение цвета контура.
    /// </summary>
    private void SetRandomColor()
    {
        // The palette index is drawn from the range 0..Count-1 that Start passes to
        // RandomNotRepeat.
        int num = rndm.Next();
        _prevNum = num;
        SetColor(forRandomSelect[num].GetComponent<DrawingButton>().color);
        // The previous preview is destroyed, and the picked palette button is cloned under
        // randomBtn/Active. Its widget action and collider are switched off so the copy cannot be
        // tapped, and it is placed at z -3 at 0.65 scale.
        if (_prevColorCircle) Destroy(_prevColorCircle);
        _prevColorCircle = Instantiate<GameObject>(forRandomSelect[num], randomBtn.FindChild("Active").transform);
        _prevColorCircle.GetComponent<DrawingButton>().widgetSettings.canExecute = false;
        _prevColorCircle.GetComponent<BoxCollider2D>().enabled = false;
        _prevColorCircle.transform.localPosition = new Vector3(0, 0, -3);
        _prevColorCircle.transform.localScale = new Vector3(0.65f, 0.65f, 1);

        // The last segment returns to z -1, and the segment named like the picked palette button
        // moves to z -5; segment names must match palette object names for the lookup to find one.
        if (_prevColorSegment)
        {
            _prevColorSegment.transform.localPosition = new Vector3 (_prevColorSegment.transform.localPosition.x, _prevColorSegment.transform.localPosition.y, -1);
        }
        _prevColorSegment = randomBtn.FindChild("Segments").FindChild(forRandomSelect[num].name);
        _prevColorSegment.transform.localPosition = new Vector3 (_prevColorSegment.transform.localPosition.x, _prevColorSegment.transform.localPosition.y, -5);

        forRandomSelect[num].GetComponent<DrawingButton>().SelectBtn();
        _indexPrevColor = num;
        _cas.MarkerIsEraser = false;
        _isPrevSetRan = true;
    }
    /// <summary>
    /// Использование ластика.
    /// </summary>
    void SetEraser()
    {
        // _indexPrevColor is at least 0 whenever random mode is on, because only the random case
        // turns the mode on, and it does so after SetRandomColor.
        if (_goRandom)
        {
            forRandomSelect[_indexPrevColor].GetComponent<DrawingButton>().UnselectBtn();
        }
        if (_prevColorButton != null)
        {                
            _prevColorButton.UnselectBtn();
        }
        // Loops Eraser_act until SetColor stops it; the marker switches to eraser mode.
        Anim.PlayWithSound(eraser, "Eraser_act", 1, false, WrapMode.Loop);
        _cas.MarkerIsEraser = true;
    }
    /// <summary>
    /// Кнопка перехода на след. фигуру(цвет) + триггер для рандома.
    /// </summary>
    void NextDrawStep()
    {
        // Steps only when the stage allows a next step and is not mid-transition.
        bool st1 = ScenarioStages.Stage_Draw.IsTransitionaryState;
        bool st2 = ScenarioStages.Stage_Draw.NextIsPossible;
        st2 = st2 && !st1;
        if (!st2) return;
        _cas.ZoneFadeDuration = _cas.ZoneFadeDurationArrow;
        // In random mode the random button is re-run as if tapped, so each step gets a new colour
        // before the sequence advances; TriggerButton_Next may pick once more after a delay if the
        // stage raised its trigger.
        if (_goRandom)
        {
            DetectObject(_randomBut);
        }
        ScenarioStages.Stage_Draw.NextSequence();
        TriggerButton_Next();
        isClickPrevDrawStep = false;
    }
    /// <summary>
    /// Кнопка перехода на пред. фигуру.
    /// </summary>
    void PrevDrawStep()
    {
        // The camera script is turned off on every prev tap, even when the step is refused below.
        if (superAndrewScript && superAndrewScript.enabled)
        {
            superAndrewScript.enabled = false;
        }

        bool st1 = ScenarioStages.Stage_Draw.IsTransitionaryState;
        bool st2 = ScenarioStages.Stage_Draw.PrevIsPossible;
        var redoButtAnim = prevBtn.GetComponent<DrawingButton>();
        st2 = st2 && !st1;

        if (!st2) return;
        _cas.ZoneFadeDuration = _cas.ZoneFadeDurationArrow;
        ScenarioStages.Stage_Draw.PrevSequence();
        // isClickPrevDrawStep stays true until a forward step clears it.
        redoButtAnim.UnselectBtn();
        isClickPrevDrawStep = true;
    }
    /// <summary>
    /// Событие выхода в главное меню.
    /// </summary>
    public void Home()
    {
        // isClickHomeButt is raised at once, before the one-second delay.
        Fading.instance.BeginFade(1);
        isClickHomeButt = true;
        StartCoroutine(MgCoroutineHelper.WaitThenCallback(1f, delegate ()
        {
            Resources.UnloadUnusedAssets();
            // Loads the start scene one second after the fade starts, then switches the background
            // source back to the clip saved in Start.
            SceneManager.LoadScene((int)GameScenes.Andrew);
            _audioFon.Stop();
            _audioFon.clip = _mainSound;
            _audioFon.Play();
            Caltavel_StartScrn.Instance.InitSound();
        }));
    }
    
    /// <summary>
    /// Auto-completes every enabled ContourDrawable still marked living. It also zeroes the fade
    /// and accept delays on the shared settings, which then stay zero; nothing happens when casGO
    /// is unassigned.
    /// </summary>
    void Cheat()
    {
        if(casGO != null)
        {
            foreach (ContourDrawable item in SceneObjects.Components<ContourDrawable>(true))
            {
                if(!item.enabled) { continue; }

                if(!item.IsLiving) { continue; }

                item.AutoWin();
            }
            _cas.ZoneFadeDuration = 0;
            _cas.DelayBeforeAccept = 0;
        }
    }

    /// <summary>
    /// Выбор вариативности действий.
    /// </summary>
    void DetectObject(GameObject sender)
    {
        _senderType = sender.GetComponent<DrawingButton>();
        if (!_senderType)
            return;

        switch (_senderType.btnType)
        {
            case ButtonType.color:
                // Tapping the palette colour that random mode already set is ignored, so random
                // mode stays on; any other colour tap sets that colour and leaves random mode.
                if (_cas.MarkerColor == _senderType.color && _goRandom) return;
                SetColor(_senderType.color);
                _goRandom = false;
                break;
            // _senderType is the random button here, so SetColor inside SetRandomColor selects the
            // random button itself.
            case ButtonType.random:
                SetRandomColor();
                _goRandom = true;
                _randomBut = _senderType.gameObject;
                break;
            case ButtonType.eraser:
                SetEraser();
                break;
            case ButtonType.next:
                NextDrawStep();
                break;
            case ButtonType.prev:
                PrevDrawStep();
                break;
            case ButtonType.home:
                // The home collider is switched off at once, so further taps are ignored while
                // the fade and the scene load run.
                HomeOff();
                if (MonoBehaviourSingleton<GameController>.Instance.CheckShowRate())
                {
                    MonoBehaviourSingleton<GameController>.Instance.ShowRate();
                }
                else
                {
                    Home();
                }
                break;
            case ButtonType.cheat:
                Cheat();
                break;

            default:
                break;
        }
    }
    void HomeOff()
    {
        home.GetComponent<BoxCollider2D>().enabled = false;
    }
    /// <summary>
	/// Получить 2D объект по позиции курсора (или "точки касания" Input.mousePosition)
	/// </summary>
	/// <returns>transform 2D объекта</returns>
	private Transform GetClickObj2D()
    {
        // The UI camera is found by tag on every call; a zero-length ray at the tap point returns
        // the 2D collider under it, or null when there is none.
        Camera uic = GameObject.FindGameObjectWithTag("UICamera").GetComponent<Camera>();
        Vector2 tap = uic.ScreenToWorldPoint(InputMT.mousePosition);
        RaycastHit2D hit2d = Physics2D.Raycast(tap, Vector2.zero);
        return ((hit2d.collider != null) ? hit2d.transform : null);
    }
    #endregion

    #region Event_Function
    /// <summary>
    /// The end of the scenario acts like a tap on the random button, turning random mode on with a
    /// fresh colour.
    /// </summary>
    void OnEndScenario()
    {
        DetectObject(randomBtn);
    }
    #endregion
    #region MonoEvengts
    void Awake()
    {
        // Subscribed here; OnDestroy removes it only while the event table still holds the key.
        Messenger.AddListener(ScenarioStages.Stage_End.EventName, OnEndScenario);
    }
    void Start()
    {
        // casGO is activated before the settings singleton is read.
        casGO.SetActive(true);
        _cas = MonoBehaviourSingleton<ContourAnalyzisSettings>.Instance;
        _prevBtnOff = prevBtn.FindChild("do_button");
        _nextBtnOff = nextBtn.FindChild("do_button");

        if (!MonoBehaviourSingleton<DrawingUIController>.Instance)
            MonoBehaviourSingleton<DrawingUIController>.Instance = this;
        
        // The background source's current clip is saved for Home before drawingSound replaces it.
        _audioFon = GameObject.Find("_fvtAuto_audioFon").GetComponent<AudioSource>();
        _mainSound = _audioFon.clip;
        _audioFon.Stop();
        _audioFon.clip = drawingSound;
        _audioFon.Play();
        superAndrewScript = Camera.main.GetComponent<Caltavel_SuperCamera>();
        // Range of palette indices for random picks, built after forRandomSelect is filled.
        rndm = new RandomNotRepeat(0, forRandomSelect.Count - 1);
    }

    void Update()
    {
        // Arrows are refreshed every frame; each is usable only when its step is possible and no
        // transition is running.
        bool st1 = ScenarioStages.Stage_Draw.IsTransitionaryState;
        bool st2 = ScenarioStages.Stage_Draw.PrevIsPossible;
        bool st3 = ScenarioStages.Stage_Draw.NextIsPossible;
        st2 = st2 && !st1;
        st3 = st3 && !st1;
        SetArrowState(prevBtn.FindChild("do_redo_button"), _prevBtnOff, st2);
        SetArrowState(nextBtn.FindChild("do_redo_button"), _nextBtnOff, st3);

        if(MonoBehaviourSingleton<MouseEmulator>.Instance.GetButtonDown(0))
        {
            Transform objectHit = GetClickObj2D();
            if (objectHit)
            {
                DetectObject(objectHit.gameObject);
            }
        }
    }

    void OnDestroy()
    {
        if (Messenger.eventTable.ContainsKey(ScenarioStages.Stage_End.EventName))
        {
            Messenger.RemoveListener(ScenarioStages.Stage_End.EventName, OnEndScenario);
        }
    }
    #endregion
}
