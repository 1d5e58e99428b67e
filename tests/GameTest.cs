using UnityEngine;

/// <summary>Each test starts from a fresh install: no saved progress, no purchase, nothing asked of the services.</summary>
public abstract class GameTest
{
    protected GameTest()
    {
        PlayerPrefs.DeleteAll();
        PluginManager.Instance.SetAdRemovedForTest(false);
        AdsManager.Instance.Requests.Clear();
        ModuleManager.Instance.Entered.Clear();
        BasePageManager.sharedData.Clear();
    }

    /// <summary>Starts a scene as the engine does, with the map unlocked up to mapLevel.</summary>
    protected static void StartScene(string scene, int mapLevel = 1)
    {
        UnlockManager.instance.SetMapLevel(mapLevel);
        Host.Start(scene);
    }

    protected static void Run(float seconds) => FrameDriver.Run(seconds);

    protected static bool Logged(string line) => Debug.Logged.Contains(line);
}
