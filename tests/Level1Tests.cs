/*
 * End-to-end tests of the first level that play it as a player would, through Host taps, drags and
 * rubs, with Run advancing game time between steps. They then check logged lines, the tools'
 * Complete flags, the saved unlock progress and the scene reached. Each test builds its own scene
 * through StartLevel, on top of the fresh state GameTest's constructor sets up. The helpers go
 * through CurePageManager.Instance on every access, so they read the controllers of the scene just
 * built, and tools are picked by index 0 to 4 in View.tools.
 */
using System.Collections.Generic;
using System.Linq;
using Bone2D;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class Level1Tests : GameTest
{
    static CureGameViewController View => CurePageManager.Instance.gameViewController;
    static CureUIController UI => CurePageManager.Instance.uiController;
    static UIToolCompleteCheck Tool(int i) => View.tools[i];
    static Transform Body(string path) => View.mainArmature.transform.Find(path);
    static int Count(string line) => Debug.Logged.Count(l => l == line);

    // Starts the level and waits for the story to end and the tool bar to come in.
    static void StartLevel(int mapLevel = 1)
    {
        StartScene("Level1", mapLevel);
        Run(5);
    }

    /// <summary>
    /// Rubs the tool over each target in turn at the target's world position, with 0.6 s of game
    /// time after each; the tests below expect the default 100 frames to clear a spot.
    /// </summary>
    static void RubTool(int i, int frames = 100)
    {
        foreach (var target in Tool(i).GetComponent<CollisionTriggerTool>().targets)
        {
            Host.Rub(Tool(i), frames, target.transform.position);
            Run(0.6f);
        }
    }

    /// <summary>
    /// Setting isOn selects item item of second bar bar; if the toggle is already on, nothing
    /// changes and onValueChanged does not fire.
    /// </summary>
    static void Pick(int bar, int item) => UI.SecondIcons[bar].GetChild(item).GetComponent<Toggle>().isOn = true;

    [Fact]
    public void PlayingLevel1Through_SavesLevel2AndLeadsToTheMap()
    {
        // Collects every progress indicator message; as checked below, args[0] is the tool's name
        // and args[1] its fraction done.
        var progress = new List<object[]>();
        System.Action<object[]> listener = args => progress.Add(args);
        Messenger.AddListener("event_set_progress_indicator_progress", listener);
        StartLevel();
        Assert.True(Logged("story line: Level1 line 3"));
        Assert.True(View.mainArmature.gameObject.activeInHierarchy);
        Assert.Equal(0f, View.mainArmature.transform.localPosition.x, 3);
        Assert.Equal(85f, UI.firstBar.anchoredPosition.x, 3);

        RubTool(0);
        Assert.Equal(0f, Body("slots/wound").GetComponent<Slot>().color.a);
        Run(1.5f);
        Assert.True(Tool(0).Complete);

        Host.Drag(Tool(1), Body("slots/swollen").position);
        Run(2.5f);
        Pick(0, 1);
        Run(0.6f);
        Assert.Equal("IceBags_2", Tool(1).GetComponent<Image>().sprite.name);
        Press(UI.secondBar, "CloseBtn");
        Run(6);
        Assert.True(Logged("music: Sounds/LV1/towel"));
        Assert.Equal(-1, Body("slots/swollen").GetComponent<Slot>().displayIndex);
        Assert.True(Tool(1).Complete);

        Host.Drag(Tool(2), Body("LegCol").position);
        Run(2.5f);
        var popup = GameObject.Find("BandagePopup").GetComponent<BandagePopupController>();
        // Kept so that Assert.Same below can check that the view's painter ends up with this very
        // texture object, not a copy.
        var canvas = popup.bandagePaint.canvasMat.mainTexture;
        Paint(popup);
        Run(1.5f);
        Assert.True(View.bandage.gameObject.activeSelf);
        Assert.True(Body("slots/MlegL/LegBandage").gameObject.activeSelf);
        Assert.Same(canvas, View.bandagePainter.canvasMat.mainTexture);
        Assert.Equal("Pattern2", View.bandagePattern.sprite.name);
        // Paint moved Sticker1 a little and dropped Sticker3 off the board, so exactly one sticker
        // is expected, and it is Sticker1.
        var sticker = View.bandageContainer.GetChild(0).GetComponentsInChildren<SpriteRenderer>().Single();
        Assert.Equal("Sticker1", sticker.sprite.name);
        Assert.Null(sticker.GetComponent<SpriteDrag>());
        Assert.True(Tool(2).Complete);

        RubTool(3);
        Run(1.5f);
        // Tool index 3 has three spots, so clearing them one by one reports 1/3, 2/3 and 1 under
        // the name Tool4.
        Assert.Equal(new object[] { 1f / 3, 2f / 3, 1f }, progress.Where(a => (string)a[0] == "Tool4").Select(a => a[1]));
        Assert.True(Tool(3).Complete);

        var arm = Body("ArmCol");
        Host.Drag(Tool(4), arm.position);
        Run(2.5f);
        Pick(1, 0);
        Run(0.6f);
        Assert.Equal("Patches_1", arm.GetChild(0).GetComponent<SpriteRenderer>().sprite.name);
        Press(UI.secondBar, "CloseBtn");
        Run(3);
        var syringe = Tool(4).transform.GetChild(0).GetComponent<Armature>();
        Assert.True(Logged("Animation Done"));
        Assert.Equal("done", syringe.animator.currentState);
        Assert.Equal(1, arm.childCount);
        Assert.True(Tool(4).Complete);

        // Once the fifth tool is done, the level ends: the map is unlocked up to 2, the
        // UnlockedMap value goes into sharedData and the present popup opens; closing the popup
        // leads to MapPage.
        Run(5);
        Messenger.RemoveListener("event_set_progress_indicator_progress", listener);
        Assert.Equal(2, UnlockManager.instance.GetUnlockMapLevel());
        Assert.Equal(2, BasePageManager.sharedData["UnlockedMap"]);
        Assert.Equal(1, UnlockManager.instance.GetLvCompleteCount());
        Assert.True(Logged("popup open: PresentPopup"));
        Press(GameObject.Find("PresentPopup").transform, "CloseBtn");
        Run(1);
        Assert.Equal("MapPage", Host.CurrentScene);
    }

    // Tool 1 half rubbed over its one spot, tool 4 with two of its three spots gone: neither is done.
    [Theory]
    [InlineData(0, 1, 50)]
    [InlineData(3, 2, 100)]
    public void ARubbingToolIsDoneOnlyWhenItsLastTargetIsGone(int tool, int spots, int frames)
    {
        StartLevel();
        var targets = Tool(tool).GetComponent<CollisionTriggerTool>().targets;
        foreach (var target in targets.Take(spots))
        {
            Host.Rub(Tool(tool), frames, target.transform.position);
            Run(0.6f);
        }
        Run(2);
        Assert.False(Tool(tool).Complete);
        Assert.False(Logged("sound: UI/tool_done"));
        // In both cases the last target is still active: after 50 frames the one spot is only half
        // rubbed, and in the other case the third spot is never touched.
        Assert.True(targets.Last().gameObject.activeSelf);

        RubTool(tool);
        Run(1.5f);
        Assert.True(Tool(tool).Complete);
        Assert.All(targets, t => Assert.False(t.gameObject.activeSelf));
    }

    [Fact]
    public void EachToolDoneGivesItOneStarThenItsOnComplete()
    {
        StartLevel();
        RubTool(0);
        // 0.55 s after the last rub the star clone exists but the tool is not yet complete; 0.5 s
        // later it is, so Complete comes after the star.
        Run(0.55f);
        Assert.NotNull(GameObject.Find("StarAnimImage(Clone)"));
        Assert.False(Tool(0).Complete);
        Run(0.5f);
        Assert.True(Tool(0).Complete);
        RubTool(3);
        Run(3);
        Assert.Null(GameObject.Find("StarAnimImage(Clone)"));
        Assert.Equal(2, Count("sound: UI/tool_done"));
        Assert.Equal(new[] { true, false, false, true, false }, View.tools.Select(t => t.Complete));
        Assert.False(Logged("sound: UI/all_done"));
    }

    // The level is done when the fifth tool is; then the present popup, or the map where all is
    // unlocked or every present was got. The map level is only ever raised to 2.
    [Theory]
    [InlineData(3, 1, "", "none")]
    [InlineData(4, 3, "", "present")]
    [InlineData(4, 1, "content", "map")]
    [InlineData(4, 1, "full", "map")]
    [InlineData(4, 1, "presents", "map")]
    public void TheLevelEndsAtExactlyFiveTools(int doneBefore, int mapLevel, string owned, string end)
    {
        StartLevel(mapLevel);
        if (owned == "content") UnlockManager.instance.SetUnlockAllContent(true);
        if (owned == "full") UnlockManager.instance.SetUnlockFullVersion(true);
        if (owned == "presents") PlayerPrefs.SetInt("AllPresentGot", 1);
        // OnComplete is called directly on tools 1 to doneBefore, and rubbing tool 0 adds one
        // more, so doneBefore 3 gives four tools and the level goes on, while doneBefore 4 gives
        // five and the level ends.
        for (var i = 1; i <= doneBefore; i++)
            Tool(i).OnComplete();
        RubTool(0);
        Run(7);
        Assert.Equal(end == "none" ? 0 : 1, UnlockManager.instance.GetLvCompleteCount());
        // The map level is never lowered: in the none case it stays 1, in the present case it
        // keeps its starting 3, and in the map cases it goes from 1 to 2.
        Assert.Equal(end == "none" ? 1 : System.Math.Max(2, mapLevel), UnlockManager.instance.GetUnlockMapLevel());
        // The map, once reached, plays the unlock that the level told it of.
        Assert.Equal(mapLevel < 2 && end != "none", BasePageManager.sharedData.ContainsKey("UnlockedMap") || Logged("sound: UI/unlock"));
        Assert.Equal(end == "present", Logged("popup open: PresentPopup"));
        Assert.Equal(end == "map" ? "MapPage" : "Level1", Host.CurrentScene);
    }
}
