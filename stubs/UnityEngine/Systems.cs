// Stand-in for UnityEngine's Time, Debug, Input, Screen, Application, PlayerPrefs, Resources, Camera, Physics2D and
// 2D colliders, SceneManager, Analytics and the data-only mesh and material types.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public static class Time
    {
        public static float time;
        public static float deltaTime = 1f / 60f;
        public static int frameCount;
    }

    public static class Debug
    {
        public static void Log(object message) => Engine.Print(message?.ToString());
        public static void LogWarning(object message) => Engine.Print("Warning: " + message);
        public static void LogError(object message) => Engine.Print("Error: " + message);
    }

    public static class Input
    {
        static Vector3 pointer, pending;
        static bool pressed, pendingPressed, down, up;
        public static Vector3 mousePosition => pointer;
        /// <summary>
        /// Only the left button (0) ever reports here; Unity also tracks the right and middle
        /// buttons.
        /// </summary>
        public static bool GetMouseButtonDown(int button) => button == 0 && down;
        public static bool GetMouseButtonUp(int button) => button == 0 && up;
        public static bool GetMouseButton(int button) => button == 0 && pressed;
        public static int touchCount => pressed ? 1 : 0;

        /// <summary>Stand-in only: where the pointer is and whether it is pressed from the next frame on.</summary>
        public static void SetPointer(Vector2 screenPosition, bool isPressed) { pending = screenPosition; pendingPressed = isPressed; }
        internal static void BeginFrame()
        {
            pointer = pending;
            down = pendingPressed && !pressed;
            up = !pendingPressed && pressed;
            pressed = pendingPressed;
        }
        internal static void EndFrame() { down = up = false; }
        internal static void Reset() { pointer = pending = Vector3.zero; pressed = pendingPressed = down = up = false; }
    }

    public static class Screen
    {
        public static int width = 1080;
        public static int height = 1920;
    }

    public static class Application
    {
        public static int targetFrameRate;
        public static string persistentDataPath = System.IO.Path.GetTempPath();
        public static string version = "1.0";
    }

    public static class PlayerPrefs
    {
        static readonly Dictionary<string, object> values = new Dictionary<string, object>();
        public static bool HasKey(string key) => values.ContainsKey(key);
        public static int GetInt(string key, int def = 0) => values.TryGetValue(key, out var v) && v is int i ? i : def;
        public static float GetFloat(string key, float def = 0) => values.TryGetValue(key, out var v) && v is float f ? f : def;
        public static string GetString(string key, string def = "") => values.TryGetValue(key, out var v) && v is string s ? s : def;
        public static void SetInt(string key, int value) => values[key] = value;
        public static void SetFloat(string key, float value) => values[key] = value;
        public static void SetString(string key, string value) => values[key] = value;
        public static void DeleteKey(string key) => values.Remove(key);
        public static void DeleteAll() => values.Clear();
        /// <summary>
        /// Does nothing: values live only in memory for this run, whereas Unity writes them to disk
        /// to keep them between runs.
        /// </summary>
        public static void Save() { }
    }

    public static class Resources
    {
        static readonly Dictionary<string, Object> assets = new Dictionary<string, Object>();
        /// <summary>Stand-in only: what the start registers as the project's resources.</summary>
        public static void Register(string path, Object asset) => assets[path] = asset;
        internal static void Clear() => assets.Clear();
        public static T Load<T>(string path) where T : Object
        {
            if (assets.TryGetValue(path, out var a) && a is T t) return t;
            // An unregistered audio path gives a fresh blank clip named after its last path
            // segment, where Unity returns null.
            if (typeof(T) == typeof(AudioClip)) return (T)(Object)new AudioClip { name = path.Split('/').Last() };
            return null;
        }
        public static void UnloadUnusedAssets() { }
    }

    public class Camera : Behaviour
    {
        public bool orthographic = true;
        public float orthographicSize = 5;
        public float aspect => (float)Screen.width / Screen.height;
        public int pixelHeight => Screen.height;
        public int pixelWidth => Screen.width;
        /// <summary>
        /// Skips Unity's check that the camera component is enabled; only the tag and active
        /// hierarchy matter here.
        /// </summary>
        public static Camera main => Engine.objects.Where(g => g.tag == "MainCamera" && g.activeInHierarchy).Select(g => g.GetComponent<Camera>()).FirstOrDefault(c => c != null);

        float UnitsPerPixel => 2 * orthographicSize / pixelHeight;
        public Vector3 ScreenToWorldPoint(Vector3 p)
        {
            Vector3 c = transform.position;
            // Treats every camera as orthographic and unrotated, ignoring the orthographic flag,
            // unlike Unity's full camera projection.
            return new Vector3(c.x + (p.x - pixelWidth / 2f) * UnitsPerPixel, c.y + (p.y - pixelHeight / 2f) * UnitsPerPixel, c.z + p.z);
        }
        public Vector3 WorldToScreenPoint(Vector3 p)
        {
            Vector3 c = transform.position;
            return new Vector3((p.x - c.x) / UnitsPerPixel + pixelWidth / 2f, (p.y - c.y) / UnitsPerPixel + pixelHeight / 2f, p.z - c.z);
        }
    }

    public abstract class Collider2D : Behaviour
    {
        public Vector2 offset;
        internal abstract bool Contains(Vector2 point);
        internal Vector3 Center => transform.TransformPoint(offset);
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = Vector2.one;
        internal override bool Contains(Vector2 p)
        {
            Vector3 s = transform.lossyScale, c = Center;
            return Math.Abs(p.x - c.x) <= Math.Abs(s.x * size.x) / 2 && Math.Abs(p.y - c.y) <= Math.Abs(s.y * size.y) / 2;
        }
    }

    public class CircleCollider2D : Collider2D
    {
        public float radius = 0.5f;
        internal override bool Contains(Vector2 p)
        {
            Vector3 s = transform.lossyScale, c = Center;
            return (p - (Vector2)c).magnitude <= radius * Math.Max(Math.Abs(s.x), Math.Abs(s.y));
        }
    }

    public struct RaycastHit2D
    {
        public Collider2D collider;
        public Vector2 point;
        public Transform transform => collider?.transform;
        public static implicit operator bool(RaycastHit2D h) => h.collider != null;
    }

    public static class Physics2D
    {
        /// <summary>The enabled collider of an active object under the point, nearest the camera (lowest z) first.</summary>
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction)
        {
            // The direction is ignored: only colliders containing the origin count, unlike Unity,
            // which returns the first collider met along the ray.
            var hit = Engine.behaviours.OfType<Collider2D>()
                .Where(c => c.IsAlive && c.enabled && c.gameObject.activeInHierarchy && c.Contains(origin))
                .OrderBy(c => c.transform.position.z).FirstOrDefault();
            return new RaycastHit2D { collider = hit, point = origin };
        }
    }

    public class Mesh : Object
    {
        public Vector3[] vertices = new Vector3[0];
        public Color[] colors = new Color[0];
    }

    public class Material : Object
    {
        public Color color = Color.white;
    }

    public class MeshFilter : Component
    {
        public Mesh sharedMesh;
        [NonSerialized] bool instanced;
        /// <summary>Like the engine's: the first read gives this filter its own copy of the shared mesh.</summary>
        public Mesh mesh
        {
            get { if (!instanced && sharedMesh != null) { sharedMesh = Instantiate(sharedMesh); instanced = true; } return sharedMesh; }
            set { sharedMesh = value; instanced = true; }
        }
    }

    public class MeshRenderer : Component
    {
        public Material sharedMaterial;
        /// <summary>
        /// Returns the shared material itself, whereas Unity's material property gives this
        /// renderer its own copy on first access.
        /// </summary>
        public Material material { get => sharedMaterial; set => sharedMaterial = value; }
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        /// <summary>Loads the scene at the end of the frame, through the builder the start registered.</summary>
        public static void LoadScene(int index) => Engine.RequestScene(index);
    }
}

namespace UnityEngine.Analytics
{
    public enum AnalyticsResult { Ok }

    public static class Analytics
    {
        public static AnalyticsResult CustomEvent(string name, IDictionary<string, object> data)
        {
            Engine.Print("Analytics: " + name + " {" + string.Join(", ", data.Select(p => p.Key + ": " + p.Value)) + "}");
            return AnalyticsResult.Ok;
        }
    }
}

