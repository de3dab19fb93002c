// The engine's part of input and output: taps and drags on named objects through the UI camera, waiting,
// showing an object's state, the device language and screen. The start program and the tests drive it.
using System;
using System.Globalization;
using System.Linq;
using UnityEngine;

public static class Player
{
    static readonly CultureInfo inv = CultureInfo.InvariantCulture;

    /// <summary>An active object by name, else any object of that name; "A/B" is B under the object A.</summary>
    public static GameObject Find(string name)
    {
        string[] path = name.Split('/', 2);
        GameObject go = GameObject.Find(path[0]) ?? Engine.Roots.Select(r => r.name == path[0] ? r : r.FindChild(path[0])).FirstOrDefault(g => g != null);
        return path.Length == 1 || go == null ? go : go.transform.Find(path[1])?.gameObject;
    }

    static Vector2 ScreenPoint(GameObject go)
    {
        Camera ui = GameObject.FindGameObjectWithTag("UICamera").GetComponent<Camera>();
        var collider = go.GetComponent<BoxCollider2D>();
        Vector3 world = collider != null ? go.transform.TransformPoint(collider.offset) : go.transform.position;
        return ui.WorldToScreenPoint(world);
    }

    public static void Tap(string name)
    {
        Vector2 p = ScreenPoint(Find(name) ?? throw new ArgumentException("no object " + name));
        Input.SetPointer(p, true);
        Engine.Step();
        Input.SetPointer(p, false);
        Engine.Step();
    }

    /// <summary>Press on the object, move by (dx, dy) screen pixels over ten frames, release.</summary>
    public static void Drag(string name, float dx, float dy)
    {
        Vector2 p = ScreenPoint(Find(name) ?? throw new ArgumentException("no object " + name));
        Input.SetPointer(p, true);
        Engine.Step();
        for (int i = 1; i <= 10; i++)
        {
            Input.SetPointer(p + new Vector2(dx, dy) * (i / 10f), true);
            Engine.Step();
        }
        Input.SetPointer(p + new Vector2(dx, dy), false);
        Engine.Step();
    }

    public static void Wait(float seconds) => Engine.Run(seconds);

    public static string Show(string name)
    {
        GameObject go = Find(name);
        if (go == null) return name + ": none";
        string line = string.Format(inv, "{0}: active={1} position={2} scale={3}", go.name, go.activeInHierarchy, go.transform.position, go.transform.localScale);
        var color = go.GetComponentInChildren<SetVertexColor>(true);
        if (color != null) line += " color=" + color.color;
        var anim = go.GetComponent<Animation>();
        if (anim != null && anim.isPlaying) line += " playing=" + anim.Playing;
        var audio = go.GetComponentInChildren<AudioSource>(true);
        if (audio != null && audio.isPlaying) line += string.Format(inv, " audio={0}@{1:0.00} volume={2:0.00}", audio.clip.name, audio.time, audio.volume);
        if (go.transform.childCount > 0) line += " children=" + Tree(go.transform, 4);
        return line;
    }

    /// <summary>The names below the transform, four levels deep; "(off)" marks an inactive one.</summary>
    static string Tree(Transform t, int depth) => "[" + string.Join(", ", t.Cast<Transform>().Select(c =>
        c.name + (c.gameObject.activeSelf ? "" : "(off)") + (depth > 1 && c.childCount > 0 ? Tree(c, depth - 1) : ""))) + "]";

    public static void Language(string code) =>
        GlobalSingletonBehaviour<AppState>.instance.ChangeLanguage((MageAppUILang)Enum.Parse(typeof(MageAppUILang), code));

    public static void ScreenSize(int width, int height)
    {
        Screen.width = width;
        Screen.height = height;
    }

    /// <summary>Runs one input command; returns what it shows, why it can't be carried out, or null.</summary>
    public static string Command(string line)
    {
        string[] p = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        if (p.Length == 0) return null;
        try { return Run(p, line); }
        catch (IndexOutOfRangeException) { return line + ": missing argument"; }
        catch (Exception e) when (e is ArgumentException || e is FormatException || e is OverflowException) { return line + ": " + e.Message; }
    }

    static string Run(string[] p, string line)
    {
        switch (p[0])
        {
            case "tap": Tap(p[1]); return null;
            case "drag": Drag(p[1], float.Parse(p[2], inv), float.Parse(p[3], inv)); return null;
            case "wait": Wait(float.Parse(p[1], inv)); return null;
            case "show": return Show(p[1]);
            case "lang": Language(p[1]); return null;
            case "screen": ScreenSize(int.Parse(p[1]), int.Parse(p[2])); return null;
            default: return "unknown command: " + line;
        }
    }
}
