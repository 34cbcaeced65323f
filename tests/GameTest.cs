using System;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

/// <summary>
/// Each test gets a fresh scene: the engine reset, the host's layer table and scenes, its own
/// prefs file, the game's statics back to their defaults and a seeded Random. A message or
/// coroutine that threw fails the test.
/// </summary>
public abstract class GameTest : IDisposable
{
    readonly StringWriter log = new StringWriter();
    readonly TextWriter output = Console.Out;

    protected GameTest()
    {
        PlayerPrefs.Path = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid() + ".prefs");
        Host.Setup();
        MoneyCounter.Held = 0;
        Difficulty.Value = 0;
        MyInput.LoadBindings();
        Volume.Music = Volume.Effects = Volume.Steps = 1;
        UnityEngine.Random.InitState(7);
        Console.SetOut(log);
    }

    public void Dispose()
    {
        File.Delete(PlayerPrefs.Path);
        Console.SetOut(output);
        output.Write(log);
        Assert.DoesNotContain("Exception:", log.ToString());
    }

    /// <summary>
    /// Loads the example's level and returns its player, started.
    /// </summary>
    protected static PlatformingController Level()
    {
        SceneManager.LoadScene("StartingArea");
        Frames(2);
        return UnityEngine.Object.FindObjectOfType<PlatformingController>();
    }

    protected static void Frames(int count)
    {
        for (int i = 0; i < count; i++)
        {
            Engine.Frame();
        }
    }

    protected static void Hold(int frames, params KeyCode[] keys)
    {
        Array.ForEach(keys, Input.Press);
        Frames(frames);
        Array.ForEach(keys, Input.Release);
    }
}
