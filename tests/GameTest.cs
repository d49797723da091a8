using System;
using System.IO;
using Assets.Scripts;
using Assets.Scripts.Wind.Pattern;
using NativeExtensions.Core;
using NativeExtensions.PopUp;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Each test starts from a fresh engine, an empty save folder and the example's scenes.</summary>
public abstract class GameTest
{
    protected GameTest()
    {
        Singleton<PopUpGate>.Instance.Answer(PopUpGate.PopUpResult.Cancel);
        Host.Reset();
        Host.Platform = RuntimePlatform.LinuxPlayer;
        Host.PersistentDataPath = Path.Combine(Path.GetTempPath(), "frozen-targets-tests", Guid.NewGuid().ToString("N"));
        Scenes.Register();
    }

    protected static PlayerData Player { get { return DontDestroyOnLoadSingleton<PlayerData>.Instance; } }
    protected static PopUpGate PopUp { get { return Singleton<PopUpGate>.Instance; } }

    protected static void Load(string scene)
    {
        SceneManager.LoadScene(scene);
        Host.RunFrames(2);
    }

    protected static void TapAt(Vector3 world)
    {
        Host.Tap(Camera.main.WorldToScreenPoint(world));
        Host.Frame();
    }

    /// <summary>Brings a copy of the prefab into the current map, as the game places items.</summary>
    protected static GameObject Place(GameObject prefab, Vector3 position)
    {
        return GameManager.Instance.CreateItem(prefab, position, false);
    }
}
