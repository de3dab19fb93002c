using UnityEngine;
using Xunit;

public class StartTests
{
    [Fact]
    public void GalleryBuildsAndAFreePlateOpensTheDrawingScreen()
    {
        Scene.Start();
        Assert.Equal("CROCODILE", Scene.Find("PS_2/Unit").GetComponentInChildren<GalleryItemController>().name);
        Scene.Pick("PM_1");
        Assert.True(Scene.Find("Drawing").activeSelf);
        Assert.False(Scene.Find("CanvasGalleryScene").activeSelf);
        Scene.NoErrors();
    }
}
