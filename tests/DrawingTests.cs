/*
 * Exercises the drawing screen for a DOG never coloured before. It checks the layout on small
 * screens, the palette's colour, random and eraser buttons, the next and prev arrows across three
 * shapes, the cheat, and the hand-off to the dance once every shape is done. Current is the first
 * of shapes 1 to 3 that is still IsLiving. On is true when an arrow shows do_redo_button and hides
 * do_button. OpenDrawing picks PS_1 with no saved folder and waits 4 s for DrawScenario, and
 * ColourAndNext taps one shape, then next, and waits half a second.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class DrawingTests
{
    static ContourAnalyzisSettings Cas => ContourAnalyzisSettings.Instance;
    static ContourDrawable Shape(int i) => Scene.Get<ContourDrawable>("DOG/DrawScenario/Shape_" + i);
    static AnimationState Select(string button) => Scene.Find(button).GetComponent<Animation>()["Select"];
    /// <summary>
    /// First throws if none of the three shapes is living.
    /// </summary>
    static int Current => Enumerable.Range(1, 3).First(i => Shape(i).IsLiving);
    static bool On(string arrow) => Scene.Find(arrow + "/do_redo_button").activeSelf && !Scene.Find(arrow + "/do_button").activeSelf;

    /// <summary>Picks the DOG (never coloured) and waits until its drawing scenario is on.</summary>
    static void OpenDrawing()
    {
        Scene.Start();
        Scene.Pick("PS_1");
        Engine.Run(4);
        Assert.True(Scene.Find("DOG/DrawScenario").activeInHierarchy);
    }

    static void ColourAndNext(int shape)
    {
        Player.Tap("DOG/DrawScenario/Shape_" + shape);
        Player.Tap("next");
        Engine.Run(0.5f);
    }

    [Fact]
    public void DrawingScreenOpensAfterTheFadeAndTurnsTheScenarioOnLater()
    {
        Scene.Start();
        // Shrinking the gallery canvas to 0.8 makes the screen count as small. [smallScreen]
        // becomes 1, Home sits at y 890, and the colors, Base and Eraser parts take the same 0.8
        // scale.
        Scene.Find("CanvasGalleryScene").transform.localScale = new Vector3(0.8f, 0.8f, 1);
        Player.Tap("PS_1");
        // Steps at most 600 frames while waiting for the drawing screen.
        for (int i = 0; i < 600 && !Scene.Find("Drawing").activeSelf; i++) Engine.Step();

        Assert.False(Scene.Find("CanvasGalleryScene").activeSelf);
        Assert.False(Scene.Find("ChooseScene").activeSelf);
        Assert.Equal(1, ScenarioPlayer.GetIntVar("[smallScreen]"));
        Assert.Equal(890, Scene.Find("HomeButton/Home").transform.localPosition.y);
        foreach (string part in new[] { "colors", "Base", "Eraser" })
            Assert.Equal(new Vector3(0.8f, 0.8f, 1), Scene.Find("Palette/" + part).transform.localScale);
        Assert.All(Scene.Find("DOG").GetComponentsInChildren<Looker>(), l => Assert.True(l.enabled));

        // At 2.4 s the scenario is still off while the drawing music already plays, and 0.2 s
        // later it is on.
        Engine.Run(2.4f);
        Assert.False(Scene.Find("DOG/DrawScenario").activeSelf);
        var music = Scene.Get<AudioSource>("_fvtAuto_audioFon");
        Assert.True(music.isPlaying);
        Assert.Equal("drawing", music.clip.name);
        Engine.Run(0.2f);
        Assert.True(Scene.Find("DOG/DrawScenario").activeSelf);
        Scene.NoErrors();
    }

    [Fact]
    public void SmallScreenFlagFollowsRatioAndSize()
    {
        try
        {
            // A screen size of 10 gives [smallScreen] 0. The finally block puts 5.5 back so the
            // size does not carry into other tests.
            SysUtilsProxy.screenSize = 10;
            OpenDrawing();
            Assert.Equal(0, ScenarioPlayer.GetIntVar("[smallScreen]"));
        }
        finally { SysUtilsProxy.screenSize = 5.5f; }
    }

    [Fact]
    public void ColourButtonSetsTheMarkerAndSwapsTheSelection()
    {
        OpenDrawing();
        // The eraser is chosen first, so the colour tap must also clear MarkerIsEraser and stop
        // the eraser animation.
        Player.Tap("Eraser");
        Assert.True(Cas.MarkerIsEraser);
        Player.Tap("colors/green");
        Assert.Equal(new Color(0, 1, 0), Cas.MarkerColor);
        Assert.False(Cas.MarkerIsEraser);
        Assert.False(Scene.Get<Animation>("Eraser").isPlaying);
        // A positive Select speed plays a button's selection forward and a negative one plays it
        // back. Picking blue reverses green's selection.
        Assert.True(Select("colors/green").speed > 0);

        Player.Tap("colors/blue");
        Assert.Equal(new Color(0, 0, 1), Cas.MarkerColor);
        Assert.True(Select("colors/green").speed < 0);
        Assert.True(Select("colors/blue").speed > 0);
        Scene.NoErrors();
    }

    [Fact]
    public void InRandomModeTheColourInUseDoesNothingButAnotherLeavesRandomMode()
    {
        OpenDrawing();
        Player.Tap("random");
        // Single requires exactly one palette button to hold the colour random chose, and any
        // other button serves as the contrast.
        var picked = Scene.Find("colors").GetComponentsInChildren<DrawingButton>().Single(b => b.color == Cas.MarkerColor);
        var other = Scene.Find("colors").GetComponentsInChildren<DrawingButton>().First(b => b != picked);

        // Tapping the colour random already chose leaves random selected and the marker colour
        // unchanged.
        Player.Tap("colors/" + picked.name);
        Assert.True(Select("random").speed > 0);
        Assert.Equal(picked.color, Cas.MarkerColor);

        Player.Tap("colors/" + other.name);
        Assert.True(Select("random").speed < 0);
        Assert.True(Select("colors/" + picked.name).speed < 0);
        Assert.Equal(other.color, Cas.MarkerColor);
        Scene.NoErrors();
    }

    [Fact]
    public void RandomPicksAnotherColourAndMarksItOnTheRandomButton()
    {
        OpenDrawing();
        Transform active = Scene.Find("random/Active").transform;
        // Starts as transparent black so the first comparison has a value, and each tap must then
        // give a colour different from the one before.
        Color last = new Color(0, 0, 0, 0);
        for (int i = 0; i < 3; i++)
        {
            Player.Tap("random");
            Assert.NotEqual(last, Cas.MarkerColor);
            last = Cas.MarkerColor;
            // random/Active holds exactly one copy of the chosen button, named with (Clone). The
            // copy's collider and canExecute are off.
            var copy = Assert.Single(active.Cast<Transform>());
            string name = copy.name.Replace("(Clone)", "");
            Assert.Equal(Scene.Get<DrawingButton>("colors/" + name).color, Cas.MarkerColor);
            Assert.False(copy.GetComponent<BoxCollider2D>().enabled);
            Assert.False(copy.GetComponent<DrawingButton>().widgetSettings.canExecute);
            // The segment named after the chosen colour moves to z -5, and every other segment
            // sits at -1.
            foreach (Transform segment in Scene.Find("random/Segments").transform)
                Assert.Equal(segment.name == name ? -5 : -1, segment.localPosition.z);
        }

        // The next shape picks again: the step's trigger is taken once the random button's animation is over.
        ColourAndNext(1);
        Assert.False(ScenarioStages.Stage_Draw.trigger_random_color);
        Assert.Single(active.Cast<Transform>());
        Scene.NoErrors();
    }

    [Fact]
    public void EraserClearsTheSelectionsAndErases()
    {
        OpenDrawing();
        Player.Tap("colors/red");
        Player.Tap("DOG/DrawScenario/Shape_1");
        Player.Tap("random");
        // The chosen colour's button name, read from its copy under random/Active.
        string picked = Scene.Find("random/Active").transform.GetChild(0).name.Replace("(Clone)", "");

        Player.Tap("Eraser");
        Assert.True(Cas.MarkerIsEraser);
        Assert.True(Select("random").speed < 0);
        Assert.True(Select("colors/" + picked).speed < 0);
        // After 2 s the eraser plays Eraser_act, and a tap on the shape coloured earlier then
        // leaves it uncoloured.
        Engine.Run(2);
        Assert.True(Scene.Get<Animation>("Eraser").IsPlaying("Eraser_act"));

        Player.Tap("DOG/DrawScenario/Shape_1");
        Assert.False(Shape(1).coloured);
        Scene.NoErrors();
    }

    [Fact]
    public void ArrowsStepOnlyWhenPossibleAndNotInTransition()
    {
        OpenDrawing();
        // Both arrows start off, and a next tap with nothing coloured keeps shape 1 current.
        Assert.False(On("next"));
        Assert.False(On("prev"));
        Player.Tap("next");
        Assert.Equal(1, Current);

        Player.Tap("DOG/DrawScenario/Shape_1");
        Assert.True(On("next"));
        Player.Tap("next");
        Assert.Equal(2, Current);
        // Right after next the stage is in transition, so prev is off and its tap is ignored.
        // After 0.5 s prev is on while next is off with shape 2 uncoloured, and prev goes back to
        // shape 1.
        Assert.True(ScenarioStages.Stage_Draw.IsTransitionaryState);
        Assert.False(On("prev"));
        Player.Tap("prev");
        Assert.Equal(2, Current);

        Engine.Run(0.5f);
        Assert.True(On("prev"));
        Assert.False(On("next"));
        Player.Tap("prev");
        Assert.Equal(1, Current);
        Scene.NoErrors();
    }

    [Fact]
    public void CheatFinishesEveryLivingShapeWithoutDelays()
    {
        OpenDrawing();
        Player.Tap("cheat");
        // Every shape ends coloured and no longer living, and the cheat sets the zone fade and
        // accept delays to 0.
        Assert.All(Enumerable.Range(1, 3).Select(Shape), s => Assert.True(s.coloured && !s.IsLiving));
        Assert.Equal(0, Cas.ZoneFadeDuration);
        Assert.Equal(0, Cas.DelayBeforeAccept);
        Scene.NoErrors();
    }

    [Fact]
    public void EndOfDrawingPlaysTheActThenTheDanceStartsAtOnce()
    {
        string data = Scene.Start();
        Scene.Pick("PS_1");
        Engine.Run(4);
        // Colouring each of shapes 1 to 3 and moving on ends the drawing and creates DOG's
        // saved-texture folder.
        for (int i = 1; i <= 3; i++) ColourAndNext(i);

        Assert.True(Directory.Exists(data + "/SavedTextures/BelderoMiniDancing/Characters/DOG"));
        Assert.False(Scene.Get<AudioSource>("_fvtAuto_audioFon").isPlaying);
        Assert.True(Scene.Find("HomeButton").activeSelf);
        Assert.True(Scene.Get<Animation>("TopPanel").IsPlaying("TopPanel_out"));
        Assert.True(Scene.Get<Animation>("Palette").IsPlaying("BottomPanel_OUT"));
        Assert.True(Scene.Find("DOG/ActScenario").activeSelf);
        Assert.False(Scene.Find("DOG/DrawScenario").activeSelf);
        Assert.Single(Scene.Find("random/Active").transform.Cast<Transform>());

        // 0.6 s later the dance screen is up, with Home at y 860, the rec collider off and
        // [endact] at 0.
        Engine.Run(0.6f);
        Assert.False(Scene.Find("Drawing").activeSelf);
        Assert.True(Scene.Find("PlayingScene").activeSelf);
        Assert.Equal(860, Scene.Find("HomeButton/Home").transform.localPosition.y);
        Assert.False(Scene.Find("REC_mode/rec").GetComponent<CircleCollider2D>().enabled);
        Assert.Equal(0, ScenarioPlayer.GetIntVar("[endact]"));
        Scene.NoErrors();
    }
}
