// Stand-in for the maker's toolkit runtime: singletons, messenger, input, screen helpers, animation with sound,
// coroutine and audio helpers, buttons, scrolling, vertex colours, app state and fading.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Beldero.Utils
{
    /// <summary>A playing clip of an object's Animation.</summary>
    public class AnimBasic
    {
        internal Animation animation;
        public string anim_name;
        internal AnimationState State => animation[anim_name];
        public float length => State.length;
        public float time { get => State.time; set => State.time = value; }
        public bool enabled { get => State.enabled; set => State.enabled = value; }
        public void Play(float speed, bool restart)
        {
            State.speed = speed;
            if (restart || !State.enabled) State.time = speed < 0 ? State.length : 0;
            animation.Play(anim_name);
        }
    }

    public static class Anim
    {
        /// <summary>Plays the clip on the object's Animation; a negative speed runs back from the end.</summary>
        public static AnimBasic PlayWithSound(GameObject target, string clipName, float speed = 1f, bool withSound = false,
            WrapMode wrapMode = WrapMode.Default, float soundVolume = 1f, string soundName = null, bool restart = false)
        {
            var anim = new AnimBasic { animation = target.GetComponent<Animation>(), anim_name = clipName };
            AnimationState state = anim.State;
            if (wrapMode != WrapMode.Default) state.wrapMode = wrapMode;
            anim.Play(speed, true);
            return anim;
        }
    }

    public static class MgCoroutineHelper
    {
        public static IEnumerator WaitThenCallback(float seconds, Action callback)
        {
            yield return new WaitForSeconds(seconds);
            callback();
        }
    }

    public static class MgAudioHelper
    {
        /// <summary>Plays the toolkit's click sound (a blank placeholder).</summary>
        public static void Click() => Debug.Log("Sound: " + Resources.Load<AudioClip>("UI/Sounds/SingleClick").name);
    }

    /// <summary>A random int in min..max (both included), never the same twice running when the range has more than one value.</summary>
    public class RandomNotRepeat
    {
        readonly int min, max;
        int last = int.MinValue;
        public RandomNotRepeat(int min, int max) { this.min = min; this.max = max; }
        public int Next()
        {
            int value;
            do value = UnityEngine.Random.Range(min, max + 1);
            while (max > min && value == last);
            return last = value;
        }
    }
}

public static partial class MgUnityExtension
{
    /// <summary>A descendant by name, inactive ones included.</summary>
    public static GameObject FindChild(this GameObject go, string name)
    {
        foreach (Transform child in go.transform)
        {
            if (child.name == name) return child.gameObject;
            GameObject found = FindChild(child.gameObject, name);
            if (found != null) return found;
        }
        return null;
    }
}

public class MonoBehaviourSingleton<T> : MonoBehaviour where T : MonoBehaviour
{
    static T _instance;
    public static T Instance
    {
        get { if (!_instance) _instance = FindObjectOfType<T>(); return _instance; }
        set { _instance = value; }
    }
}

/// <summary>Made on first use and kept across scene loads.</summary>
public class GlobalSingletonBehaviour<T> : MonoBehaviour where T : MonoBehaviour
{
    static T _instance;
    public static T instance
    {
        get
        {
            if (!_instance)
            {
                var go = new GameObject(typeof(T).Name);
                DontDestroyOnLoad(go);
                _instance = go.AddComponent<T>();
            }
            return _instance;
        }
    }
}

public static class Messenger
{
    public static readonly Dictionary<string, Delegate> eventTable = new Dictionary<string, Delegate>();

    static void Add(string name, Delegate handler) => eventTable[name] = eventTable.TryGetValue(name, out var d) ? Delegate.Combine(d, handler) : handler;
    static void Remove(string name, Delegate handler)
    {
        if (!eventTable.TryGetValue(name, out var d)) return;
        d = Delegate.Remove(d, handler);
        if (d == null) eventTable.Remove(name); else eventTable[name] = d;
    }
    public static void AddListener(string name, Action handler) => Add(name, handler);
    public static void AddListener<T>(string name, Action<T> handler) => Add(name, handler);
    public static void AddListener<T, U>(string name, Action<T, U> handler) => Add(name, handler);
    public static void RemoveListener(string name, Action handler) => Remove(name, handler);
    public static void RemoveListener<T>(string name, Action<T> handler) => Remove(name, handler);
    public static void RemoveListener<T, U>(string name, Action<T, U> handler) => Remove(name, handler);
    public static void Broadcast(string name) { if (eventTable.TryGetValue(name, out var d)) ((Action)d)(); }
    public static void Broadcast<T>(string name, T arg) { if (eventTable.TryGetValue(name, out var d)) ((Action<T>)d)(arg); }
    public static void Broadcast<T, U>(string name, T arg1, U arg2) { if (eventTable.TryGetValue(name, out var d)) ((Action<T, U>)d)(arg1, arg2); }
}

public static class InputMT
{
    public static Vector3 mousePosition => Input.mousePosition;
    public static bool GetMouseButtonDown(int button) => Input.GetMouseButtonDown(button);
    public static bool GetMouseButtonUp(int button) => Input.GetMouseButtonUp(button);
    public static bool GetMouseButton(int button) => Input.GetMouseButton(button);
}

public class MouseEmulator : MonoBehaviourSingleton<MouseEmulator>
{
    public bool GetButtonDown(int button) => Input.GetMouseButtonDown(button);
}

public static class CustomScreen
{
    static Camera UICamera => GameObject.FindGameObjectWithTag("UICamera").GetComponent<Camera>();

    /// <summary>What the pointer hits through the UI camera.</summary>
    public static Transform GetClickObj2D()
    {
        RaycastHit2D hit = Physics2D.Raycast(GetMousePos(), Vector2.zero);
        return hit.collider != null ? hit.transform : null;
    }

    /// <summary>The pointer in world units.</summary>
    public static Vector2 GetMousePos() => UICamera.ScreenToWorldPoint(InputMT.mousePosition);

    /// <summary>Bounds of a transform and its children: their colliders, or their positions when none.</summary>
    public static Bounds GetBounds(Transform t)
    {
        Bounds b = new Bounds(t.position, Vector3.zero);
        foreach (var box in t.GetComponentsInChildren<BoxCollider2D>(true))
        {
            Vector3 s = box.transform.lossyScale;
            b.Encapsulate(new Bounds(box.transform.TransformPoint(box.offset), new Vector3(Math.Abs(s.x * box.size.x), Math.Abs(s.y * box.size.y), 0)));
        }
        return b;
    }

    /// <summary>The UI camera's view in world units.</summary>
    public struct StageSize
    {
        public Vector2 LeftBottomBorder, RightTopBorder;
        public float Height, Width;
        public void CalcStageSize()
        {
            Camera cam = UICamera;
            LeftBottomBorder = cam.ScreenToWorldPoint(Vector3.zero);
            RightTopBorder = cam.ScreenToWorldPoint(new Vector3(cam.pixelWidth, cam.pixelHeight, 0));
            Height = RightTopBorder.y - LeftBottomBorder.y;
            Width = RightTopBorder.x - LeftBottomBorder.x;
        }
    }
}

[Serializable]
public class WidgetSettings
{
    public bool canExecute = true;
    public bool asyncTouch;
    public int asyncFrameRunTouch;
}

/// <summary>A press on its own collider calls DoTouch when it can execute.</summary>
public class ButtonWidget : MonoBehaviour
{
    public WidgetSettings widgetSettings = new WidgetSettings();
    [NonSerialized] bool pending;

    protected virtual void Awake() { }
    protected virtual void DoTouch() { }
    /// <summary>True breaks an asynchronous touch that is waiting for its release.</summary>
    protected virtual bool DoBreakTouch() => false;

    /// <summary>A press on its own collider touches it; an asynchronous one waits for the release over it.</summary>
    void Update()
    {
        if (pending && DoBreakTouch()) pending = false;
        if (InputMT.GetMouseButtonDown(0) && widgetSettings.canExecute && CustomScreen.GetClickObj2D() == transform)
        {
            if (widgetSettings.asyncTouch) pending = true;
            else DoTouch();
        }
        else if (pending && InputMT.GetMouseButtonUp(0))
        {
            pending = false;
            if (CustomScreen.GetClickObj2D() == transform) DoTouch();
        }
    }
}

/// <summary>A scroll view: a drag moves its content and raises onValueChanged.</summary>
public class ScrollRectMT : Behaviour
{
    public RectTransform content;
    public event Action onValueChanged;
    [NonSerialized] bool dragLocked;
    [NonSerialized] bool dragging;
    [NonSerialized] Vector2 last;

    public void DisableDrag() => dragLocked = true;
    public void EnableDrag() => dragLocked = false;

    void Update()
    {
        Vector2 pos = CustomScreen.GetMousePos();
        if (InputMT.GetMouseButtonDown(0)) { dragging = !dragLocked && CustomScreen.GetClickObj2D() != null; last = pos; return; }
        if (!InputMT.GetMouseButton(0)) { dragging = false; return; }
        if (!dragging || dragLocked || pos.y == last.y) return;
        content.localPosition = new Vector3(content.localPosition.x, content.localPosition.y + (pos.y - last.y), content.localPosition.z);
        last = pos;
        onValueChanged?.Invoke();
    }
}

public class SetVertexColor : MonoBehaviour
{
    public Color color = Color.white;
}

public static class SceneObjects
{
    public static IEnumerable<T> Components<T>(bool includeInactive) where T : Component =>
        Engine.Roots.SelectMany(r => r.GetComponentsInChildren<T>(includeInactive));
}

public class LanguageChangedEventArgs : EventArgs
{
    public MageAppUILang language;
}

/// <summary>The app's state: language changes (the device language is the start's input).</summary>
public class AppState : MonoBehaviour
{
    public MageAppUILang language = MageAppUILang.en;
    public event Action<LanguageChangedEventArgs> AppLanguageChanged;

    public void ChangeLanguage(MageAppUILang lang)
    {
        if (lang == language) return;
        language = lang;
        AppLanguageChanged?.Invoke(new LanguageChangedEventArgs { language = lang });
    }
}

/// <summary>Screen fade: 1 to black, -1 back.</summary>
public class Fading : MonoBehaviour
{
    static Fading _instance;
    public static Fading instance
    {
        get
        {
            if (!_instance) { var go = new GameObject("Fading"); DontDestroyOnLoad(go); _instance = go.AddComponent<Fading>(); }
            return _instance;
        }
    }
    public int direction = -1;
    public float alpha;
    public float fadeSpeed = 2f;

    public void BeginFade(int dir) => direction = dir;
    void Update() => alpha = Mathf.Clamp01(alpha + direction * fadeSpeed * Time.deltaTime);
}
