/*
 * Checks the scene as built at start, and that a command that fails reports its reason while later
 * commands still run.
 */
using UnityEngine;
using Xunit;

public class StartTests
{
    [Fact]
    public void GalleryBuildsAndAFreePlateOpensTheDrawingScreen()
    {
        Scene.Start();
        Assert.Equal("CROCODILE", Scene.Find("PM_2/Unit").GetComponentInChildren<GalleryItemController>().name);
        Scene.Pick("PS_1");
        Assert.True(Scene.Find("Drawing").activeSelf);
        Assert.False(Scene.Find("CanvasGalleryScene").activeSelf);
        Scene.NoErrors();
    }

    [Fact]
    public void ACommandThatCantBeCarriedOutSaysWhyAndTheNextOneRuns()
    {
        Scene.Start();
        // Each failure message begins with the command and its argument, followed by the reason.
        Assert.Equal("tap NOPE: no object NOPE", Player.Command("tap NOPE"));
        Assert.Equal("drag PB_0: missing argument", Player.Command("drag PB_0"));
        Assert.StartsWith("wait x: ", Player.Command("wait x"));
        Assert.StartsWith("PB_0: active=True", Player.Command("show PB_0"));
    }
}
