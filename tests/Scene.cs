// Runs the scene that play/ builds, for the tests: a fresh engine and data folder each time, quiet output.
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public static class Scene
{
    /// <summary>Builds the scene (with the saved prefs the setup gives) and runs it for the given seconds.</summary>
    static string data;

    public static string Start(float seconds = 4, Action savedPrefs = null)
    {
        Engine.Echo = false;
        if (data != null) Directory.Delete(data, true);
        data = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(data);
        Screen.width = 1080;
        Screen.height = 1920;
        ScenarioPlayer.ResetVars();
        ReviewRequestProxy.AllowForTest(false);
        SceneBuilder.Start(data, savedPrefs);
        Engine.Run(seconds);
        return data;
    }

    public static GameObject Find(string name) => Player.Find(name);
    public static T Get<T>(string name) where T : Component => Player.Find(name).GetComponent<T>();
    public static bool Logged(string text) => Engine.Output.Any(l => l.Contains(text));

    /// <summary>The scripts ran without an exception.</summary>
    public static void NoErrors() => Assert.Empty(Engine.Errors.Select(e => e.ToString()));

    /// <summary>Taps the plate and waits until the character has arrived and its screen is up.</summary>
    public static void Pick(string plate)
    {
        Player.Tap(plate);
        Engine.Run(4);
    }
}
