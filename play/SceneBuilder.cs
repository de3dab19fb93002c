// The engine's part: builds scene 2 from the named objects that the scripts look up, with blank placeholder art
// (clips and sounds are names and lengths only), and wires the inspector fields as the scene would.
using System;
using System.Collections.Generic;
using System.Linq;
using MTK.Services.CrossPromotion;
using UnityEngine;

/// <summary>
/// Every object is created by name because other code finds it by name: Player.Find splits "A/B"
/// once, so "Characters/DOG" finds the Characters root and then its DOG child. Start registers
/// Build as the builder for scene SceneIndex and loads that scene.
/// </summary>
public static class SceneBuilder
{
    /// <summary>
    /// Start uses this index both to register the builder and to load the scene, so the two always
    /// match.
    /// </summary>
    public const int SceneIndex = 2;
    /// <summary>
    /// BuildCharacter creates one object per name under "Characters", in this order, so the names
    /// are also the first path segment under that root.
    /// </summary>
    public static readonly string[] Characters = { "BIK", "DOG", "CROCODILE", "RABBIT", "LOSHADKA", "CHEREPAHA", "STREKOZA", "SLON", "ZHIRAF", "PINGVIN", "KOT", "EZHIK" };
    /// <summary>
    /// PB_0 takes index 0, and template i takes index (i + 1) % 4. For example, template 0 gets
    /// index 1 and template 3 wraps back to index 0.
    /// </summary>
    static readonly Color[] plateColors = { new Color(1, 0.6f, 0.2f), new Color(0.3f, 0.7f, 1), new Color(0.5f, 0.9f, 0.3f), new Color(0.9f, 0.4f, 0.8f) };
    /// <summary>
    /// These names label the palette buttons under "colors" and the segments under random/Segments.
    /// BuildDrawing pairs them by index with its values array, so "red" gets (1, 0, 0).
    /// </summary>
    static readonly string[] paletteColors = { "red", "green", "blue", "yellow" };

    /// <summary>Clears the engine, registers the scene and the resources, and loads the scene.</summary>
    public static void Start(string persistentDataPath, Action savedPrefs = null)
    {
        // savedPrefs runs after the reset and before the scene is built, so values it writes, such
        // as PromoPosition, are already there when BuildGallery reads them.
        Engine.Reset();
        savedPrefs?.Invoke();
        Application.persistentDataPath = persistentDataPath;
        // BuildMusic loads "Sounds/main" by this path, and Caltavel_StartScrn.Start builds the
        // same path from soundName "main", so the registration has to happen before LoadScene.
        Resources.Register("Sounds/main", Sound("main", 16));
        Engine.RegisterScene(SceneIndex, Build);
        Engine.LoadScene(SceneIndex);
    }

    #region helpers
    /// <summary>
    /// With rect set, the object gets a RectTransform, which Rect's cast requires. SetParent with
    /// false is followed by setting localPosition, so x, y and z are always relative to the parent.
    /// </summary>
    static GameObject Obj(string name, GameObject parent, float x = 0, float y = 0, float z = 0, bool active = true, bool rect = false)
    {
        var go = rect ? new GameObject(name, typeof(RectTransform)) : new GameObject(name);
        if (parent != null) go.transform.SetParent(parent.transform, false);
        go.transform.localPosition = new Vector3(x, y, z);
        go.SetActive(active);
        return go;
    }

    /// <summary>
    /// setup runs straight after AddComponent, before anything else touches the component, so each
    /// lambda below sets inspector fields right away.
    /// </summary>
    static T Add<T>(GameObject go, Action<T> setup = null) where T : Component
    {
        T c = go.AddComponent<T>();
        setup?.Invoke(c);
        return c;
    }

    /// <summary>
    /// An existing Animation is reused, so repeated calls append clips. The first clip becomes the
    /// default only when no default is set yet.
    /// </summary>
    static Animation Anim(GameObject go, params (string name, float length)[] clips)
    {
        var anim = go.GetComponent<Animation>() ?? go.AddComponent<Animation>();
        foreach (var (name, length) in clips) anim.clips.Add(Clip(name, length));
        if (anim.clip == null && anim.clips.Count > 0) anim.clip = anim.clips[0];
        return anim;
    }

    static AnimationClip Clip(string name, float length) => new AnimationClip { name = name, length = length };
    static AudioClip Sound(string name, float length) => new AudioClip { name = name, length = length };

    /// <summary>
    /// A disabled box, as on characters and the Wall, keeps its size but is switched off.
    /// Player.ScreenPoint aims taps at this collider's offset.
    /// </summary>
    static BoxCollider2D Box(GameObject go, float w, float h, bool enabled = true)
    {
        var box = go.AddComponent<BoxCollider2D>();
        box.size = new Vector2(w, h);
        box.enabled = enabled;
        return box;
    }

    /// <summary>
    /// Throws InvalidCastException unless the object was created with rect: true.
    /// </summary>
    static RectTransform Rect(GameObject go, float w, float h)
    {
        var rt = (RectTransform)go.transform;
        rt.sizeDelta = new Vector2(w, h);
        return rt;
    }

    static SetVertexColor Tint(GameObject go, Color c) => Add<SetVertexColor>(go, v => v.color = c);
    #endregion

    static void Build()
    {
        // Objects under this inactive root are inactive in the hierarchy even when created active,
        // so every template parked here stays out of play.
        var prefabs = Obj("Prefabs", null, active: false);

        // Cameras and the background music (kept across loads by Caltavel_StartScrn).
        var mainCamera = Obj("Main Camera", null, 0, 0, -1000);
        mainCamera.tag = "MainCamera";
        // A size of 960 is half of the 1920-unit canvas height, so one camera view spans the
        // 1080×1920 layout.
        Add<Camera>(mainCamera, c => c.orthographicSize = 960);
        Add<MyAudioModeButton>(mainCamera);
        Add<Caltavel_SuperCamera>(mainCamera);
        Add<DrawableHintAnimator>(Obj("HintAnimator", mainCamera));
        var uiCamera = Obj("UICamera", null, 0, 0, -2000);
        // Player.ScreenPoint looks up the tap camera by this tag, so every tap and drag is
        // converted through this camera.
        uiCamera.tag = "UICamera";
        var uiCam = Add<Camera>(uiCamera, c => c.orthographicSize = 960);
        BuildMusic();

        Obj("MoveAnchor", null, 0, 150, -500);
        Obj("UIContainer", null, 0, 0, -800);
        var cas = Obj("ContourAnalyzisSettings", null, active: false);
        Add<ContourAnalyzisSettings>(cas);

        // Characters, under charactersRootPath.
        var characters = Obj("Characters", null);
        for (int i = 0; i < Characters.Length; i++) BuildCharacter(characters, Characters[i], i);

        var gallery = BuildGallery(prefabs, characters);
        var choose = BuildChoose(prefabs);
        var drawing = BuildDrawing(cas);
        var playing = BuildDance();
        // A single Home object carries both a DrawingButton and a DanceButton and is given to both
        // screens' controllers.
        var home = Obj("HomeButton", null, 0, 0, -300);
        var homeIcon = Obj("Home", home, -440, 860);
        Box(homeIcon, 120, 120);
        Add<DrawingButton>(homeIcon, b => b.btnType = ButtonType.home);
        Add<DanceButton>(homeIcon, b => b.btnType = DanceButtonType.home);
        drawing.GetComponent<DrawingUIController>().home = homeIcon;
        // DanceUIController sits on DanceScene inside the inactive PlayingScene, so the search
        // must include inactive children. DrawingUIController is on the Drawing root itself, so a
        // plain GetComponent finds it.
        playing.GetComponentInChildren<DanceUIController>(true).home = homeIcon;

        var iPhoneX = Obj("iPhoneXPos", null, active: false);
        Add<SetPosIphoneX>(iPhoneX);

        // The same menu object is assigned to both Rate_App_Menu and Rate_App_Menu_Ios.
        var rate = Obj("Rate_App_Menu", prefabs);
        var close = Obj("close", rate, 300, 400, -10);
        Box(close, 120, 120);
        Add<RateViewCloseButton>(close);

        var controller = Obj("GameController", null);
        Add<MouseEmulator>(controller);
        Add<GameController>(controller, g =>
        {
            g.galleryScene = gallery;
            g.drawingScene = drawing;
            g.playingScene = playing;
            g.chooseScene = choose;
            g.HomeButton = home;
            // This finds the child named "back_button" that BuildChoose creates.
            g.back_button = choose.FindChild("back_button");
            g.uiCamera = uiCam;
            g.Rate_App_Menu = rate;
            g.Rate_App_Menu_Ios = rate;
            g.iPhoneXPos = iPhoneX;
        });
    }

    static void BuildMusic()
    {
        // Caltavel_StartScrn documents that DanceOnMainScreen looks this object up by this exact
        // name.
        var music = Obj("_fvtAuto_audioFon", null);
        // The clip is already set here, so Caltavel_StartScrn.Start skips its own Resources lookup
        // and only calls Play.
        var source = Add<AudioSource>(music, s => { s.clip = Resources.Load<AudioClip>("Sounds/main"); s.loop = true; s.playOnAwake = true; });
        Add<Caltavel_StartScrn>(music, s => { s.bckg = source; s.bckgInfo = new Caltavel_StartScrn.BckgInfo { soundName = "main" }; });
    }

    static void BuildCharacter(GameObject root, string name, int index)
    {
        // The originals wait off screen, to the left, until a plate is tapped.
        var character = Obj(name, root, -3000);
        Box(character, 400, 500, false);
        var body = Obj("Body", character);
        var play = Obj("Anim", body);
        var clips = new List<(string, float)> { ("Gallery_" + name, 2f) };
        for (int i = 0; i < 7; i++) clips.Add(("Dance_" + i, 2f));
        Anim(play, clips.ToArray());
        // The Looker component starts disabled.
        Add<Looker>(Obj("Eyes", body), l => l.enabled = false);

        var draw = Obj("DrawScenario", character, active: false);
        Add<ScenarioPlayer>(draw);
        for (int i = 0; i < 3; i++)
        {
            // Places three 150-unit targets at x = -200, 0 and 200, slightly in front at z = -10.
            var shape = Obj("Shape_" + (i + 1), draw, -200 + 200 * i, 0, -10);
            Box(shape, 150, 150);
            Add<ContourDrawable>(shape);
        }
        var act = Obj("ActScenario", character, active: false);
        Add<ScenarioPlayer>(act, s => s.isAct = true);

        var dance = Obj("Dance", character);
        // Caltavel_Info.FindData takes the AudioSource beside it when _sound is empty, and it
        // finds DataForDance with GetComponentInParent, which reaches the one on the character.
        Add<AudioSource>(dance);
        var info = Add<Caltavel_Info>(dance);
        info.sounds = new[] { Sound("melody_1", 8), Sound("melody_2", 8), Sound("melody_3", 8) };
        Add<DanceMechanism>(dance);

        Add<GalleryItemController>(character, g =>
        {
            g.objectForPlay = play;
            g.animationInGallery = play.GetComponent<Animation>().clips[0];
            g.drawScenario = draw;
            g.actScenario = act;
        });
        // The same seven-element array is shared by all three speed fields, so a change to one is
        // seen through the others. Every dance plays at speed 1 for each melody.
        var speeds = Enumerable.Repeat(1f, 7).ToArray();
        Add<DataForDance>(character, d =>
        {
            d.animaObject = play;
            d.animaClips = play.GetComponent<Animation>().clips.Skip(1).ToArray();
            d.animaSpeed = speeds;
            d.animaSpeedSecondSound = speeds;
            d.animaSpeedThirdSound = speeds;
            d.animaSound = info.sounds[0];
            d.amountOfTact = 8;
            d.animaSpeedMainScreenMode = 1f;
            // Caltavel_StartScrn.CanDance requires this to be above zero, and BeginDance reads it
            // from the first dancer as the beats per loop.
            d.amountOfTactMainScreenMode = 16;
        });
    }

    /// <summary>A plate: Unit (Body with its meshes and IN_Body, Bubbles), open and close clips.</summary>
    static GameObject BuildPlate(string name, GameObject parent, float x, float y, bool active, Color color)
    {
        var plate = Obj(name, parent, x, y, 0, active, rect: true);
        Rect(plate, 500, 500);
        // The 460 collider sits inside the 500 rect; Player taps aim at its centre.
        Box(plate, 460, 460);
        Anim(plate, ("Plate_open", 0.5f), ("Plate_close", 0.5f), ("Unit_party", 2f));
        var unit = Obj("Unit", plate);
        Anim(unit, ("Unit", 0.5f), ("anim-Unit", 1.5f), ("Bubbles_party", 1f));
        var body = Obj("Body", unit);
        Anim(body, ("Frame", 2f));
        Add<MeshFilter>(Obj("RingMesh", Obj("Ring", body)));
        // Player.Show reports the first SetVertexColor found in children, which on a plate is this
        // inner Body's tint.
        Add<MeshFilter>(Tint(Obj("Body", body), color).gameObject);
        Obj("IN_Body", body);
        var top = Obj("TopMesh", Obj("Top", body));
        Add<MeshFilter>(top);
        Add<MeshRenderer>(top);
        var bubbles = Obj("Bubbles", unit);
        Anim(bubbles, ("anim-Bubbles", 2f));
        for (int i = 0; i < 3; i++) Tint(Obj("Bubble_" + i, bubbles), color);
        Add<GalleryPlateController>(plate, p =>
        {
            p.playGameObj = plate;
            p.openGameAnimation = plate.GetComponent<Animation>().clips[0];
            p.closeGameAnimation = plate.GetComponent<Animation>().clips[1];
        });
        return plate;
    }

    static GameObject BuildGallery(GameObject prefabs, GameObject characters)
    {
        var canvas = Obj("CanvasGalleryScene", null, rect: true);
        Rect(canvas, 1080, 1920);
        Box(Obj("Wall", canvas, 0, 0, -50), 1080, 1920, false);
        var view = Obj("GalleryView", canvas, rect: true);
        Rect(view, 1080, 1920);
        var galleryGo = Obj("Gallery", view);
        // As a scroll view lays it out: the view's origin at the gallery's top edge, the content hangs from its top and grows down.
        var scrollView = Obj("ScrollView", galleryGo, 0, 960, rect: true);
        Rect(scrollView, 1080, 1920).pivot = new Vector2(0.5f, 1);
        var content = Obj("Content", scrollView, rect: true);
        Rect(content, 1080, 800).pivot = new Vector2(0.5f, 1);
        // Off until the gallery has revealed its plates.
        var scroll = Add<ScrollRectMT>(scrollView, s => { s.content = (RectTransform)content.transform; s.enabled = false; });

        var first = BuildPlate("PB_0", content, -250, -450, true, plateColors[0]);
        var templates = new List<GameObject>();
        // Twelve templates, as the scene has: a pass reaches its tenth plate, which schedules the first pick of visible characters.
        string[] kinds = Enumerable.Range(0, 12).Select(i => new[] { "PS", "PM", "PB" }[i % 3]).ToArray();
        for (int i = 0; i < kinds.Length; i++)
            templates.Add(BuildPlate(kinds[i] + "_t" + i, prefabs, i % 2 == 0 ? 250 : -250, -700 - 300 * i, false, plateColors[(i + 1) % plateColors.Length]));

        var lockGo = Obj("lock", prefabs, active: false);
        Anim(lockGo, ("animLock", 0.5f));
        // Player.ScreenPoint aims at TransformPoint(offset), so a tap on "lock" lands at (-150,
        // 285) from the lock's origin rather than on the origin itself.
        Box(lockGo, 460, 460).offset = new Vector2(-150, 285);
        Add<IAPUILinkedLock>(lockGo);
        Add<MeshFilter>(Obj("lock_border", lockGo), f => f.sharedMesh = new Mesh { name = "lock_border" });
        Tint(Obj("lock_body", lockGo), Color.white);

        var newApp = Obj("NewAppPromo", prefabs);
        var promoIcons = Obj("PromoIcons", prefabs);
        var positions = PlayerPrefs.GetString("PromoPosition");
        // A PromoPosition of "3,6" splits into two parts and gives PromoApp_1 and PromoApp_2. A
        // missing or empty string gives no icons, and "3," still counts two parts.
        int promos = string.IsNullOrEmpty(positions) ? 0 : positions.Split(',').Length;
        for (int i = 0; i < promos; i++)
        {
            var icon = Obj("PromoApp_" + (i + 1), promoIcons, active: false);
            Add<PromoIconCopy>(icon);
            var button = Obj("Button", icon, 0, 0, -20);
            Box(button, 300, 300);
            Add<OpenUIViewPromo>(button);
        }

        // The page buttons sit at the right edge (x 511.5 after the gallery places them), clear of the plates.
        var pagination = Obj("Pagination", galleryGo, 580, 0, -20);
        var pageTemplates = new List<GameObject>();
        for (int i = 0; i < 4; i++)
        {
            // The four templates stack 80 apart at y = 0, -80, -160 and -240. Each starts with
            // "On" hidden and "Off" shown.
            var btn = Obj("Page_" + (i + 1), prefabs, 0, -80 * i, 0, rect: true);
            Rect(btn, 60, 60);
            Box(btn, 60, 60);
            var on = Obj("On", btn, active: false);
            var off = Obj("Off", btn);
            Add<PaginationButton>(btn, p => { p.onState = on; p.offState = off; });
            pageTemplates.Add(btn);
        }

        var render = Obj("Render", prefabs);
        var gallery = Add<GalleryController>(galleryGo, g =>
        {
            g.scrollView = scrollView;
            g.scrollViewContent = content;
            g.galleryCircles = templates;
            g.firstCircle = first;
            g.charactersRootPath = characters;
            // The GalleryRenderController is added to the Render object while the gallery's fields
            // are being set.
            g.renderBaseObject = Add<GalleryRenderController>(render);
            g.origLock = lockGo;
            g.delayBeforePlay = 2f;
            g.newAppPromo = newApp;
            g.paginationContainer = pagination;
            g.paginationScrollSpeed = 0.1f;
            g.paginationBtns = pageTemplates;
        });
        // The handler is wired only after Add returns, because the gallery component has to exist
        // first.
        scroll.onValueChanged += gallery.OnScrollValueChange;
        return canvas;
    }

    static GameObject BuildChoose(GameObject prefabs)
    {
        var choose = Obj("ChooseScene", null, 0, 0, -100, active: false);
        var buttons = Obj("buttons", choose);
        var dance = Obj("dance", buttons, -250, -600);
        Box(dance, 300, 300);
        // The button carries its entry clip and its exit clip as a pair, and the drawing button
        // gets a matching pair.
        Anim(dance, ("2scrButton_IN", 0.5f), ("2scrButDanc_OUT", 0.5f));
        Add<ChooseButton>(dance, b => b.btnType = ButtonChooseType.dance_button);
        var krokodil = Obj("Krokodil_Pers", Obj("Krokodil_Pers_Control", dance));
        Anim(krokodil, ("Krokodil", 1f));
        var drawing = Obj("drawing", buttons, 250, -600);
        Box(drawing, 300, 300);
        Anim(drawing, ("2scrButton_IN", 0.5f), ("2scrButDraw_OUT", 0.5f));
        Add<ChooseButton>(drawing, b => b.btnType = ButtonChooseType.drawing_button);
        var kist = Obj("Kist", drawing);
        Anim(kist, ("Kist", 1f));
        var back = Obj("back_button", choose, -440, 860);
        Box(back, 120, 120);
        Add<ChooseButton>(back, b => b.btnType = ButtonChooseType.back_button);

        // This is a template under the inactive Prefabs root; ChooseUIController receives it as
        // bubblesClones.
        var bubbles = Obj("BubblesChoose", prefabs);
        Anim(bubbles, ("Bubbles", 1f), ("BubblesCickle", 2f), ("Bubbles_iPhoneX", 1f), ("BubblesCickle_iPhoneX", 2f));
        for (int i = 0; i < 4; i++) Tint(Obj("Bubble_" + i, bubbles), Color.white);

        Add<ChooseUIController>(choose, c =>
        {
            c.bubblesClones = bubbles;
            c.krokodil = krokodil;
            c.kist = kist;
            c.backToGallery = back;
        });
        return choose;
    }

    /// <summary>
    /// "Select" becomes clips[0] only if the object had no Animation yet, and every caller here
    /// passes a new object. The DrawingButton is returned so callers can set fields such as color.
    /// </summary>
    static DrawingButton Button(GameObject go, ButtonType type, float size = 120)
    {
        Box(go, size, size);
        Anim(go, ("Select", 0.3f));
        return Add<DrawingButton>(go, b => { b.btnType = type; b.animGo = go; b.animAfterTap = go.GetComponent<Animation>().clips[0]; });
    }

    static GameObject BuildDrawing(GameObject cas)
    {
        var drawing = Obj("Drawing", null, 0, 0, -100, active: false);
        var scene = Obj("DrawingScene", drawing);
        Anim(Obj("TopPanel", scene, 0, 850), ("TopPanel_out", 0.5f));
        var panel = Obj("Panel", scene, 0, -800);
        var palette = Obj("Palette", panel);
        Anim(palette, ("BottomPanel_OUT", 0.5f));
        var colors = Obj("colors", palette);
        Obj("Base", palette);
        var eraser = Obj("Eraser", palette, 420, 0);
        Box(eraser, 120, 120);
        Anim(eraser, ("Eraser_act", 1f));
        Add<DrawingButton>(eraser, b => b.btnType = ButtonType.eraser);

        var colorButtons = new List<GameObject>();
        // These values pair by index with paletteColors.
        Color[] values = { new Color(1, 0, 0), new Color(0, 1, 0), new Color(0, 0, 1), new Color(1, 1, 0) };
        for (int i = 0; i < paletteColors.Length; i++)
        {
            var btn = Obj(paletteColors[i], colors, -300 + 150 * i, 0);
            Button(btn, ButtonType.color).color = values[i];
            colorButtons.Add(btn);
        }
        var random = Obj("random", palette, 300, 0);
        Button(random, ButtonType.random);
        // "Active" and the Segments children sit at z = -1, just in front of the random button.
        Obj("Active", random, 0, 0, -1);
        var segments = Obj("Segments", random);
        foreach (var c in paletteColors) Obj(c, segments, 0, 0, -1);

        // Each arrow carries do_button and do_redo_button/arrow children alongside its Select
        // clip.
        GameObject Arrow(string name, ButtonType type, float x)
        {
            var arrow = Obj(name, scene, x, -600);
            Button(arrow, type);
            Obj("do_button", arrow);
            Obj("arrow", Obj("do_redo_button", arrow));
            return arrow;
        }
        var next = Arrow("next", ButtonType.next, 400);
        var prev = Arrow("prev", ButtonType.prev, -400);
        // The cheat button is smaller, 60 units, and sits in the top-right corner at (500, 900).
        Button(Obj("cheat", scene, 500, 900), ButtonType.cheat, 60);

        Add<DrawingUIController>(drawing, d =>
        {
            d.nextBtn = next;
            d.prevBtn = prev;
            d.randomBtn = random;
            d.casGO = cas;
            d.drawingSound = Sound("drawing", 20);
            d.eraser = eraser;
            d.forRandomSelect = colorButtons;
        });
        return drawing;
    }

    static GameObject BuildDance()
    {
        var playing = Obj("PlayingScene", null, 0, 0, -100, active: false);
        var scene = Obj("DanceScene", playing);
        var top = Obj("TopButtons", scene, 0, 850);
        var rec = Obj("rec", Obj("REC_mode", top));
        // Player.ScreenPoint reads offsets only from BoxCollider2D, so a tap on "rec" aims at its
        // transform position.
        rec.AddComponent<CircleCollider2D>().radius = 50;
        var shadow = Obj("ShadowFlow", scene);
        // Creates eight shadow slots, S_1 to S_8, each with six icons, ico_1 to ico_6, under its
        // Ico object.
        for (int s = 1; s <= 8; s++)
        {
            var ico = Obj("Ico", Obj("S_" + s, shadow));
            for (int f = 1; f <= 6; f++) Obj("ico_" + f, ico);
        }
        var radio = Obj("radio", scene, 0, 650);
        Box(radio, 300, 150);
        Anim(radio, ("Ch_melody_bounce", 0.3f), ("Melody_button_show", 0.5f));
        Add<DanceButton>(radio, b => b.btnType = DanceButtonType.radio);
        var dot = Obj("dot", radio, -60, 0);
        Anim(dot, ("Dot_out", 0.25f), ("Dot_in", 0.25f));
        Add<MelodyButton>(radio, m => m.dot = dot);
        Tint(Obj("radio_body", radio), Color.white);

        // Button B_(i+1) takes types[i] and shapes[i], so B_4 carries B_5N with "pentagon" and B_6
        // carries B_7N with "circle".
        DanceButtonType[] types = { DanceButtonType.B_1N, DanceButtonType.B_2N, DanceButtonType.B_3N, DanceButtonType.B_5N, DanceButtonType.B_6N, DanceButtonType.B_7N };
        string[] shapes = { "diamond", "hourglass", "star", "pentagon", "triangle", "circle" };
        var buttons = new GameObject[6];
        var figures = Obj("Figures", scene, 0, -750);
        for (int i = 0; i < 6; i++)
        {
            // The six buttons run from x = -375 to x = 375 in steps of 150.
            var btn = Obj("B_" + (i + 1), figures, -375 + 150 * i, 0);
            Box(btn, 140, 140);
            // Each button's single clip is named after its shape, which
            // Caltavel_Buttons_Anim.ClickButton plays by name.
            Anim(btn, (shapes[i], 0.5f));
            var type = types[i];
            Add<DanceButton>(btn, b => b.btnType = type);
            Obj("NB", btn);
            // Each button starts with "NB" shown and "AB" hidden.
            Obj("AB", btn, active: false);
            buttons[i] = btn;
        }
        var control = Add<Caltavel_Buttons_Anim>(figures, c => c.buttons = buttons);
        Add<DanceHandHelper>(scene);

        Add<DanceUIController>(scene, d =>
        {
            d.shadowFlow = shadow;
            d.buttons = buttons;
            // play, stop and pause are created under TopButtons while the controller's fields are
            // being set.
            d.play = Obj("play", top);
            d.rec = rec;
            d.stop = Obj("stop", top);
            d.pause = Obj("pause", top);
            d.radio = radio;
            d.control = control;
            d.colorsRadio = new[] { new Color(1, 0.3f, 0.3f), new Color(0.3f, 1, 0.3f), new Color(0.3f, 0.3f, 1), new Color(1, 1, 0.3f) };
        });
        return playing;
    }
}
