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
}
