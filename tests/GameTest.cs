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

    /// <summary>In a paint popup: the second pattern and stickers 1 and 3, the first moved on the board and the other
    /// off it, then a tap on close.</summary>
    protected static void Paint(PaintPopUp popup)
    {
        var root = popup.container ? popup.container : popup.transform;
        Press(root, "Patterns/Pattern2");
        Press(root, "Stickers/Sticker1");
        Press(root, "Stickers/Sticker3");
        Run(0.5f);
        MoveStickers(popup.stickerContainer);
        Press(root, "CloseBtn");
    }

    /// <summary>Drags a paint popup's first sticker a little on its board and its second off it, then waits for
    /// the one dropped off to shrink away.</summary>
    protected static void MoveStickers(Transform stickers)
    {
        var board = stickers.position;
        Host.Drag(stickers.GetChild(0), board + new Vector3(1, -1, 0));
        Host.Drag(stickers.GetChild(1), board + new Vector3(6, 0, 0));
        Run(1.2f);
    }

    /// <summary>A player's tap on the button at that path under the object.</summary>
    protected static void Press(Component on, string button) => Host.Tap(on.transform.Find(button));

    protected static bool Logged(string line) => Debug.Logged.Contains(line);
}
