/*
 * Checks the gallery of character plates. This covers how the plates are built with locks and
 * pages, scrolling by drag and by page buttons, and the idle and on-beat animations. It also
 * covers promo icons placed from the PromoPosition preference, views that block input while open,
 * and the clone that flies out when a plate is picked. Plates are named PB, PS, PM in turn plus
 * their index, and only the last four carry a _lock. Some tests pass Scene.Start an action that
 * writes PlayerPrefs, and the built gallery reflects those values.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class GalleryTests
{
    static Color BodyColor(string plate) => Scene.Find(plate + "/Unit/Body/Body").GetComponent<SetVertexColor>().color;
    static float ContentY => Scene.Find("Content").transform.localPosition.y;
    /// <summary>
    /// n counts from 1: page 1 is child 0 of Pagination.
    /// </summary>
    static bool PageOn(int n) => Scene.Find("Pagination").transform.GetChild(n - 1).Find("On").gameObject.activeSelf;

    [Fact]
    public void GalleryBuildsPlatesCharactersLocksAndPages()
    {
        // At 0.3 s the last plate is still hidden and scrolling is off. By 4 s every plate is
        // active and scrolling is on.
        Scene.Start(0.3f);
        Assert.False(Scene.Find("PM_11").activeSelf);
        Assert.False(Scene.Get<ScrollRectMT>("ScrollView").enabled);
        Engine.Run(3.7f);
        var plates = Scene.Find("Content").transform.Cast<Transform>().ToList();
        Assert.Equal(SceneBuilder.Characters.Length, plates.Count);
        for (int i = 0; i < plates.Count; i++)
        {
            string name = plates[i].name;
            // Names follow the index: 0 is PB_0, 1 is PS_1, 2 is PM_2, 3 is PB_3, and so on. The
            // characters are scaled 1 on PB, 0.6 on PS and 0.8 on PM.
            Assert.Equal(new[] { "PB", "PS", "PM" }[i % 3] + "_" + i, name);
            Assert.True(plates[i].gameObject.activeSelf);
            var character = plates[i].Find("Unit/" + SceneBuilder.Characters[i]);
            Assert.Equal(name.StartsWith("PS") ? 0.6f : name.StartsWith("PM") ? 0.8f : 1f, character.localScale.x, 3);
            // Plate 0's bubbles are skipped, and from plate 1 on they take the plate's body
            // colour.
            if (i > 0) Assert.All(plates[i].Find("Unit/Bubbles").GetComponentsInChildren<SetVertexColor>(), b => Assert.Equal(BodyColor(name), b.color));
            var locked = plates[i].Find("Unit/Body/IN_Body/_lock");
            // With N plates, only indices N-4 to N-1 have a _lock, tinted like the body.
            Assert.Equal(i >= plates.Count - 4, locked != null);
            if (locked) Assert.Equal(BodyColor(name), locked.GetComponentInChildren<SetVertexColor>().color);
        }
        // The content is taller than two 1920 screens, and there are exactly two pages with page 1
        // lit.
        Assert.True(((RectTransform)Scene.Find("Content").transform).sizeDelta.y > 1920 * 2);
        Assert.True(Scene.Get<ScrollRectMT>("ScrollView").enabled);
        Assert.Equal(new[] { "Page_1", "Page_2" }, Scene.Find("Pagination").transform.Cast<Transform>().Select(t => t.name));
        Assert.True(PageOn(1));
        Assert.False(PageOn(2));
        Scene.NoErrors();
    }

    [Fact]
    public void PageButtonsScrollAndDraggingMarksThePage()
    {
        Scene.Start();
        // Dragging up by 1200 moves Content by 1200 and lights page 2 instead of page 1. The
        // dancing pool then includes LOSHADKA.
        Player.Drag("PM_5", 0, 1200);
        Assert.Equal(1200, ContentY, 1);
        Assert.True(PageOn(2));
        Assert.False(PageOn(1));
        Assert.Contains(Caltavel_StartScrn.Instance.randPersesAnim, a => a.GetComponentInParent<GalleryItemController>().name == "LOSHADKA");

        Player.Tap("Page_2");
        Engine.Run(2);
        // The last page ends the content 100 units above the bottom of the screen.
        Assert.InRange(Scene.Find("PM_11").transform.position.y - 250, -960 + 50, -960 + 200);

        Player.Tap("Page_1");
        // Scrolling is off while the page button scrolls and on again once it stops, with Content
        // back within 30 of 0.
        Assert.False(Scene.Get<ScrollRectMT>("ScrollView").enabled);
        Engine.Run(2);
        Assert.True(PageOn(1));
        Assert.False(PageOn(2));
        Assert.InRange(ContentY, -30, 30);
        Assert.True(Scene.Get<ScrollRectMT>("ScrollView").enabled);
        // Neither the drags nor the page taps pick a plate.
        Assert.False(Scene.Logged("CountPers"));
        Scene.NoErrors();
    }

    [Fact]
    public void IdleAnimationEveryFewSecondsUntilStopped()
    {
        Scene.Start();
        GalleryController.Instance.StartGalleryCoroutine();
        var units = Scene.Find("Content").GetComponentsInChildren<GalleryPlateController>().Select(p => p.transform.Find("Unit").GetComponent<Animation>()).ToList();
        // No Unit plays anim-Unit at 4.9 s, and exactly one does by 5.1 s. Its character is in
        // randPersesAnim, and its bubbles play 1.5 s later.
        Engine.Run(4.9f);
        Assert.DoesNotContain(units, u => u.IsPlaying("anim-Unit"));
        Engine.Run(0.2f);
        var unit = Assert.Single(units, u => u.IsPlaying("anim-Unit"));
        var item = unit.GetComponentInChildren<GalleryItemController>();
        Assert.Contains(item.objectForPlay.GetComponent<Animation>(), Caltavel_StartScrn.Instance.randPersesAnim);
        Engine.Run(1.5f);
        Assert.True(unit.transform.Find("Bubbles").GetComponent<Animation>().IsPlaying("anim-Bubbles"));

        // Once the coroutine is stopped, no idle animation starts during the next 6 s.
        GalleryController.Instance.StopGalleryCoroutine();
        Engine.Run(6);
        Assert.DoesNotContain(units, u => u.IsPlaying("anim-Unit"));
        Scene.NoErrors();
    }

    [Fact]
    public void MainScreenDanceOnTheBeatPausesWhilePicked()
    {
        Scene.Start(2.5f);
        var anims = Caltavel_StartScrn.Instance.persesAnim;
        float[] Times() => anims.Select(a => a[a.GetComponentInParent<GalleryItemController>().animationInGallery.name].time).ToArray();
        var before = Times();
        Engine.Run(0.5f);
        var moved = Enumerable.Range(0, anims.Length).Where(i => Times()[i] != before[i]).ToList();
        var dancer = anims[Assert.Single(moved)];
        Assert.Contains(dancer, Caltavel_StartScrn.Instance.randPersesAnim);
        // The beat is 16/16 = 1 s. The single moving dancer's time must match the time since the
        // music button's timeOfStart modulo one beat, to one decimal: 3.7 s since start means
        // about 0.7.
        float beat = 16f / 16;
        Assert.Equal((Time.time - Object.FindObjectOfType<MyAudioModeButton>().timeOfStart) % beat, Times()[moved[0]] % beat, 1);

        // The pick clears goCoroutine, and every dancer's time then stays frozen for a second.
        Player.Tap("PS_1");
        Assert.False(Caltavel_StartScrn.Instance.goCoroutine);
        before = Times();
        Engine.Run(1);
        Assert.Equal(before, Times());
        Scene.NoErrors();
    }

    [Fact]
    public void PromoIconsSwipeAndLanguageChange()
    {
        // "3,6" places PromoApp_1 at position 3 (plate PM_2) and PromoApp_2 at position 6 (plate
        // PM_5). The characters fill the other plates, with CROCODILE on PB_3.
        Scene.Start(4, () => PlayerPrefs.SetString("PromoPosition", "3,6"));
        Assert.NotNull(Scene.Find("PM_2/Unit/Body/IN_Body/PromoApp_1"));
        Assert.NotNull(Scene.Find("PM_5/Unit/Body/IN_Body/PromoApp_2"));
        Assert.NotNull(Scene.Find("PM_2/Unit/NewAppPromo(Clone)"));
        Assert.NotNull(Scene.Find("PB_3/Unit/CROCODILE"));

        // A drag on the promo plate opens nothing, and only a tap opens CrossPromotionView.
        Player.Drag("PM_2", 0, 300);
        Assert.False(Scene.Logged("UIView opened: CrossPromotionView"));
        Player.Tap("PM_2");
        Assert.True(Scene.Logged("UIView opened: CrossPromotionView"));
        Engine.Run(2.5f);

        // Switching to ru rebuilds the gallery without promo icons. Each plate holds its character
        // again, and the locks stay on the last four.
        Player.Language("ru");
        Engine.Run(1);
        Assert.Null(Object.FindObjectOfType<MTK.Services.CrossPromotion.PromoIconCopy>());
        var plates = Scene.Find("Content").transform.Cast<Transform>().ToList();
        Assert.Equal(SceneBuilder.Characters.Length, plates.Count);
        for (int i = 0; i < plates.Count; i++)
        {
            Assert.NotNull(plates[i].Find("Unit/" + SceneBuilder.Characters[i]));
            Assert.Null(plates[i].Find("Unit/NewAppPromo(Clone)"));
            Assert.Equal(i >= plates.Count - 4, plates[i].Find("Unit/Body/IN_Body/_lock") != null);
        }
        Assert.True(Scene.Find("Pagination").transform.childCount >= 2);
        Scene.NoErrors();
    }

    [Fact]
    public void PromoPositionsOutOfRangeAreDropped()
    {
        // Position 2 puts PromoApp_1 on PS_1, and 40 lies past the gallery and is dropped, so
        // Content has one plate more than there are characters.
        Scene.Start(4, () => PlayerPrefs.SetString("PromoPosition", "2,40"));
        Assert.NotNull(Scene.Find("PS_1/Unit/Body/IN_Body/PromoApp_1"));
        Assert.Null(Scene.Find("PromoApp_2(Clone)"));
        Assert.Equal(SceneBuilder.Characters.Length + 1, Scene.Find("Content").transform.childCount);
        Scene.NoErrors();
    }

    [Fact]
    public void MoreIconsThanSavedPositionsStillBuildTheGallery()
    {
        Scene.Start(0, () => PlayerPrefs.SetString("PromoPosition", "3"));
        // Only one position is saved but a second icon is added. The gallery still builds, with
        // PromoApp_1 on PM_2 and EZHIK on PB_12.
        Object.Instantiate(Scene.Find("PromoApp_1"), Scene.Find("PromoIcons").transform).name = "PromoApp_2";
        Engine.Run(4);
        Assert.NotNull(Scene.Find("PM_2/Unit/Body/IN_Body/PromoApp_1"));
        Assert.NotNull(Scene.Find("PB_12/Unit/EZHIK"));
        Scene.NoErrors();
    }

    [Fact]
    public void AViewBlocksTheGalleryUntilClosed_ALockTapDoesNotPick()
    {
        Scene.Start(4, () => PlayerPrefs.SetString("PromoPosition", "3"));
        Player.Tap("PM_2");
        Assert.True(Scene.Logged("UIView opened: CrossPromotionView"));
        // While the view is open the Wall collider is on and a drag leaves Content at 0. After the
        // view closes the same drag moves it by 300.
        Assert.True(Scene.Get<BoxCollider2D>("Wall").enabled);
        Player.Drag("PB_3", 0, 300);
        Assert.Equal(0, ContentY);
        Engine.Run(2);
        Assert.True(Scene.Logged("UIView closed: CrossPromotionView"));
        Assert.False(Scene.Get<BoxCollider2D>("Wall").enabled);
        Player.Drag("PB_3", 0, 300);
        Assert.Equal(300, ContentY, 1);

        Player.Tap("Page_2");
        Engine.Run(2);
        // Tapping PB_12 on page 2 opens InAppView instead of picking, so no CountPers is logged.
        Player.Tap("PB_12");
        Assert.True(Scene.Logged("UIView opened: InAppView"));
        Assert.False(Scene.Logged("CountPers"));
        Scene.NoErrors();
    }

    [Fact]
    public void TapAPlateFliesTheCloneToTheDrawingScreen_ADragDoesNot()
    {
        Scene.Start();
        // A drag of 100 and back picks nothing and returns the plate to where it began.
        Player.Drag("PS_1", 0, 100);
        Assert.False(Scene.Logged("CountPers"));
        Player.Drag("PS_1", 0, -100);

        var clone = Scene.Find("PS_1/Unit/DOG").transform;
        Vector3 start = clone.position;
        Player.Tap("PS_1");
        // The tap stores NameOfPers and a plate index below CountOfPlateInList, logs the pick and
        // raises Wall.
        Assert.Equal("DOG", PlayerPrefs.GetString("NameOfPers"));
        Assert.True(PlayerPrefs.GetInt("CountOfPlateInList") > 0);
        Assert.InRange(PlayerPrefs.GetInt("NumOfPlateInList"), 0, PlayerPrefs.GetInt("CountOfPlateInList") - 1);
        Assert.True(Scene.Logged("Analytics: CountPers {DOG: Picked}"));
        Assert.True(Scene.Get<BoxCollider2D>("Wall").enabled);
        Engine.Run(0.3f);
        Assert.True(Scene.Get<Animation>("PS_1").IsPlaying("Plate_open"));
        Engine.Run(0.5f);
        // At 0.8 s the clone is within 5 of x 0, lower than where it started and scaled above 0.8.
        // 3 s later the drawing screen is up.
        Assert.InRange(clone.position.x, -5, 5);
        Assert.True(clone.position.y < start.y && clone.localScale.x > 0.8f);
        Engine.Run(3);
        Assert.True(Scene.Find("Drawing").activeSelf);
        Assert.False(Scene.Find("ChooseScene").activeSelf);
        Scene.NoErrors();
    }
}
