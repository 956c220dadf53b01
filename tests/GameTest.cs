using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using Object = UnityEngine.Object;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test starts the game afresh, as a new launch would: the engine stand-in, AppController's static
// state as its field initializers set it and an empty save folder; the example's host builds the scenes the game loads.
public abstract class GameTest : IDisposable
{
    protected GameTest()
    {
        Restart();
        Host.DataPath = Directory.CreateTempSubdirectory().FullName;
    }

    public void Dispose() => Directory.Delete(Host.DataPath, true);

    protected static string SavePath => Path.Combine(Host.DataPath, "progress.dat");

    // A new launch on the same save folder.
    protected static void Restart()
    {
        Host.Reset();
        foreach (var field in typeof(AppController).GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
            field.SetValue(null, field.FieldType.IsValueType ? Activator.CreateInstance(field.FieldType) : null);
        AppController.Levels = new Dictionary<string, LevelStruct>();
        AppController.LastLevelPickerPosition = 0;
        AppController.IsHanging = true;
        typeof(AppController).GetField("_adFrequency", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, 15);
        SceneManager.sceneLoaded += Scenes.Build;
    }

    // Loads a scene at the end of a frame, then runs the frame that starts its scripts.
    protected static void Load(string scene)
    {
        SceneManager.LoadScene(scene);
        Host.Frame();
        Host.Frame();
    }

    protected static string Scene => SceneManager.GetActiveScene().name;

    protected static T Find<T>(string name = null) where T : Object => Scenes.Find<T>(name);

    protected static void Tap(Vector3 world)
    {
        var point = Scenes.ScreenPoint(world);
        Host.Touch(point.x, point.y);
        Host.Frame();
        Host.Release();
        Host.Frame();
    }

    // Section1's picker, then Level1 entered from it.
    protected static Player EnterLevel1()
    {
        Load("Section1");
        AppController.EnterLevel("Level1");
        Load("Level1");
        return Find<Player>();
    }

    protected static void AssertNear(Vector3 expected, Vector3 actual) => Assert.True((expected - actual).magnitude < 1e-3f, $"{expected} != {actual}");
}
