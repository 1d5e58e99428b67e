/*
 * Plays Level 2 (bike repair) end to end on the "Level2" scene through simulated drags, rubs and
 * taps, then checks progress events, sprites, saved unlock state and log lines. The step helpers
 * build on each other: StartGame waits out the story, each tool helper performs one tool's job and
 * then waits long enough for its animations, and PlayAllTools chains them in the order the level
 * expects. Every check reads either live scene objects through View or the Debug.Logged lines the
 * game writes. The waits are tuned to the game's timings, so shortening one can leave a later step
 * acting on a scene that has not settled.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class Level2Tests : GameTest
{
    static RepairGameViewController View => RepairPageManager.Instance.gameViewController;
    /// <summary>
    /// Tools are numbered from 1 here, so Tool(1) is View.tools[0] and Tool(5), the pump, is
    /// View.tools[4].
    /// </summary>
    static CollisionTriggerTool Tool(int n) => View.tools[n - 1].GetComponent<CollisionTriggerTool>();
    static T Popup<T>(string name) => GameObject.Find(name).GetComponent<T>();
    /// <summary>
    /// Counts exact matches only; a line with extra text after it is not counted.
    /// </summary>
    static int Count(string line) => Debug.Logged.Count(l => l == line);

    // Level 2 reached from the map, its story told and the tool bar in.
    static void StartGame(int mapLevel = 2)
    {
        StartScene("Level2", mapLevel);
        Run(6);
    }

    // A player's finger rubbing the tool on each patch for a while.
    static void Rub(CollisionTriggerTool tool)
    {
        // Rubs over every patch of the tool in turn; the wait lets the fade-out and the completion
        // check finish before the next tool starts.
        Host.Rub(tool, 110, tool.targets.Select(t => t.transform.position).ToArray());
        Run(2.5f);
    }

    static void FitGear()
    {
        // Dropping the gear tool on its spot opens the jigsaw popup; the 1.5 s wait lets it appear
        // before GameObject.Find looks it up.
        Host.Drag(Tool(3), Tool(3).targets[0].transform.position);
        Run(1.5f);
        foreach (var piece in Popup<JigsawSecondPopController>("JigsawGearPopup").pieces)
        {
            // Each piece is dragged to its own first target; the 4 s afterwards covers the popup
            // closing after the last piece.
            Host.Drag(piece, piece.targets[0].transform.position);
        }
        Run(4);
    }

    static BikePaintPopupController OpenPaint()
    {
        Host.Drag(Tool(4), Tool(4).targets[0].transform.position);
        Run(2);
        // Looked up by name after the wait, so the popup has to be open by then or Find returns
        // null and GetComponent throws.
        return Popup<BikePaintPopupController>("PaintBikePopup");
    }

    static void DropPump()
    {
        // Only places the pump; the 1 s wait is what makes the inflator ready to take taps (see
        // Pumps_BeforeTheInflatorIsReady_DoNothing).
        Host.Drag(Tool(5), Tool(5).targets[0].transform.position);
        Run(1);
    }

    static void Pump(int times)
    {
        for (var i = 0; i < times; i++)
        {
            // One tap per frame of the tyre, spaced 0.2 s apart; the closing 2.5 s lets the last
            // frame end the tool.
            Host.Tap(View.inflator);
            Run(0.2f);
        }
        Run(2.5f);
    }

    static void PlayAllTools()
    {
        Rub(Tool(1));
        Rub(Tool(2));
        FitGear();
        // The paint popup is closed straight away without painting, which is enough to finish the
        // paint tool.
        Press(OpenPaint(), "CloseBtn");
        Run(2.5f);
        DropPump();
        Pump(3);
    }

    [Fact]
    public void Level2_PlaysThroughFromStoryToPresent()
    {
        // Records each progress event as (tool name, fraction) so the exact sequence can be
        // compared later.
        var progress = new List<(object, float)>();
        System.Action<object[]> onProgress = args => progress.Add((args[0], (float)args[1]));
        // Subscribed before StartGame so no event is missed; the finally block removes it so later
        // tests are not affected.
        Messenger.AddListener("event_set_progress_indicator_progress", onProgress);
        try
        {
            StartGame();
            Assert.True(Logged("story line: Level2Story line 3"));
            Assert.True(RepairPageManager.Instance.uiController.firstBar.gameObject.activeSelf);

            Rub(Tool(1));
            Rub(Tool(2));
            // Tool 1 reports at half its patches and again when all are done, giving 0.5 and 1,
            // while Tool 2 reports only 1.
            Assert.Equal(new (object, float)[] { ("Tool1", 0.5f), ("Tool1", 1f), ("Tool2", 1f) }, progress);
            // Every rubbed patch ends fully transparent (alpha 0).
            Assert.All(Tool(1).targets.Concat(Tool(2).targets), p => Assert.Equal(0, p.GetComponent<SpriteRenderer>().color.a));

            FitGear();
            Assert.True(Logged("popup closed: JigsawGearPopup"));
            // The gear spot's second sibling is switched on once the jigsaw closes.
            Assert.True(Tool(3).targets[0].transform.parent.GetChild(1).gameObject.activeSelf);

            var paint = OpenPaint();
            var canvas = paint.bandagePaint.canvasMat.mainTexture;
            Paint(paint);
            Run(2.5f);
            Assert.True(View.bike.gameObject.activeSelf);
            // Assert.Same checks that the bike painter shows the very texture object painted in
            // the popup, not an equal copy.
            Assert.Same(canvas, View.bikePainter.canvasMat.mainTexture);
            Assert.Equal("Pattern2", View.bikePattern.sprite.name);
            Assert.Equal("Sticker1", View.stickerContainer.GetComponentsInChildren<SpriteRenderer>().Single().sprite.name);

            DropPump();
            Pump(3);
            var tyre = Tool(5).targets[0].GetComponent<DisplaySpriteFrames>();
            // Three taps bring the tyre to frame 3, the frame that completes the pump.
            Assert.Equal(3, tyre.displayIndex);
            Assert.False(View.inflator.gameObject.activeSelf);
            Assert.True(RepairPageManager.Instance.uiController.firstBar.gameObject.activeSelf);
            Assert.All(View.tools, t => Assert.True(t.Complete));

            Run(8);
            // Unity's overloaded == makes a destroyed bike compare equal to null.
            Assert.True(View.bike == null);
            Assert.True(Logged("story line: Level2FinishStory line 2"));
            // Finishing Level 2 raises the saved map level from 2 to 3 and counts one completed
            // level.
            Assert.Equal(3, UnlockManager.instance.GetUnlockMapLevel());
            Assert.Equal(1, UnlockManager.instance.GetLvCompleteCount());
            Assert.True(Logged("popup open: PresentPopup"));
        }
        finally
        {
            Messenger.RemoveListener("event_set_progress_indicator_progress", onProgress);
        }
    }

    // Each pump shows the tyre's next frame; the last frame ends the tool, and more pumps change nothing.
    [Theory]
    [InlineData(2, 2, false)]
    [InlineData(3, 3, true)]
    [InlineData(5, 3, true)]
    public void Pumps_FillTheTyreFrameByFrame(int pumps, int frame, bool done)
    {
        StartGame();
        DropPump();
        Pump(pumps);
        Assert.Equal(frame, Tool(5).targets[0].GetComponent<DisplaySpriteFrames>().displayIndex);
        Assert.Equal(done, View.tools[4].Complete);
        Assert.Equal(!done, View.inflator.gameObject.activeSelf);
        Assert.Equal(done, RepairPageManager.Instance.uiController.firstBar.gameObject.activeSelf);
    }

    [Fact]
    public void Pumps_BeforeTheInflatorIsReady_DoNothing()
    {
        StartGame();
        Host.Drag(Tool(5), Tool(5).targets[0].transform.position);
        // Tapped with no wait after the drop, before the inflator is ready, so the tyre has to
        // stay on frame 0.
        Host.Tap(View.inflator);
        Run(1);
        Assert.Equal(0, Tool(5).targets[0].GetComponent<DisplaySpriteFrames>().displayIndex);
    }

    // The idle laugh plays every 12 s of play from the end of the story.
    [Fact]
    public void Laugh_PlaysEvery12SecondsOnceTheGameStarts()
    {
        StartScene("Level2", 2);
        var started = false;
        Run(0.1f);
        // Subscribed 0.1 s in, once the story exists but before it can end, so the moment of the
        // end is caught.
        View.story.OnStoryEnd += () => started = true;
        while (!started)
        {
            // Steps one frame at a time, so the 12 s clock below starts on the exact frame the
            // story ended.
            FrameDriver.RunFrame();
        }
        // At 11.9 s there is no laugh yet, and by 12.1 s there is exactly one; a further 12 s
        // brings the second.
        Run(11.9f);
        Assert.Equal(0, Count("sound: Level2/laugh2"));
        Run(0.2f);
        Assert.Equal(1, Count("sound: Level2/laugh2"));
        Run(12);
        Assert.Equal(2, Count("sound: Level2/laugh2"));
    }

    // Painting the bike twice makes five tools done but only four tools complete: no ending.
    [Fact]
    public void Ending_WaitsForAllFiveTools()
    {
        StartGame();
        Rub(Tool(1));
        Rub(Tool(2));
        FitGear();
        Press(OpenPaint(), "CloseBtn");
        Run(2.5f);
        // Opening and closing paint a second time leaves tools[4], the pump, undone, so the ending
        // must not start even after 12 s.
        Press(OpenPaint(), "CloseBtn");
        Run(12);
        Assert.False(View.tools[4].Complete);
        Assert.False(Logged("story line: Level2FinishStory line 1"));
        Assert.False(View.bike == null);
        Assert.Equal(2, UnlockManager.instance.GetUnlockMapLevel());
    }

    // The map level is raised to 3, never lowered; owners of the full version go straight to the map.
    [Theory]
    [InlineData(2, false, 3, "Level2")]
    [InlineData(4, false, 4, "Level2")]
    [InlineData(2, true, 3, "MapPage")]
    public void Ending_SavesTheMapAndShowsPresentOrMap(int mapLevel, bool fullVersion, int savedLevel, string scene)
    {
        UnlockManager.instance.SetUnlockFullVersion(fullVersion);
        StartGame(mapLevel);
        PlayAllTools();
        Run(8);
        Assert.Equal(savedLevel, UnlockManager.instance.GetUnlockMapLevel());
        // The map, once reached, plays the unlock that the level told it of.
        Assert.Equal(mapLevel < 3, BasePageManager.sharedData.ContainsKey("UnlockedMap") || Logged("sound: UI/unlock"));
        Assert.Equal(1, UnlockManager.instance.GetLvCompleteCount());
        Assert.Equal(scene, Host.CurrentScene);
        Assert.Equal(!fullVersion, Logged("popup open: PresentPopup"));
    }
}
