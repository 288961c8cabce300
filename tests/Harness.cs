// Test helper: starts the program as player/ does (its scenes, its command layer) on a fresh
// PlayerPrefs file, with the game's singletons cleared. The engine is one global state, so tests run
// one at a time.
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

static class Harness
{
    public static string PrefsFile;

    /// <summary>Starts at scene 0, or at the named scene; a new run keeps the same prefs file unless fresh.</summary>
    public static void Boot(string scene = null, bool fresh = true)
    {
        if (fresh || PrefsFile == null)
            PrefsFile = Path.Combine(Path.GetTempPath(), "prefs-" + Guid.NewGuid().ToString("N") + ".txt");
        Environment.SetEnvironmentVariable("PLAYERPREFS_FILE", PrefsFile);
        Engine.Reset();
        typeof(StateManager).GetField("_instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
        Unibiller.ResetForTest();
        Scenes.RegisterAll();
        if (scene == null) Engine.LoadScene(0); else Engine.LoadScene(scene);
    }

    /// <summary>Runs command lines as typed into the player; returns what they printed.</summary>
    public static string Do(params string[] lines) => string.Join("\n", lines.Select(Commands.Run));

    public static T Manager<T>() where T : Component => GameObject.FindWithTag("manager").GetComponent<T>();

    /// <summary>Fails on any exception the game's scripts threw and the engine logged.</summary>
    public static void NoExceptions() =>
        Assert.DoesNotContain(Engine.Log, l => l.Contains("Exception"));
}
