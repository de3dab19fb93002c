/*
 * Drives the choose screen that opens when a character coloured before is picked from the gallery.
 * It checks the screen's buttons, the bubble colours and the alternating hint animations, and
 * where the back, drawing and dance buttons and the character itself lead. Every test starts from
 * ChooseDog, which makes a saved-texture folder for DOG, taps plate PS_1 and steps frames until
 * ChooseScene is active. Every test ends with Scene.NoErrors.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class ChooseTests
{
    /// <summary>DOG was coloured before, so picking it opens the choose screen.</summary>
    static void ChooseDog()
    {
        string data = Scene.Start();
        // The folder is made after Scene.Start returns the data root and before the tap, so it
        // already exists when PS_1 is picked.
        Directory.CreateDirectory(Path.Combine(data, "SavedTextures/BelderoMiniDancing/Characters/DOG"));
        Player.Tap("PS_1");
        while (!Scene.Find("ChooseScene").activeSelf) Engine.Step();
    }

    static Animation AnimOf(string name) => Scene.Get<Animation>(name);

    [Fact]
    public void ShownWithButtonsBubblesAndAlternatingHints()
    {
        ChooseDog();
        foreach (var b in new[] { "dance", "drawing", "back_button" })
            Assert.True(Scene.Get<BoxCollider2D>(b).enabled && Scene.Find(b).activeInHierarchy);
        var body = Scene.Find("PS_1/Unit/Body/Body").GetComponent<SetVertexColor>().color;
        var bubbles = Scene.Find("BubblesChoose(Clone)");
        Assert.All(bubbles.GetComponentsInChildren<SetVertexColor>(), b => Assert.Equal(body, b.color));
        Assert.True(bubbles.GetComponent<Animation>().IsPlaying("Bubbles"));

        // After 159 frames the Krokodil_Pers hint is still idle, and on the 160th it plays. Kist
        // then follows 160 frames later, so the two hints take turns at that frame interval.
        for (int i = 0; i < 159; i++) Engine.Step();
        Assert.False(AnimOf("Krokodil_Pers").isPlaying);
        Engine.Step();
        Assert.True(AnimOf("Krokodil_Pers").IsPlaying("Krokodil"));
        for (int i = 0; i < 159; i++) Engine.Step();
        Assert.False(AnimOf("Kist").isPlaying);
        Engine.Step();
        Assert.True(AnimOf("Kist").IsPlaying("Kist"));
        Scene.NoErrors();
    }

    [Fact]
    public void BackReturnsTheCloneAndFreesTheGallery()
    {
        ChooseDog();
        Engine.Run(1);
        Player.Tap("back_button");
        Assert.True(AnimOf("dance").IsPlaying("2scrButton_IN"));
        Assert.True(AnimOf("BubblesChoose(Clone)").IsPlaying("Bubbles"));
        // 1.1 s after the back tap the gallery is active again and the plate closes. 1.9 s later
        // the DOG clone is back on the plate at (0, -40, -50) with the plate's 0.6 scale, and the
        // Wall collider is off.
        Engine.Run(1.1f);
        Assert.True(Scene.Find("CanvasGalleryScene").activeSelf);
        Assert.False(Scene.Find("ChooseScene").activeSelf);
        Assert.True(AnimOf("PS_1").IsPlaying("Plate_close"));
        Engine.Run(1.9f);
        var clone = Scene.Find("PS_1/Unit/DOG").transform;
        Assert.Equal(new Vector3(0, -40, -50), clone.localPosition);
        Assert.Equal(0.6f, clone.localScale.x, 3);
        Assert.False(Scene.Get<BoxCollider2D>("Wall").enabled);
        Assert.True(Caltavel_StartScrn.Instance.goCoroutine);
        var anims = Caltavel_StartScrn.Instance.randPersesAnim;
        // Sums the current times of the gallery animations of the randomly dancing characters. A
        // change over 0.2 s shows that the main-screen dance runs again once goCoroutine is set.
        float Sum() => anims.Sum(a => a[a.GetComponentInParent<GalleryItemController>().animationInGallery.name].time);
        float before = Sum();
        Engine.Run(0.2f);
        Assert.NotEqual(before, Sum());
        Scene.NoErrors();
    }

    [Fact]
    public void DrawingButtonOpensTheDrawingScreen()
    {
        ChooseDog();
        Player.Tap("drawing");
        // The analytics line is checked right after the tap, before the 2 s wait for the screen
        // change.
        Assert.True(Scene.Logged("Analytics: RepeatMiniGame {Drawing: Picked}"));
        Engine.Run(2);
        Assert.True(Scene.Find("Drawing").activeSelf);
        Assert.False(Scene.Find("ChooseScene").activeSelf);
        Scene.NoErrors();
    }

    [Fact]
    public void DanceButtonFadesShrinksBigCharactersAndOpensTheDance()
    {
        ChooseDog();
        Player.Tap("dance");
        Assert.Equal(1, Fading.instance.direction);
        Assert.True(Scene.Logged("Analytics: RepeatMiniGame {Playing: Picked}"));
        // The dance tap scales DOG's Caltavel_Info object to 0.75 at once, before the screen
        // changes.
        Assert.Equal(0.75f, Scene.Find("Characters/DOG").GetComponentInChildren<Caltavel_Info>().transform.localScale.x, 3);
        Engine.Run(2);
        Assert.True(Scene.Find("PlayingScene").activeSelf);
        Assert.False(Scene.Find("ChooseScene").activeSelf);
        Scene.NoErrors();
    }

    [Fact]
    public void TappingTheCharacterPlaysItsGalleryAnimation()
    {
        ChooseDog();
        Player.Tap("PS_1/Unit/DOG");
        Assert.True(Scene.Get<Animation>("PS_1/Unit/DOG/Body/Anim").IsPlaying("Gallery_DOG"));
        // Tapping the character plays Gallery_DOG but logs no RepeatMiniGame event, unlike the
        // drawing and dance buttons.
        Assert.False(Scene.Logged("RepeatMiniGame"));
        Scene.NoErrors();
    }
}
