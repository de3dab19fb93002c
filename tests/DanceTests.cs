/*
 * Covers the dance screen reached from DOG's choose screen. It checks the timed opening after the
 * fade, the radio that cycles three melodies and the figure buttons that switch the dance on a
 * beat. It also checks the Home button and the AudioFadeOut volume fades. ChooseDog starts the
 * scene with a saved DOG folder and picks PS_1, and OpenDance adds the dance tap and a 2 s wait.
 * Mechanism and Music are properties, so the DanceMechanism and AudioSource on DOG/Dance are
 * looked up again on each use.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

public class DanceTests
{
    /// <summary>Starts the scene with DOG (plate PS_1) coloured before and opens its choose screen.</summary>
    static void ChooseDog()
    {
        string data = Scene.Start();
        Directory.CreateDirectory(Path.Combine(data, "SavedTextures", "BelderoMiniDancing", "Characters", "DOG"));
        Scene.Pick("PS_1");
    }

    /// <summary>Taps dance on DOG's choose screen and waits until the dance screen is up.</summary>
    static void OpenDance()
    {
        ChooseDog();
        Player.Tap("dance");
        Engine.Run(2);
    }

    static DanceMechanism Mechanism => Scene.Find("DOG/Dance").GetComponent<DanceMechanism>();
    static AudioSource Music => Scene.Get<AudioSource>("DOG/Dance");

    [Fact]
    public void DanceOpensAfterTheFadeWithTheCharacterInPlace()
    {
        ChooseDog();
        // The original waits off screen, left of the centre, at its own height and depth.
        Scene.Find("DOG").transform.localPosition = new Vector3(-3000, 40, -5);
        Player.Tap("dance");
        Engine.Run(1.4f);
        Assert.False(Scene.Find("PlayingScene").activeSelf);

        // 1.4 s after the tap the playing screen is still off, and by 1.85 s it is on, so the
        // switch lands between the two.
        Engine.Run(0.45f);
        Assert.False(Scene.Find("CanvasGalleryScene").activeSelf);
        Assert.False(Scene.Find("ChooseScene").activeSelf);
        Assert.True(Scene.Find("PlayingScene").activeSelf);
        Assert.True(Scene.Find("HomeButton").activeSelf);
        // The dance screen starts on melody_1 with Dance_6, and the main background music is
        // stopped.
        Assert.Equal("melody_1", Music.clip.name);
        Assert.True(Music.isPlaying);
        Assert.False(Caltavel_StartScrn.Instance.bckg.isPlaying);
        Assert.Equal("Dance_6", Mechanism.curAnimBasic.anim_name);
        Assert.True(Scene.Get<Animation>("radio").IsPlaying("Melody_button_show"));
        Assert.True(Scene.Find("DOG").GetComponentInChildren<Looker>().enabled);
        Assert.Equal(0.75f, Scene.Find("DOG/Dance").transform.localScale.x, 3);

        // Five more seconds take DOG from x = -3000 to between 60 and 61. The y and z set before
        // the tap, 40 and -5, stay unchanged.
        Engine.Run(5);
        Assert.InRange(Scene.Find("DOG").transform.localPosition.x, 60f, 61f);
        Assert.Equal(40f, Scene.Find("DOG").transform.localPosition.y);
        Assert.Equal(-5f, Scene.Find("DOG").transform.localPosition.z);
        Scene.NoErrors();
    }

    [Fact]
    public void RadioFadesToTheNextMelodyAndMovesItsDot()
    {
        OpenDance();
        var radio = Scene.Find("radio");
        var dot = Scene.Find("radio/dot");
        Color before = radio.GetComponentInChildren<SetVertexColor>().color;

        // The radio changes colour on the tap itself. Its collider stays off until the new melody
        // has faded in, which is checked 0.78 s later.
        Player.Tap("radio");
        Assert.False(radio.GetComponent<BoxCollider2D>().enabled);
        Assert.NotEqual(before, radio.GetComponentInChildren<SetVertexColor>().color);
        Assert.True(Scene.Get<Animation>("radio/dot").IsPlaying("Dot_out"));
        Engine.Run(0.2f);
        // 0.2 s in, the old clip is still fading out: the volume is between the limits and the
        // clip is still melody_1.
        Assert.InRange(Music.volume, 0.01f, 0.99f);
        Assert.Equal("melody_1", Music.clip.name);
        Assert.Equal(-60f, dot.transform.localPosition.x);

        // Dot_out (0.25 s) and the fade-in (0.5 s) after it.
        Engine.Run(0.58f);
        Assert.Equal("melody_2", Music.clip.name);
        Assert.Equal(0f, dot.transform.localPosition.x);
        Assert.Equal(1f, Music.volume);
        Assert.True(radio.GetComponent<BoxCollider2D>().enabled);
        // userTouchRadio is set once the radio has been used.
        Assert.True(DanceHandHelper.Instance.userTouchRadio);

        Color second = radio.GetComponentInChildren<SetVertexColor>().color;
        Player.Tap("radio");
        Engine.Run(0.8f);
        Assert.Equal("melody_3", Music.clip.name);
        Assert.Equal(56f, dot.transform.localPosition.x);
        Assert.NotEqual(second, radio.GetComponentInChildren<SetVertexColor>().color);
        Player.Tap("radio");
        Engine.Run(0.8f);
        // Three taps cycle melody_1 → melody_2 → melody_3 → melody_1, with the dot at -60, 0, 56
        // and back at -60.
        Assert.Equal("melody_1", Music.clip.name);
        Assert.Equal(-60f, dot.transform.localPosition.x);
        Scene.NoErrors();
    }

    [Fact]
    public void FigureButtonSwitchesTheDanceOnABeatAndKeepsItThroughTheMusicLoop()
    {
        OpenDance();
        Player.Tap("B_2");
        Assert.True(Scene.Get<Animation>("B_2").IsPlaying("hourglass"));
        Assert.Equal("Dance_6", Mechanism.curAnimBasic.anim_name);

        // Melody of 8 s in 8 beats; a 2 s dance spans two beats and switches at the end of its loop.
        int frames = 0;
        while (Mechanism.curAnimBasic.anim_name != "Dance_1" && frames++ < 150) Engine.Step();
        // Subtracting one deltaTime takes the clock back one frame. The switch to Dance_1 must
        // fall within 0.02 s after a multiple of the 2 s dance length, counted from zeroTime.
        float elapsed = Time.time - Time.deltaTime - Mechanism.zeroTime;
        Assert.Equal("Dance_1", Mechanism.curAnimBasic.anim_name);
        Assert.InRange(elapsed % 2f, 0f, 0.02f);

        // After 8.3 s more the 8 s melody has restarted, so Music.time is well below elapsed.
        // Dance_1 still sits at elapsed mod 2: for elapsed 10.3, the music is near 2.3 and the
        // state time near 0.3.
        Engine.Run(8.3f);
        elapsed = Time.time - Time.deltaTime - Mechanism.zeroTime;
        Assert.True(Music.time < elapsed - 7, "the melody has looped");
        var state = Scene.Get<Animation>("DOG/Body/Anim")["Dance_1"];
        Assert.Equal(elapsed % 2f, state.time, 1);
        Scene.NoErrors();
    }

    [Fact]
    public void HomeFadesAndReloadsTheSceneWithTheMainMusic()
    {
        OpenDance();
        Player.Tap("Home");
        Assert.Equal(1, Fading.instance.direction);
        // Right after the tap only one load line exists, and the reload shows up only after the
        // 1.1 s fade.
        Assert.Single(Engine.Output, l => l == "Scene loaded: 2");

        Engine.Run(1.1f);
        Assert.Equal(2, Engine.Output.Count(l => l == "Scene loaded: 2"));
        Assert.Equal("main", Caltavel_StartScrn.Instance.bckg.clip.name);
        Assert.True(Caltavel_StartScrn.Instance.bckg.isPlaying);
        // The main music plays again from within 0.2 s of its start.
        Assert.InRange(Caltavel_StartScrn.Instance.bckg.time, 0f, 0.2f);
        Assert.True(Scene.Find("CanvasGalleryScene").activeSelf);
        Assert.False(Scene.Find("PlayingScene").activeSelf);
        Scene.NoErrors();
    }

    [Fact]
    public void FadesOutAndBackInToTheFirstLevelWithinTheFadeTime()
    {
        FieldInfo firstLevel = typeof(AudioFadeOut).GetField("tmpVolum", BindingFlags.NonPublic | BindingFlags.Static);
        // Clears the private static level through reflection before the test and again in finally.
        // This keeps a level recorded by another run of FadeOut from taking part here, and this
        // test's level from carrying into others.
        firstLevel.SetValue(null, -1f);
        try
        {
            OpenDance();
            var host = DanceUIController.Instance;
            Music.volume = 0.8f;
            // 0.8 fading over 1 s is near 0.4 after 0.5 s, and stopping the coroutine there leaves
            // that level.
            var fadeOut = host.StartCoroutine(AudioFadeOut.FadeOut(Music, 1f));
            Engine.Run(0.5f);
            Assert.Equal(0.4f, Music.volume, 1);
            host.StopCoroutine(fadeOut);

            Music.volume = 0.2f;
            host.StartCoroutine(AudioFadeOut.FadeOut(Music, 1f));
            Engine.Run(0.5f);
            int frames = 0;
            // Steps, capped at 90 frames, until the volume is back near 0.2. At the end of a
            // fade-out the level it began from is restored and playback stops.
            do Engine.Step(); while (Music.volume < 0.19f && frames++ < 90);
            Assert.Equal(0.2f, Music.volume, 3);
            Assert.False(Music.isPlaying);

            // The fade-in climbs to 0.8, the level seen by the first FadeOut, and not to 0.2. It
            // is near 0.4 halfway through the 1 s and 0.8 after it, with the music playing again.
            host.StartCoroutine(AudioFadeOut.FadeIn(Music, 1f));
            Engine.Run(0.5f);
            Assert.Equal(0.4f, Music.volume, 1);
            Engine.Run(0.55f);
            Assert.Equal(0.8f, Music.volume, 3);
            Assert.True(Music.isPlaying);
            Scene.NoErrors();
        }
        finally
        {
            firstLevel.SetValue(null, -1f);
        }
    }
}
