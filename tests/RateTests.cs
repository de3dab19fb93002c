/*
 * Tests when the rate prompt is shown, how its view leads home, and the purchase-time analytics.
 * CheckShowRate writes [showRate] and calls GameController's CheckShowRate through reflection, so
 * each call also moves the PlayerPrefs counters it reads. With [showRate] set, Chancer counts up
 * against ViewRate. Otherwise ChancerTwo counts against ViewRateNotDraw, and a FirstRate countdown
 * runs ahead of both. Loads counts the "Scene loaded: 2" lines.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

public class RateTests
{
    static GameController Game => GameController.Instance;

    static object Call(string method) =>
        typeof(GameController).GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).Invoke(Game, null);

    static bool CheckShowRate(int showRate = 0)
    {
        ScenarioPlayer.SetIntVar("[showRate]", showRate);
        return (bool)Call("CheckShowRate");
    }

    static int Loads => Engine.Output.Count(l => l == "Scene loaded: 2");

    [Fact]
    public void CheckShowRateNeedsTheReviewServiceAndConsumesShowRate()
    {
        Scene.Start(1, () => PlayerPrefs.SetInt("ViewRate", 1));
        // Without the review service allowed the result is false, yet [showRate] is still set back
        // to 0 and Chancer is never written.
        Assert.False(CheckShowRate(1));
        Assert.Equal(0, ScenarioPlayer.GetIntVar("[showRate]"));
        Assert.False(PlayerPrefs.HasKey("Chancer"));

        ReviewRequestProxy.AllowForTest(true);
        PlayerPrefs.SetInt("mtk_ReviewButton", 1);
        // With the service allowed, mtk_ReviewButton 1 still gives false. With 0 the result is
        // true and Chancer becomes 1.
        Assert.False(CheckShowRate(1));

        PlayerPrefs.SetInt("mtk_ReviewButton", 0);
        Assert.True(CheckShowRate(1));
        Assert.Equal(1, PlayerPrefs.GetInt("Chancer"));
        Assert.Equal(0, ScenarioPlayer.GetIntVar("[showRate]"));
        Scene.NoErrors();
    }

    [Fact]
    public void FirstRateCountsDownBeforeTheCounters()
    {
        Scene.Start(1, () => { PlayerPrefs.SetInt("FirstRate", 3); PlayerPrefs.SetInt("ViewRateNotDraw", 99); });
        ReviewRequestProxy.AllowForTest(true);
        // FirstRate 3 counts down once per call: 3→2 false, 2→1 false, 1→0 true, with ChancerTwo
        // untouched. Only the next call starts ChancerTwo at 1.
        Assert.False(CheckShowRate());
        Assert.False(CheckShowRate());
        Assert.True(CheckShowRate());
        Assert.Equal(0, PlayerPrefs.GetInt("FirstRate"));
        Assert.False(PlayerPrefs.HasKey("ChancerTwo"));
        Assert.False(CheckShowRate());
        Assert.Equal(1, PlayerPrefs.GetInt("ChancerTwo"));
    }

    [Fact]
    public void ShowRateFlagPicksChancerAgainstViewRateElseChancerTwoAgainstViewRateNotDraw()
    {
        Scene.Start(1, () => { PlayerPrefs.SetInt("ViewRate", 2); PlayerPrefs.SetInt("ViewRateNotDraw", 3); });
        ReviewRequestProxy.AllowForTest(true);
        // ViewRate is 2 and ViewRateNotDraw is 3. Calls with showRate 1 raise Chancer to 1
        // (false), then 2 (true). Plain calls raise ChancerTwo to 1 and 2 (false), then 3 (true).
        // The counters stay at 2 and 3 afterwards.
        Assert.False(CheckShowRate(1));
        Assert.False(CheckShowRate());
        Assert.True(CheckShowRate(1));
        Assert.False(CheckShowRate());
        Assert.True(CheckShowRate());
        Assert.Equal(2, PlayerPrefs.GetInt("Chancer"));
        Assert.Equal(3, PlayerPrefs.GetInt("ChancerTwo"));
    }

    [Fact]
    public void HomeWhenDueShowsTheRateViewAndItsCloseGoesHome()
    {
        // ChancerTwo 1 against ViewRateNotDraw 2 makes the Home tap the due check.
        string data = Scene.Start(4, () => { PlayerPrefs.SetInt("ViewRateNotDraw", 2); PlayerPrefs.SetInt("Chancer", 5); PlayerPrefs.SetInt("ChancerTwo", 1); });
        Directory.CreateDirectory(Path.Combine(data, "SavedTextures", "BelderoMiniDancing", "Characters", "DOG"));
        Scene.Pick("PS_1");
        Player.Tap("dance");
        Engine.Run(2);
        ReviewRequestProxy.AllowForTest(true);

        // Home shows Rate_App_Menu at the container origin and sets both counters to 0. It does
        // not reload even after 10.1 s, and the Home collider stays off.
        Player.Tap("Home");
        var view = Scene.Find("UIContainer").transform.Cast<Transform>().Single().gameObject;
        Assert.Equal("Rate_App_Menu(Clone)", view.name);
        Assert.Equal(Vector3.zero, view.transform.localPosition);
        Assert.Equal(0, PlayerPrefs.GetInt("Chancer"));
        Assert.Equal(0, PlayerPrefs.GetInt("ChancerTwo"));
        Engine.Run(10.1f);
        Assert.Equal(1, Loads);
        Assert.False(Scene.Get<BoxCollider2D>("Home").enabled);

        // Close removes the view and starts the fade, and the reload follows 1.1 s later.
        Player.Tap("close");
        Assert.Equal(0, Scene.Find("UIContainer").transform.childCount);
        Assert.Equal(1, Fading.instance.direction);
        Engine.Run(1.1f);
        Assert.Equal(2, Loads);
        Assert.True(Caltavel_StartScrn.Instance.bckg.isPlaying);
        Scene.NoErrors();
    }

    [Fact]
    public void RateType3FromDrawingTurnsHelpersOffAndGoesHomeAtOnce()
    {
        Scene.Start(4, () => PlayerPrefs.SetInt("RateType", 3));
        Scene.Pick("PS_1");
        Engine.Run(3);
        // The success broadcast from drawing loads nothing yet: Loads is still 1 after 1.1 s.
        Messenger.Broadcast("mg_pgSuccess");
        Engine.Run(1.1f);
        Assert.Equal(1, Loads);

        // From drawing, RateType 3 hides DOG and turns off the drawing controller, the hint
        // animator and the camera script. It sets the camera size to 1120, puts the menu outside
        // UIContainer and reloads 1.1 s later without a close tap.
        Call("ShowRate");
        Assert.False(Scene.Find("DOG").activeSelf);
        Assert.False(Scene.Get<DrawingUIController>("Drawing").enabled);
        Assert.False(Camera.main.GetComponentInChildren<DrawableHintAnimator>().enabled);
        Assert.False(Camera.main.GetComponent<Caltavel_SuperCamera>().enabled);
        Assert.Equal(1120f, Camera.main.orthographicSize);
        Assert.Equal(0, Scene.Find("UIContainer").transform.childCount);
        Assert.NotNull(GameObject.Find("Rate_App_Menu(Clone)"));
        Engine.Run(1.1f);
        Assert.Equal(2, Loads);
        Scene.NoErrors();
    }

    /// <summary>
    /// With isFirstZapusk 1 the event is 1_purchaseTime with minute groups, and with 0 it is
    /// purchaseTime with hour and day groups. For example, 45 minutes gives "30-60 Minutes" and 5
    /// days gives "3-7 days".
    /// </summary>
    [Theory]
    [InlineData(1, 5, "1_purchaseTime", "0-10 Minutes")]
    [InlineData(1, 45, "1_purchaseTime", "30-60 Minutes")]
    [InlineData(1, 90, "1_purchaseTime", "1-2 Hours")]
    [InlineData(1, 150, "1_purchaseTime", "2-4 Hours")]
    [InlineData(0, 200, "purchaseTime", "1-5 hour")]
    [InlineData(0, 5 * 24 * 60, "purchaseTime", "3-7 days")]
    public void PurchaseSendsTheTimeGroupSinceTheFirstLaunch(int firstZapusk, int minutesAgo, string eventName, string group)
    {
        Scene.Start(1, () =>
        {
            PlayerPrefs.SetInt("isFirstZapusk", firstZapusk);
            // The first launch is written in the round-trip "o" format, minutesAgo before now.
            PlayerPrefs.SetString("Total_FirstLaunchTime", DateTime.Now.AddMinutes(-minutesAgo).ToString("o"));
        });
        Messenger.Broadcast<string, GameObject>("mg_iapUnlockProductComplete", "", null);
        Assert.Contains("Analytics: " + eventName + " {TimeGroup: " + group + "}", Engine.Output);
        // Exactly one purchaseTime line is logged, so the two event names never both fire.
        Assert.Single(Engine.Output, l => l.Contains("purchaseTime"));
    }
}
