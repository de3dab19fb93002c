// Stand-in for the maker's drawing engine and scenario player: scenario variables, the drawing stage that steps
// through the shapes of the active drawing scenario and saves the colouring at its end, the act scenario that
// reports its end, tappable shapes and the marker settings. No strokes or textures: a shape is coloured or not.
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;

/// <summary>
/// Plays a scenario object of a character: the drawing scenario (isAct false) holds the shapes to colour; the act
/// scenario (isAct true) plays a short act once active and then sets [endact] to 1. Also holds the scenario variables.
/// </summary>
public class ScenarioPlayer : MonoBehaviour
{
    /// <summary>True for the act scenario, false for the drawing scenario.</summary>
    public bool isAct;
    /// <summary>Seconds the act lasts before [endact] is set.</summary>
    public float actDuration = 1f;

    static readonly Dictionary<string, int> intVars = new Dictionary<string, int>();
    static readonly Dictionary<string, bool> boolVars = new Dictionary<string, bool>();
    static readonly List<ScenarioPlayer> enabledDrawings = new List<ScenarioPlayer>();

    internal int shapeIndex;
    internal float transitionEnd;
    internal bool ended;
    float actStart;
    bool actDone;

    public static int GetIntVar(string name) => intVars.TryGetValue(name, out int v) ? v : 0;
    public static void SetIntVar(string name, int value) => intVars[name] = value;
    public static bool GetBoolVar(string name) => boolVars.TryGetValue(name, out bool v) && v;
    public static void SetBoolVar(string name, bool value) => boolVars[name] = value;

    /// <summary>Stand-in only: clears every variable and the random colour trigger.</summary>
    public static void ResetVars()
    {
        intVars.Clear();
        boolVars.Clear();
        ScenarioStages.Stage_Draw.trigger_random_color = false;
    }

    /// <summary>The drawing scenario that is active in the hierarchy (the last one turned on), or null.</summary>
    internal static ScenarioPlayer ActiveDrawing
    {
        get
        {
            enabledDrawings.RemoveAll(p => !p);
            for (int i = enabledDrawings.Count - 1; i >= 0; i--)
                if (!enabledDrawings[i].isAct && enabledDrawings[i].isActiveAndEnabled) return enabledDrawings[i];
            return null;
        }
    }

    /// <summary>The shapes of this scenario, in hierarchy order.</summary>
    internal ContourDrawable[] Shapes => GetComponentsInChildren<ContourDrawable>(true);

    void OnEnable()
    {
        if (isAct)
        {
            actStart = Time.time;
            actDone = false;
            return;
        }
        shapeIndex = 0;
        transitionEnd = 0;
        ended = false;
        foreach (ContourDrawable shape in Shapes) shape.finished = false;
        enabledDrawings.Remove(this);
        enabledDrawings.Add(this);
    }

    void OnDisable() => enabledDrawings.Remove(this);

    void OnDestroy() => enabledDrawings.Remove(this);

    void Update()
    {
        if (!isAct || actDone || Time.time - actStart + 1e-4f < actDuration) return;
        actDone = true;
        SetIntVar("[endact]", 1);
    }

    /// <summary>Writes one line per shape (name and colour, or "none") into the character's saved folder.</summary>
    internal void SaveColouring()
    {
        Transform holder = transform.parent != null ? transform.parent : transform;
        string folder = Application.persistentDataPath + "/SavedTextures/BelderoMiniDancing/Characters/" + holder.name;
        Directory.CreateDirectory(folder);
        var lines = Shapes.Select(s => s.name + " " + (s.coloured
            ? string.Join(" ", new[] { s.color.r, s.color.g, s.color.b, s.color.a }.Select(f => f.ToString("0.###", CultureInfo.InvariantCulture)))
            : "none"));
        File.WriteAllLines(Path.Combine(folder, "colors.txt"), lines);
    }
}

public static class ScenarioStages
{
    /// <summary>The colouring stage over the shapes of the active drawing scenario, one shape at a time.</summary>
    public static class Stage_Draw
    {
        /// <summary>Raised on each step; the drawing screen lowers it when it picks a random colour.</summary>
        public static bool trigger_random_color;

        const float DefaultTransition = 0.3f;

        static ScenarioPlayer Player
        {
            get
            {
                ScenarioPlayer p = ScenarioPlayer.ActiveDrawing;
                return p && !p.ended ? p : null;
            }
        }

        /// <summary>The shape being coloured now, or null.</summary>
        internal static ContourDrawable CurrentShape
        {
            get
            {
                ScenarioPlayer p = Player;
                if (!p) return null;
                ContourDrawable[] shapes = p.Shapes;
                return p.shapeIndex >= 0 && p.shapeIndex < shapes.Length ? shapes[p.shapeIndex] : null;
            }
        }

        public static bool IsTransitionaryState
        {
            get
            {
                ScenarioPlayer p = Player;
                return p && Time.time + 1e-4f < p.transitionEnd;
            }
        }

        public static bool NextIsPossible
        {
            get
            {
                ContourDrawable shape = CurrentShape;
                return shape && shape.coloured;
            }
        }

        public static bool PrevIsPossible
        {
            get
            {
                ScenarioPlayer p = Player;
                return p && p.shapeIndex > 0;
            }
        }

        /// <summary>Finishes the current shape and moves to the next; after the last one the drawing ends.</summary>
        public static void NextSequence()
        {
            if (!NextIsPossible) return;
            ScenarioPlayer p = Player;
            ContourDrawable[] shapes = p.Shapes;
            shapes[p.shapeIndex].finished = true;
            BeginTransition(p);
            if (p.shapeIndex < shapes.Length - 1)
            {
                p.shapeIndex++;
                return;
            }
            p.ended = true;
            p.SaveColouring();
            ScenarioPlayer.SetBoolVar("[enddraw]", true);
            Messenger.Broadcast(Stage_End.EventName);
        }

        /// <summary>Goes back to the previous shape, which can be coloured again.</summary>
        public static void PrevSequence()
        {
            if (!PrevIsPossible) return;
            ScenarioPlayer p = Player;
            p.shapeIndex--;
            p.Shapes[p.shapeIndex].finished = false;
            BeginTransition(p);
        }

        static void BeginTransition(ScenarioPlayer p)
        {
            ContourAnalyzisSettings cas = ContourAnalyzisSettings.Instance;
            p.transitionEnd = Time.time + (cas ? cas.ZoneFadeDuration : DefaultTransition);
            trigger_random_color = true;
        }
    }

    public static class Stage_End
    {
        /// <summary>Broadcast through Messenger when the drawing ends.</summary>
        public const string EventName = "ScenarioStages.Stage_End";
    }
}

/// <summary>The marker and the timings of the drawing.</summary>
public class ContourAnalyzisSettings : MonoBehaviourSingleton<ContourAnalyzisSettings>
{
    public Color MarkerColor = new Color(1f, 0f, 0f);
    public bool MarkerIsEraser;
    /// <summary>Seconds a shape's zone fades when the stage steps: the length of the transitionary state.</summary>
    public float ZoneFadeDuration = 0.3f;
    /// <summary>The fade used when the arrows step.</summary>
    public float ZoneFadeDurationArrow = 0.3f;
    public float DelayBeforeAccept = 0.5f;
}

/// <summary>
/// A shape of a drawing scenario. A tap on its collider while it is the current shape colours it with the marker,
/// or clears it when the marker is the eraser.
/// </summary>
public class ContourDrawable : MonoBehaviour
{
    /// <summary>White while not coloured.</summary>
    public Color color = Color.white;
    public bool coloured;
    internal bool finished;

    /// <summary>True until the shape is finished (stepped past or won).</summary>
    public bool IsLiving => !finished;

    /// <summary>Colours the shape with the marker colour unless it is coloured already, and finishes it.</summary>
    public void AutoWin()
    {
        if (!coloured)
        {
            ContourAnalyzisSettings cas = ContourAnalyzisSettings.Instance;
            if (cas) color = cas.MarkerColor;
            coloured = true;
        }
        finished = true;
    }

    void Update()
    {
        if (!InputMT.GetMouseButtonDown(0) || ScenarioStages.Stage_Draw.CurrentShape != this) return;
        if (CustomScreen.GetClickObj2D() != transform) return;
        ContourAnalyzisSettings cas = ContourAnalyzisSettings.Instance;
        if (!cas) return;
        if (cas.MarkerIsEraser)
        {
            color = Color.white;
            coloured = false;
        }
        else
        {
            color = cas.MarkerColor;
            coloured = true;
        }
    }
}

/// <summary>Animates the drawing hints.</summary>
public class DrawableHintAnimator : MonoBehaviour
{
}

/// <summary>Makes a character's eyes follow.</summary>
public class Looker : MonoBehaviour
{
}
