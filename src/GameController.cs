/*
 * Runs the app's scene flow between the gallery, choose, drawing and dance scenes. A tap on a
 * gallery plate records it in _clickedPlate and flies that plate's character clone toward an
 * anchor. Update then opens the choose scene if saved textures exist for that character, or goes
 * straight to drawing. The ScenarioPlayer flags [enddraw] and [endact] end drawing and lead into
 * RunDance. Most methods read _clickedPlate, so a tap must have set it before any scene switch
 * runs. The class also decides when to show the rate-app menu from PlayerPrefs counters, and
 * reports purchase timing to Unity Analytics.
 */
using System;
using System.Collections;
using System.IO;
using Beldero.Utils;
using MTK.Services.CrossPromotion;
using UnityEngine;
using UnityEngine.Analytics;
using VoxelBusters.NativePlugins;
using System.Collections.Generic;
using MTK;

//ключи в плейер префс
//"FirstRate" - первый показ рейтинга

public partial class GameController : MonoBehaviourSingleton<GameController>
{
    public GameObject galleryScene;
    public GameObject drawingScene;
    public GameObject playingScene;
    public GameObject chooseScene;
    public GameObject HomeButton;
    public GameObject back_button;
    public Camera uiCamera;
    public GameObject Rate_App_Menu;
    public GameObject Rate_App_Menu_Ios;
    public GameObject iPhoneXPos;

    /// <summary>
    /// Set when the clone reaches the anchor, and read and cleared by Update on the next frame to
    /// open the choose or drawing scene.
    /// </summary>
    private bool
        _canGetChoose;

    //Позиция и размер клонированного объекта
    private Vector3 _objPos;
    private Vector3 _objScale;
    /// <summary>
    /// Frame counter for the choose-scene idle animations; Update fires one every 160 frames, and
    /// ScaleRunCharBack resets it.
    /// </summary>
    private float _update;
    private ScrollRectMT _cashScrollView; 

    private Vector2 _limit;
    /// <summary>
    /// Z depth used while the clone moves, set on tap to 500 below the clone's own z so it renders
    /// apart from the gallery.
    /// </summary>
    private float _zPoz;
    /// <summary>
    /// Resting local position of the Home child, captured in Awake and restored when the [endact]
    /// flag leads into dancing.
    /// </summary>
    private Vector3 _tmpHomePos;
    private CircleCollider2D _canRec;
    private AudioSource _audioFon;
    private CustomScreen.StageSize _stageSize;
    private bool _checkPosContent;
    private float uiCameraHeight;
    private float uiCameraWidth;
    /// <summary>
    /// Alternates which choose-scene button gets the next idle animation: true plays the Krokodil
    /// clip, false plays the Kist clip.
    /// </summary>
    private bool _KrokOrKist = true;
    internal bool moveCharachter = true;
    /// <summary>
    /// Passed to RunChoose from Update; when true, the dance and drawing button intro animations
    /// are skipped.
    /// </summary>
    internal bool first = true;

    internal Vector3 _ancPos;
    internal GalleryPlateController _clickedPlate;
    internal bool _isMoveCloneObj;
    internal GameObject _moveAnchor;
    internal Vector3 zeroPosition;
    internal GameObject bubblesClone;
    internal Vector3 zeroScaleChClone;
    /// <summary>
    /// Cleared when a plate is tapped and set again once the choose or drawing scene is shown.
    /// </summary>
    internal bool _canEsc = true;
    internal BoxCollider2D cashWall;
    internal AudioClip _mainSound;

    /// <summary>
    /// Set by ShowRate, and checked by SuccessRateApp and RunDraw so a rate-success message only
    /// sends the user Home after the prompt was shown.
    /// </summary>
    internal bool _isShowRate;
    AnimBasic forManTest;


    private void Start()
    {
        // [toplay] = 0 marks the next RunDance as coming from the choose screen, which makes it
        // wait 1.5 s; the [endact] path sets it to 1.
        ScenarioPlayer.SetIntVar ("[toplay]", 0);        
        Application.targetFrameRate = 60;
        _stageSize.CalcStageSize ();

    }
    /// <summary>
    /// Посчет размеров uiCamera
    /// </summary>
    void CalcSizeUiCam()
    {
        var height = uiCamera.orthographicSize;
        var width = uiCamera.aspect;
        
        // orthographicSize is half the visible height, so the width is the half height times
        // aspect times two; e.g. size 5 with aspect 0.5 gives a height of 10 and a width of 5.
        uiCameraHeight = 2 * height;
        uiCameraWidth = height * width * 2;
    }

    /// <summary>
    /// При нажатии на кнопку Рисования из галереи
    /// </summary>
    public void RunDraw(bool ChseOrGal)
    {
        // drawScenario stays off during the fade and scene swap, and the inner callback turns it
        // back on 2.5 s later.
        _clickedPlate.CharacterOriginal.GetComponent<GalleryItemController>().drawScenario.SetActive(false);
        Fading.instance.BeginFade (1);
        CalcSizeUiCam ();

        // Fades out, swaps scenes 1.5 s later, then fades back in at the end of this callback.
        StartCoroutine (MgCoroutineHelper.WaitThenCallback (1.5f, delegate {

            // The gallery scale is read before the gallery is deactivated and used to rescale the
            // palette panels.
            var tempGalleryScale = galleryScene.transform.localScale;
            galleryScene.SetActive(false);
			_clickedPlate.CharacterOriginal.transform.localPosition = Vector2.zero;
            var ratioScreen = (float)Screen.width / (float)Screen.height;

            // Marks small screens for the scenario; e.g. 1080x2340 gives a ratio of about 0.46,
            // which is at or below 0.47, so [smallScreen] becomes 1.
            if (ratioScreen <= 0.47f || SysUtilsProxy.screenSize < 7.3f)
                ScenarioPlayer.SetIntVar("[smallScreen]", 1);
            else
                ScenarioPlayer.SetIntVar("[smallScreen]", 0);
            
            drawingScene.SetActive(true);
            _canEsc = true;

            var palette = drawingScene
                .FindChild("DrawingScene")
                .FindChild("Panel")
                .FindChild("Palette");

            SetBottomPanel(palette, "colors", tempGalleryScale);
            SetBottomPanel(palette, "Base", tempGalleryScale);
            SetBottomPanel(palette, "Eraser", tempGalleryScale);

            // Without the SetPosIphoneX instance, the Home button is shifted 30 units up;
            // subtracting -30 adds 30.
            if (SetPosIphoneX.Instance)
            {
            }
            else
            {
                HomeButton.FindChild("Home").transform.localPosition = new Vector3(HomeButton.FindChild("Home").transform.localPosition.x, 
                                                                                   HomeButton.FindChild("Home").transform.localPosition.y - (-30),
                                                                                   HomeButton.FindChild("Home").transform.localPosition.z);
            }

            chooseScene.SetActive(false);
            // Needs at least one Looker under the character; a second one is enabled as well when
            // present.
            _clickedPlate.CharacterOriginal.GetComponentsInChildren<Looker>()[0].enabled = true;

            if (_clickedPlate.CharacterOriginal.GetComponentsInChildren<Looker>().Length > 1)
                _clickedPlate.CharacterOriginal.GetComponentsInChildren<Looker>()[1].enabled = true;

            // After 2.5 s the gallery wall collider is released and the character appears, unless
            // the rate menu is up, because ShowRate keeps it hidden.
            StartCoroutine(MgCoroutineHelper.WaitThenCallback(2.5f, () => {
                cashWall.enabled = false;
                if (!_isShowRate)
                {
                    _clickedPlate.CharacterOriginal.SetActive(true);
                }
                _clickedPlate.CharacterOriginal.GetComponent<GalleryItemController>().drawScenario.SetActive(true);
            }));

            Fading.instance.BeginFade (-1);
        }));
    }

    /// <summary>
    /// Multiplies the child's scale by the gallery scale.
    /// </summary>
    void SetBottomPanel(GameObject parent, string childName, Vector3 coefScale)
    {
        // Scales the child component-wise by coefScale; e.g. child (1,1,1) with gallery
        // (0.8,0.8,1) becomes (0.8,0.8,1). Each call multiplies the current scale again, so
        // repeated calls compound.
        Vector3 temp = parent.FindChild(childName).transform.localScale;

        Vector3 newScale = parent.FindChild(childName).transform.localScale;
        temp.Set(newScale.x * coefScale.x, 
                 parent.FindChild(childName).transform.localScale.y * coefScale.y,
                 parent.FindChild(childName).transform.localScale.z * coefScale.z);          
        parent.FindChild(childName).transform.localScale = temp;
    }

    /// <summary>
    /// При нажатии на Choose
    /// </summary>
    public void RunChoose(bool first)
    {
        // The choose UI reads the current plate from this static before the delayed setup runs.
        ChooseUIController.currentPlateController = _clickedPlate;

        // After 0.5 s the choose scene is shown, its colliders are turned on and the bubbles clone
        // is built.
        StartCoroutine(MgCoroutineHelper.WaitThenCallback(0.5f, delegate
        {
            chooseScene.SetActive(true);
            _clickedPlate.CharacterClone.GetComponentInChildren<BoxCollider2D>().enabled = true;
            _canEsc = true;
            GameObject.Find("dance").GetComponent<BoxCollider2D>().enabled = true;
            GameObject.Find("drawing").GetComponent<BoxCollider2D>().enabled = true;
            back_button.SetActive(true);
            back_button.GetComponent<BoxCollider2D>().enabled = true;
            if (!first)
            {
                Anim.PlayWithSound(GameObject.Find("dance"), "2scrButton_IN", 1.0f, false, WrapMode.Default, 1.0f);
                Anim.PlayWithSound(GameObject.Find("drawing"), "2scrButton_IN", 1.0f, false, WrapMode.Default, 1.0f);
            }
            // The bubbles clone is parented under the gallery, and Update destroys it once the
            // choose scene is no longer active.
            bubblesClone = Instantiate(ChooseUIController.Instance.bubblesClones, galleryScene.transform);

            //Сдвиг на плиту выше
            bubblesClone.transform.position = new Vector3(_moveAnchor.transform.position.x, _moveAnchor.transform.position.y - 300, _moveAnchor.transform.position.z - 1000);

            // All vertex-colour parts of the clone are moved to layer 0 and given the colour of
            // the plate's Body/Body part.
            var newObject = bubblesClone.GetComponentsInChildren<SetVertexColor>();

            for (var i = 0; i < newObject.Length; i++)
            {
                newObject[i].gameObject.layer = 0;
            }

            var oldColor = _clickedPlate.playGameObj.FindChild("Body").transform.Find("Body").gameObject.GetComponent<SetVertexColor>();

            for (var i = 0; i < newObject.Length; i++)
            {
                newObject[i].color = oldColor.color;
            }

            // The iPhoneX layout repositions the bubbles and uses its own clip pair; in both
            // branches the looping clip starts once the intro clip's length has passed.
            if (SetPosIphoneX.Instance)
            {
                SetPosIphoneX.Instance.SetPosBubbles(bubblesClone.transform);
                var anim = Anim.PlayWithSound(bubblesClone, "Bubbles_iPhoneX", 1f);
                StartCoroutine(
                    MgCoroutineHelper.WaitThenCallback(anim.length, delegate
                    {
                        Anim.PlayWithSound(bubblesClone, "BubblesCickle_iPhoneX", 0.3f, false, WrapMode.Loop);
                    }));
            }
            else
            {
                var anim = Anim.PlayWithSound(bubblesClone, "Bubbles", 1f);
                StartCoroutine(
                    MgCoroutineHelper.WaitThenCallback(anim.length, delegate
                    {
                        Anim.PlayWithSound(bubblesClone, "BubblesCickle", 0.3f, false, WrapMode.Loop);
                    }));
            }
        }));
    }

    /// <summary>
    /// Нажатие кнопки Танца
    /// </summary>
    public void RunDance()
    {
        float toWait = 0f;

        // From the choose screen ([toplay] 0) the switch waits 1.5 s; after a drawing ([toplay] 1)
        // it happens at once.
        if(ScenarioPlayer.GetIntVar("[toplay]") == 0)
              toWait = 1.5f;
        else if (ScenarioPlayer.GetIntVar("[toplay]") == 1)
              toWait = 0f;
        
        
        StartCoroutine(MgCoroutineHelper.WaitThenCallback(toWait, delegate
        {
            galleryScene.SetActive(false);

            // A character with a negative local x is moved 3000 units right in world space before
            // its per-character correction.
            if (_clickedPlate.CharacterOriginal.transform.localPosition.x < 0)
            {
                _clickedPlate.CharacterOriginal.transform.Translate(new Vector3(3000,
                    0,
                    0), Space.World);
                
            }

            CorrectPosPers(_clickedPlate.CharacterOriginal.transform);
            
            
            HomeButton.SetActive(true);

            chooseScene.SetActive(false);
            playingScene.SetActive(true);
            _clickedPlate.CharacterOriginal.GetComponentInChildren<Caltavel_Info>().PlaySound(0);
            _clickedPlate.CharacterOriginal.GetComponentInChildren<Caltavel_Info>().PlayAnim(6);

            // After a drawing ([toplay] 1) the REC button collider is disabled.
            if (ScenarioPlayer.GetIntVar("[toplay]") == 1)
            {
                _canRec = playingScene.FindChild("DanceScene").FindChild("TopButtons").FindChild("REC_mode").FindChild("rec").GetComponent<CircleCollider2D>();
                _canRec.enabled = false;
            }

            StartCoroutine(MgCoroutineHelper.WaitThenCallback(0.3f, delegate
            {
                Anim.PlayWithSound(playingScene.GetComponentInChildren<DanceUIController>().radio, "Melody_button_show", 1f);
            }));
            // Same Looker rule as in RunDraw: the first is required, the second is optional.
            _clickedPlate.CharacterOriginal.GetComponentsInChildren<Looker>()[0].enabled = true;
            if (_clickedPlate.CharacterOriginal.GetComponentsInChildren<Looker>().Length > 1)
                _clickedPlate.CharacterOriginal.GetComponentsInChildren<Looker>()[1].enabled = true;
        }));
    }

    void CorrectPosPers(Transform persTransform)
    {
        // Picks a target from the GameObject name: five characters slide along x, RABBIT and
        // STREKOZA slide to y 151, and any other name is not moved.
        string persName = persTransform.gameObject.name;

        switch (persName)

        {

            case "BIK":
            {
                StartCoroutine(MovePers
                    (persTransform, 
                     new Vector3(96, persTransform.localPosition.y, persTransform.localPosition.z), 
                     true)
                );
                break;
            }
            case "LOSHADKA":
            {
                StartCoroutine(MovePers
                    (persTransform, 
                     new Vector3(101, persTransform.localPosition.y, persTransform.localPosition.z), 
                     true)
                );
                break;
            }
            case "CROCODILE":
            {
                StartCoroutine(MovePers
                    (persTransform, 
                     new Vector3(61, persTransform.localPosition.y, persTransform.localPosition.z), 
                     true)
                );
                break;
            }
            case "DOG":
            {
                StartCoroutine(MovePers
                    (persTransform, 
                     new Vector3(61, persTransform.localPosition.y, persTransform.localPosition.z), 
                     true)
                );
                break;
            }
            case "CHEREPAHA":
            {
                StartCoroutine(MovePers
                    (persTransform, 
                     new Vector3(51, persTransform.localPosition.y, persTransform.localPosition.z), 
                     true)
                );
                break;
            }
            case "RABBIT":
            {
                StartCoroutine(MovePers
                    (persTransform, 
                     new Vector3(
                         persTransform.localPosition.x, 
                         151, 
                         persTransform.localPosition.z), 
                         false)
                );
                break;
            }
            case "STREKOZA":
            {
                StartCoroutine(MovePers
                    (persTransform, 
                     new Vector3(
                         persTransform.localPosition.x,
                         151,
                         persTransform.localPosition.z),
                         false)
                );
                break;
            }
        }
    }

    IEnumerator
	MovePers(
		Transform persTransform, 
		Vector3 endPos, 
		bool XorY)
    {
		// Eases one axis toward endPos (x when XorY is true, y otherwise) and stops once that
		// coordinate is no longer below endCheckCoor - 1.
		var curPos = persTransform.localPosition;
        // Starts at 0, so when endCheckCoor - 1 is below 0 the loop body never runs.
        var curCheckCoor = 0f;
        var endCheckCoor = !XorY ? endPos.y : endPos.x;

        while (curCheckCoor <= endCheckCoor - 1)
        {
            // Each frame moves by the fraction Time.deltaTime of the remaining distance; at 60 fps
            // that is about 1.7 %, so the motion slows as it nears the target.
            curPos = Vector3.Lerp(curPos, endPos, Time.deltaTime);
            
            persTransform.localPosition = new Vector3(curPos.x,
                                                      curPos.y,
                                                      curPos.z);  
            
            // Only an increasing coordinate keeps the loop going; if the tracked value starts at
            // or above the threshold, the loop ends after one frame.
            curCheckCoor = !XorY ? curPos.y : curPos.x; 
            yield return null;
        }
    }

    void Awake()
    {
        
        // Message subscriptions made here are removed in OnDestroy.
        Messenger.AddListener("mg_pgSuccess", SuccessRateApp);
        Messenger.AddListener ("Rate_App_Close", RateAppClose);

        Messenger.AddListener<string, GameObject>("mg_iapUnlockProductComplete", PurchaseAnalytics);

        _moveAnchor = GameObject.Find("MoveAnchor");

        // The anchor position is read once here and used as the flight target in
        // ScaleRunCharForward.
        _ancPos = _moveAnchor.transform.position;
        cashWall = GameObject.Find("CanvasGalleryScene").FindChild("Wall").GetComponent<BoxCollider2D>();

        _limit = new Vector2(10, 10);
        _cashScrollView = GalleryController.Instance.scrollView.GetComponent<ScrollRectMT>();

        // The button is activated only long enough to capture the Home child's local position,
        // then hidden again.
        HomeButton.SetActive(true);
        _tmpHomePos = HomeButton.FindChild("Home").transform.localPosition;
        HomeButton.SetActive(false);

        // The background audio source is looked up one second after Awake; the [enddraw] branch of
        // Update stops it, so that branch depends on this lookup having happened.
        StartCoroutine(MgCoroutineHelper.WaitThenCallback(1f, delegate {
            _audioFon = GameObject.Find ("_fvtAuto_audioFon").GetComponent<AudioSource> (); 
			_mainSound = _audioFon.clip;
        }));
    }

    #region Update

    internal void ScaleRunCharForward()
    {
        if (_isMoveCloneObj)
        {
            // Vector2.Lerp drops z, so _objPos has z = 0 and the depth comes from _zPoz instead.
            // The clone covers 14 % of the remaining distance per frame; from x = -400 toward an
            // anchor at x = 0 it gets within 5 units after about 29 frames.
            _objPos = Vector2.Lerp(_objPos, _ancPos, 0.14f);

            _clickedPlate.CharacterClone.transform.position = new Vector3(_objPos.x,
                _objPos.y,
                _zPoz);

            var objSize = CustomScreen.GetBounds(_clickedPlate.CharacterClone.transform);

            // The clone grows toward unit scale only while its bounds are at most 770 in both x
            // and y, so large characters keep their size.
            if(objSize.size.x <= 770)
                if( CustomScreen.GetBounds(_clickedPlate.CharacterClone.transform).size.y <= 770)
                {
                    _objScale = Vector3.Lerp(_objScale, Vector3.one, 0.05f);
                    _clickedPlate.CharacterClone.transform.localScale = _objScale;        
                }
            

            // Arrival is judged by x lying within 5 units of zero. The clone is then pushed 700
            // further along negative z, and _canGetChoose hands control to Update.
            if (_objPos.x >= -5f && _objPos.x <= 5f)
            {
                _clickedPlate.CharacterClone.transform.position = new Vector3(_objPos.x, _objPos.y, _zPoz - 700);

                _isMoveCloneObj = false;
                _canGetChoose = true;
            }
        }
    }

    internal void ScaleRunCharBack()
    {
        if (_isMoveCloneObj)
        {
            // Moves back toward the position recorded on tap at 20 % of the remaining distance per
            // frame, and shrinks toward the recorded scale at 5 %.
            _objPos = Vector2.Lerp(_objPos, zeroPosition, 0.2f);
            _clickedPlate.CharacterClone.transform.position = new Vector3(_objPos.x,
                                                                          _objPos.y,
                                                                          _zPoz);

            _objScale = Vector3.Lerp(_objScale, zeroScaleChClone, 0.05f);
            _clickedPlate.CharacterClone.transform.localScale = _objScale;

            // Within 5 units of the recorded x the return ends: moveCharachter flips back to true
            // and the size preset is applied.
            if (_objPos.x >= zeroPosition.x - 5f && _objPos.x <= zeroPosition.x + 5f)
            {

                _isMoveCloneObj = false;
                moveCharachter = true;
                CorrectionPosition();

                // After 0.5 s the gallery becomes interactive again: bubbles play, the
                // start-screen coroutine restarts, the wall is released and scrolling is
                // re-enabled.
                StartCoroutine(MgCoroutineHelper.WaitThenCallback(0.5f, delegate
                {
                    _clickedPlate.PlayBubbles();
                    Caltavel_StartScrn.Instance.goCoroutine = true;
                    Caltavel_StartScrn.Instance.StartCaltavelStrtScnCoroutine();
                    cashWall.enabled = false;
                    _cashScrollView.EnableDrag();

                    _update = 0;
                }));
            }
        }
    }
    /// <summary>
    /// Runs on the mg_pgSuccess message and sends the user Home through the controller of whichever
    /// scene is active.
    /// </summary>
    void SuccessRateApp()
    {
        if (_isShowRate)
        {
            if (drawingScene.activeSelf)
            {
                DrawingUIController.Instance.Home();
            }

            else
            {
                DanceUIController.Instance.Home();
            }
        }

    }

    /// <summary>
    /// Runs on Rate_App_Close and, unlike SuccessRateApp, goes Home without checking _isShowRate.
    /// </summary>
    void RateAppClose()
    {
        if (drawingScene.activeSelf)
        {
            DrawingUIController.Instance.Home();
        }

        else
        {
            DanceUIController.Instance.Home();
        }
    }


    /// <summary>
    /// Moves the back button and the active scene's controls to layer 0.
    /// </summary>
    void SetLayerDefalt() //изменяет слои у кнопок
    {
        if (playingScene.activeSelf)
        {
            GameObject back = HomeButton.transform.GetChild(0).gameObject;

            back.layer = 0;

            GameObject radio = playingScene.GetComponentInChildren<Caltavel_Buttons_Anim>().gameObject;

            if (radio != null)
            {
                Transform[] all = radio.GetComponentsInChildren<Transform>();

                foreach (Transform obj in all) {
                    obj.gameObject.layer = 0;
                }
            }

        } else if (drawingScene.activeSelf)
        {
            GameObject back = HomeButton.transform.GetChild(0).gameObject;
            back.layer = 0;
            
            Transform[] all = drawingScene.GetComponentsInChildren<Transform>();
            
            foreach (Transform obj in all) {
                obj.gameObject.layer = 0;
            }
            
        }

        // When no drawScenario is running and the TopPanel animation is still playing, the back
        // button and all drawing panel children are hidden.
        bool isPlayng = drawingScene.transform.GetChild(0).Find("TopPanel").gameObject.GetComponent<Animation>().isPlaying;
        
        if (!_clickedPlate.CharacterOriginal.GetComponent<GalleryItemController>().drawScenario.activeSelf)
        {
            if (isPlayng)
            {
                HomeButton.transform.GetChild(0).gameObject.SetActive(false);

                for (int i = 0; i < drawingScene.transform.GetChild(0).childCount; i++)
                {
                    drawingScene.transform.GetChild(0).GetChild(i).gameObject.SetActive(false);
                }
            }
        }
    }

    internal void ShowRate()
    {
        // In drawing, the character and the drawing controllers are switched off, and the main
        // camera is reset to z -1000 with orthographic size 1120 for the menu.
        if (drawingScene.activeSelf)
        {
            _clickedPlate.CharacterOriginal.SetActive(false);
            drawingScene.GetComponentInChildren<DrawingUIController>().enabled = false;
            Camera.main.GetComponentInChildren<DrawableHintAnimator>().enabled = false;
            Camera.main.GetComponent<Caltavel_SuperCamera>().enabled = false;
            Camera.main.GetComponent<Transform>().localPosition = new Vector3(0, 0, -1000);
            Camera.main.orthographicSize = 1120;
        }

        SetLayerDefalt();

        GameObject UIContainer = GameObject.Find("UIContainer");

        var temp = Instantiate(Rate_App_Menu);
        
        // Except for RateType 3, the menu is parented under UIContainer, placed 15 units in front
        // of the main camera, flattened to local z 0 and scaled to (1,1,0.1).
        if (PlayerPrefs.GetInt("RateType") != 3)
        {
            temp.transform.parent = UIContainer.transform;

            temp.transform.position = Camera.main.transform.position + Vector3.forward * 15;

            var pos = temp.transform.localPosition;

            if (drawingScene.activeSelf)
            {
                temp.transform.localPosition = new Vector3(pos.x, pos.y, 0);
            } else if (!_clickedPlate.CharacterOriginal.GetComponent<GalleryItemController>().drawScenario.activeSelf)
            {
                temp.transform.localPosition = new Vector3(pos.x, pos.y, 0);
            }

            var scale = temp.transform.localScale;

            scale = Vector3.one;
            scale.z = 0.1f;
            temp.transform.localScale = scale;
        }

        // Showing the prompt resets both view counters, so RepeteShow starts counting again from
        // zero.
        PlayerPrefs.SetInt("Chancer", 0);
        PlayerPrefs.SetInt("ChancerTwo", 0);
        
        _isShowRate = true;
        // RateType 3 goes straight on as a success, which sends the user Home.
        if(PlayerPrefs.GetInt("RateType") == 3)
            SuccessRateApp();
    }

    internal bool CheckShowRate()
    {
        bool res = false;

        // The review button is allowed only while its mtk_ PlayerPrefs flag is missing or at most
        // 0 and the review proxy allows a request.
        string key = "mtk_" + typeof(ReviewButton).Name;
        bool canShowButton = (!PlayerPrefs.HasKey(key) || PlayerPrefs.GetInt(key) <= 0) && ReviewRequestProxy.CanRequestReview();

        // [showRate] is read and reset to 0 before any early return, so each value is used by one
        // check only.
        int intVar = ScenarioPlayer.GetIntVar ("[showRate]");
        ScenarioPlayer.SetIntVar ("[showRate]", 0);
        if (!canShowButton)
        {
            return res = false;
        }

        int firstRate = PlayerPrefs.GetInt("FirstRate");

        // FirstRate counts down once per call and only its last step shows the prompt; e.g. 3
        // becomes 2 (false), 2 becomes 1 (false), and 1 becomes 0 (true).
        if (firstRate > 0)
        {
            if (firstRate - 1 == 0)
            {
                PlayerPrefs.SetInt("FirstRate", 0);
                return res = true;
            }
            else
            {
                PlayerPrefs.SetInt("FirstRate", firstRate - 1);
                return res = false;
            }
        }

        // [showRate] 1 uses the Chancer counter against ViewRate; any other value uses ChancerTwo
        // against ViewRateNotDraw.
        if (intVar == 1)
        {
            res = RepeteShow("Chancer", "ViewRate");
        }
        else
        {
            res = RepeteShow("ChancerTwo", "ViewRateNotDraw");
        }

        return res;
    }

    /// <summary>
    /// Adds one to the counter key, starting at 1 when the key is missing, and returns true once it
    /// reaches the threshold key. A missing threshold reads as 0, so any count passes.
    /// </summary>
    bool RepeteShow(string increment, string condition)
    {
        if (PlayerPrefs.HasKey(increment))
        {
            PlayerPrefs.SetInt(increment, PlayerPrefs.GetInt(increment) + 1);
        }
        else
        {
            PlayerPrefs.SetInt(increment, 1);
        }

        if (PlayerPrefs.GetInt(increment) >= PlayerPrefs.GetInt(condition))
        {
            return true;
        }

        return false;
    }

    internal void CorrectionPosition()
    {
        // Size presets are chosen by letters in the plate name; a name holding several of S, M and
        // B runs each matching call in that order.
        if (_clickedPlate.name.Contains("S"))
            _clickedPlate.CharacterClone.GetComponent<GalleryItemController>().SetS();

        if (_clickedPlate.name.Contains("M"))
            _clickedPlate.CharacterClone.GetComponent<GalleryItemController>().SetM();

        if (_clickedPlate.name.Contains("B"))
            _clickedPlate.CharacterClone.GetComponent<GalleryItemController>().SetB();
        
    }

    /// <summary>
    /// Poses the object at the first frame of the clip by enabling it at time 0, sampling once, and
    /// disabling it again so it does not play on.
    /// </summary>
    public void SampleAnimation (Animation anim, string clipName) 
    {
        anim[clipName].time = 0;
        anim[clipName].enabled = true;
        anim.Sample();
        anim[clipName].enabled = false;
    }

    internal void KostulForBigPerses()
    {

        // Only DOG, SLON and CROCODILE are shrunk, by 0.75 on x and y. Each call compounds, so two
        // calls turn 1 into 0.5625.
        string persName = _clickedPlate.CharacterOriginal.name;

        if (persName == "DOG" || 
			persName == "SLON" || 
			persName == "CROCODILE") 
		{

			Caltavel_Info info = 
				_clickedPlate
					.CharacterOriginal
					.GetComponentInChildren<Caltavel_Info> ();

            info.gameObject.transform.localScale = 
				new Vector3 (info.gameObject.transform.localScale.x * 0.75f, 
				             info.gameObject.transform.localScale.y * 0.75f, 
							info.gameObject.transform.localScale.z);
        }
    }

    void BlockShowAddsWhenSwipe()
    {
        // A press on an object containing OpenUIViewPromo starts tracking the pointer.
        if(InputMT.GetMouseButtonDown(0))
        {
            var res = CustomScreen.GetClickObj2D();

            if (!res)
                return;

            if(!res.GetComponentInChildren<OpenUIViewPromo>())
            {
                return;                
            }

            _checkPosContent = true;
        }   

        if(_checkPosContent)
        {
            // While tracking, vertical movement of more than 20 units from the press position
            // saved by GalleryController counts as a swipe: promo touches are locked and tracking
            // stops.
            if(GalleryController.Instance._saveMousePos.y >= CustomScreen.GetMousePos().y - 20 && 
               GalleryController.Instance._saveMousePos.y <= CustomScreen.GetMousePos().y + 20) 
            {   
                
            }
            else
            {
                OpenUIViewPromo.lockPromoTouches = true;
                _checkPosContent = false;      
            }   
        }   
    }


   private void
	PurchaseAnalytics(
		string emptyStr, 
		GameObject emptyGM)
    {
        var date = DateTime.Now;
		// DateTime.Parse throws if the stored first-launch string cannot be parsed, and then no
		// event is sent.
		var periodAmount = DateTime.Parse (PlayerPrefs.GetString ("Total_FirstLaunchTime") );
        var timeGroup = string.Empty;

        // Groups use the Days and Hours components of the elapsed span; e.g. 3 hours elapsed gives
        // Days 0 and Hours 3, which falls in "1-5 hour".
        if (PlayerPrefs.GetInt ("isFirstZapusk") == 0) {
            if ((date - periodAmount).Days <= 1) {
                if ((date - periodAmount).Hours <= 1)
                    timeGroup = "0-1 hour";
                else if ((date - periodAmount).Hours <= 5)
                    timeGroup = "1-5 hour";
                else if ((date - periodAmount).Hours <= 10)
                    timeGroup = "5-10 hour";
                else if ((DateTime.Now - periodAmount).Hours <= 23)
                    timeGroup = "10-23 hour";
            } else if ((date - periodAmount).Days <= 3) {
                timeGroup = "2-3 days";
            } else if ((date - periodAmount).Days <= 7) {
                timeGroup = "3-7 days";
            } else if ((date - periodAmount).Days <= 10) {
                timeGroup = "7-10 days";
            } else if ((date - periodAmount).Days <= 15) {
                timeGroup = "10-15 days";
            } else if ((date - periodAmount).Days <= 30) {
                timeGroup = "15-30 days";
            } else if ((date - periodAmount).Days >= 30) {
                timeGroup = "30+ days";
            }
            
            Analytics.CustomEvent(
                "purchaseTime",
                new Dictionary<string, object> {
                {"TimeGroup", timeGroup}
            }
                );
            
        }

        if (PlayerPrefs.GetInt("isFirstZapusk") == 1) {
            // The first hour is told by total minutes, then by total hours.
            if ((date - periodAmount).TotalMinutes <= 60) {
                // Inside the first hour the Minutes component picks the group; e.g. 25 minutes
                // gives "10-30 Minutes".
                if ((date - periodAmount).Minutes <= 10) {
                    timeGroup = "0-10 Minutes";
                } else if ((date - periodAmount).Minutes <= 30) {
                    timeGroup = "10-30 Minutes";
                } else if ((date - periodAmount).Minutes <= 60) {
                    timeGroup = "30-60 Minutes";
                }
                
            } else if ((date - periodAmount).TotalHours <= 2) {
                timeGroup = "1-2 Hours";
            } else if ((date - periodAmount).TotalHours <= 4) {
                timeGroup = "2-4 Hours";
            }
            
            
            Analytics.CustomEvent(
                "1_purchaseTime",
                new Dictionary<string, object> {
                {"TimeGroup", timeGroup}
            }
                );
            
        }
    }

   private void
	Update()
    {
        // A screen ratio at or below 0.47 turns on the iPhoneXPos object.
        var ratioScreen = (float)Screen.width / (float)Screen.height;

        if (ratioScreen <= 0.47f && iPhoneXPos.activeSelf == false)
            iPhoneXPos.SetActive (true);

        if(chooseScene.activeSelf)
        {
            _update++;

            // Every 160 frames on the choose screen, one of the two buttons plays its idle clip,
            // alternating between them.
            if(_update == 160)
            {
                if (_KrokOrKist)
                {
                    Anim.PlayWithSound (chooseScene
                        .FindChild ("buttons")
                        .FindChild ("dance")
                        .FindChild ("Krokodil_Pers_Control")
                        .FindChild ("Krokodil_Pers"), "Krokodil");
                    _update = 0;
                    _KrokOrKist = false; 
                } else if (!_KrokOrKist)
                {
                    Anim.PlayWithSound (chooseScene
                        .FindChild ("buttons")
                        .FindChild ("drawing")
                        .FindChild ("Kist"), "Kist");
                    _update = 0;
                    _KrokOrKist = true;
                }
            }
        }  
        
        if(_canGetChoose)
        {
            // A saved-texture folder named after the clone means the character was drawn before,
            // so the choose screen opens; otherwise drawing starts directly.
            if(Directory.Exists(Application.persistentDataPath + "/SavedTextures/BelderoMiniDancing/Characters/"+_clickedPlate.CharacterClone.name))
            {
                _canGetChoose = false;
                drawingScene.SetActive(false);
                HomeButton.SetActive(false);
                RunChoose (first);
            }
            else
            {
                _canGetChoose = false;
                RunDraw(false);
            }
        }

        // Each frame runs exactly one of the two movers; both do nothing unless _isMoveCloneObj is
        // set.
        if(moveCharachter)
            ScaleRunCharForward();
        else
            ScaleRunCharBack();
        
        // The end of drawing stops the background audio, plays the panel exit animations and swaps
        // drawScenario for actScenario. The flag is cleared so this runs once.
        if (ScenarioPlayer.GetBoolVar("[enddraw]"))
        {
            _audioFon.Stop();
            ScenarioPlayer.SetBoolVar("[enddraw]", false);

            HomeButton.SetActive(true);
            Anim.PlayWithSound(GameObject.Find("TopPanel"), "TopPanel_out", 0.3f);
            Anim.PlayWithSound(GameObject.Find("Palette"), "BottomPanel_OUT", 0.25f);


            _clickedPlate.CharacterOriginal.GetComponent<GalleryItemController>().actScenario.SetActive(true);
            _clickedPlate.CharacterOriginal.GetComponent<GalleryItemController>().drawScenario.SetActive(false);
        }

        // An [endact] flag switches to dancing unless Home was pressed in drawing; either way the
        // flag is reset to 0.
        if (ScenarioPlayer.GetIntVar("[endact]") == 1) {
            if (!DrawingUIController.Instance.isClickHomeButt) {
                drawingScene.SetActive (false);
                HomeButton.SetActive (true);
                if (!SetPosIphoneX.Instance)
                {
                    HomeButton.FindChild("Home").transform.localPosition = _tmpHomePos;
                }
                // [toplay] = 1 makes RunDance switch at once and disable the REC button.
                ScenarioPlayer.SetIntVar ("[toplay]", 1);
               
                var audioFonDraw = GameObject.Find("Main Camera").GetComponentInChildren<AudioSource>();

                if(audioFonDraw != null) 
                {
                    audioFonDraw.Stop();
                }

                RunDance ();
                _clickedPlate.CharacterOriginal.GetComponentInChildren<Caltavel_Info> ().PlayAnim (6);
            }
            ScenarioPlayer.SetIntVar ("[endact]", 0);
        }

        if (bubblesClone && !chooseScene.activeSelf) {
            Destroy (bubblesClone);
        }

        // Swipe tracking runs before the release check, which clears it on release.
        BlockShowAddsWhenSwipe();
        if(InputMT.GetMouseButtonUp(0))
        {
            var res = CustomScreen.GetClickObj2D();

            // Returning here ends Update, which is safe because this is the last block.
            if (!res)
                return;

            _checkPosContent = false; 
            // A release within 20 units of the press position on both axes counts as a tap; a
            // release farther away unlocks promo touches again.
            if(GalleryController.Instance._saveMousePos.x >= CustomScreen.GetMousePos().x - 20 &&
               GalleryController.Instance._saveMousePos.x <= CustomScreen.GetMousePos().x + 20
               && GalleryController.Instance._saveMousePos.y >= CustomScreen.GetMousePos().y - 20 && 
               GalleryController.Instance._saveMousePos.y <= CustomScreen.GetMousePos().y + 20)
            {
                // Only gallery items that carry a plate controller react to a tap.
                if(!res.GetComponentInChildren<GalleryItemController>())
                {
                    return;
                }

                if(res && res.GetComponent<GalleryPlateController>())
                {
                    cashWall.enabled = true;
                    _cashScrollView.DisableDrag();
                    
                    _clickedPlate = res.GetComponent<GalleryPlateController>();

                    GalleryController.Instance.CatchPlateOnScreen(res.gameObject, _clickedPlate.CharacterOriginal.name);
                    Analytics.CustomEvent(
                        "CountPers",
                        new Dictionary<string, object> {
                            {_clickedPlate.CharacterOriginal.name, "Picked"}
                        });
                    // The clone's current position and scale are stored as the return target and
                    // as the start values of the flight.
                    zeroPosition = _clickedPlate.CharacterClone.transform.position;
                    zeroScaleChClone = _clickedPlate.CharacterClone.transform.localScale;

                    _objPos = _clickedPlate.CharacterClone.transform.position;
                    _objScale = _clickedPlate.CharacterClone.transform.localScale;

                    Caltavel_StartScrn.Instance.goCoroutine = false;

                    Caltavel_StartScrn.Instance.StopCaltavelStrtScnCoroutine();

                    Animation[] animComponents = res.GetComponentsInChildren<Animation>();

                    foreach (Animation anim in animComponents)
                    {
                        anim.Stop();
                    }

                    // The clone is posed at the first frame of its gallery animation after all its
                    // animations are stopped.
                    SampleAnimation(_clickedPlate.CharacterClone.GetComponent<GalleryItemController>().objectForPlay.GetComponent<Animation>(),
                                    _clickedPlate.CharacterClone.GetComponent<GalleryItemController>().animationInGallery.name);

                    playingScene.GetComponentInChildren<DanceUIController>(true).currAndrew_infoPers = _clickedPlate.CharacterOriginal.GetComponentInChildren<Caltavel_Info>();

                    // Movement starts 0.2 s after the tap, together with the plate's opening
                    // animation.
                    StartCoroutine(MgCoroutineHelper.WaitThenCallback(0.2f, delegate
                    {
                        _isMoveCloneObj = true;

						forManTest = 
							Anim.PlayWithSound 
							(_clickedPlate.playGameObj, 
                                      _clickedPlate.openGameAnimation.name, 
							 0.65f);
                    }));

                    _canGetChoose = false;

                    _zPoz = _clickedPlate.CharacterClone.transform.position.z - 500;

                    _canEsc = false;
                }
            }
            else
            {
                OpenUIViewPromo.lockPromoTouches = false;
            }
        } 
    }
    #endregion

    void OnDestroy ()
    {
        // Each listener is removed only when the Messenger table still holds its event key, and
        // the stored NameOfPers key is then deleted.
        if (Messenger.eventTable.ContainsKey("mg_pgSuccess"))
        {
            Messenger.RemoveListener("mg_pgSuccess", SuccessRateApp);
        }

        if (Messenger.eventTable.ContainsKey("mg_iapUnlockProductComplete"))
        {
            Messenger.RemoveListener<string, GameObject>("mg_iapUnlockProductComplete", PurchaseAnalytics);
        }

        if (Messenger.eventTable.ContainsKey("Rate_App_Close"))
        {
            Messenger.RemoveListener("Rate_App_Close", RateAppClose);
        }

        if (PlayerPrefs.HasKey("NameOfPers"))
            PlayerPrefs.DeleteKey("NameOfPers");
    }

}
