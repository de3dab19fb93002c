/*
 * Drives single components inside a running scene: the tall-screen layout, a melody button, and
 * mesh colouring. Each test starts a fresh scene, builds or taps objects, advances the engine for
 * a set time, then checks positions, animations or mesh data.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class SmallPartsTests
{
    [Fact]
    public void TallScreenTurnsOnTheIphoneXLayout()
    {
        string data = Scene.Start();
        Directory.CreateDirectory(data + "/SavedTextures/BelderoMiniDancing/Characters/DOG");
        // Switching to a 1125 by 2436 screen after start, then stepping once, is expected to turn
        // the tall layout on.
        Screen.width = 1125;
        Screen.height = 2436;
        Engine.Step();
        Assert.True(Scene.Find("iPhoneXPos").activeSelf);
        Assert.NotNull(SetPosIphoneX.Instance);

        Scene.Pick("PS_1");
        var bubbles = Scene.Find("BubblesChoose(Clone)");
        Vector3 anchor = Scene.Find("MoveAnchor").transform.position;
        // The bubbles sit 300 units below the anchor, moved by the tall layout's offset.
        Assert.Equal(anchor.y - 300 + SetPosIphoneX.Instance.bubblesOffset.y, bubbles.transform.position.y);
        Engine.Run(1.1f);
        Assert.True(bubbles.GetComponent<Animation>().IsPlaying("BubblesCickle_iPhoneX"));

        // The drawing screen leaves the home icon where it is in the tall layout.
        Player.Tap("drawing");
        Engine.Run(2);
        Assert.True(Scene.Find("Drawing").activeSelf);
        // The drawing screen records the tall layout through the smallScreen variable.
        Assert.Equal(1, ScenarioPlayer.GetIntVar("[smallScreen]"));
        Assert.Equal(860, Scene.Find("HomeButton/Home").transform.localPosition.y);
        Scene.NoErrors();
    }

    [Fact]
    public void MelodyButtonMovesItsDotThroughThreePlaces()
    {
        Scene.Start(1);
        var radio = new GameObject("melody");
        // The 200 by 200 collider lets a tap on "melody" reach the button; the dot is a child so
        // its local x is the position checked.
        radio.transform.position = new Vector3(0, 0, -1500);
        radio.AddComponent<BoxCollider2D>().size = new Vector2(200, 200);
        var dot = new GameObject("dot");
        dot.transform.SetParent(radio.transform, false);
        var anim = dot.AddComponent<Animation>();
        anim.clips.Add(new AnimationClip { name = "Dot_out", length = 0.25f });
        anim.clips.Add(new AnimationClip { name = "Dot_in", length = 0.25f });
        radio.AddComponent<MelodyButton>().dot = dot;

        // Each tap plays Dot_out, and 0.3 seconds (past the 0.25 second clip) later the dot has
        // moved to the next place and Dot_in plays; the second wait lets Dot_in finish before the
        // next tap.
        foreach (float x in new[] { 0f, 56f, -60f })
        {
            Player.Tap("melody");
            Assert.True(anim.IsPlaying("Dot_out"));
            Engine.Run(0.3f);
            Assert.Equal(x, dot.transform.localPosition.x);
            Assert.True(anim.IsPlaying("Dot_in"));
            Engine.Run(0.3f);
        }
        Scene.NoErrors();
    }

    [Fact]
    public void RandomColorsSpawnsCopiesWithVerticalGradients()
    {
        Scene.Start(0.1f);
        var mesh = new Mesh { vertices = new[] { new Vector3(0, 0, 0), new Vector3(1, 0, 0), new Vector3(0, 1, 0), new Vector3(1, 1, 0) } };
        var go = new GameObject("gradient");
        // Components are added while the object is inactive, so the colouring starts only after
        // the mesh and item count are set.
        go.SetActive(false);
        go.AddComponent<MeshFilter>().sharedMesh = mesh;
        go.AddComponent<RandomColors>().items = 3;
        go.SetActive(true);
        Engine.Step();

        var all = Engine.Roots.Select(r => r.GetComponent<RandomColors>()).Where(r => r).ToList();
        // The original plus three copies makes four, each with its own mesh.
        Assert.Equal(4, all.Count);
        Assert.Equal(3, all.Count(r => r.name == "gradient(Clone)"));
        Mesh[] meshes = all.Select(r => r.GetComponent<MeshFilter>().mesh).ToArray();
        Assert.Equal(4, meshes.Distinct().Count());
        foreach (Mesh m in meshes)
        {
            Assert.Equal(4, m.colors.Length);
            // Vertices 0 and 1 lie at y 0 and vertices 2 and 3 at y 1, so equal pairs mean each
            // mesh changes colour only from bottom to top.
            Assert.Equal(m.colors[0], m.colors[1]);
            Assert.Equal(m.colors[2], m.colors[3]);
        }

        Color before = meshes[0].colors[0];
        Engine.Run(2.1f);
        // After 2.1 seconds the colours are expected to have changed.
        Assert.NotEqual(before, meshes[0].colors[0]);
        Scene.NoErrors();
    }
}
