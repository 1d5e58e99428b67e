/*
 * Plays Level 3 (cleaning) on the "Level3" scene with simulated input and checks each tool's
 * visible result, which tools are enabled and complete, and the saved unlock state. The helpers
 * build up in play order: Clean, Pluck, RubEye, Sweep and Bag each do one tool and wait, ToBroom
 * takes the level to the point where the broom appears, and PlayAllTools carries on to the
 * finished cocoa. Enabled and completed tools are compared as five-character strings from Flags,
 * one character per tool in View.tools order. Several tests stop part way through to check that a
 * tool is not finished early.
 */
using System;
using System.Linq;
using Bone2D;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>Level 3 (clean), played on the Level3 scene from its start with a player's input.</summary>
public class Level3Tests : GameTest
{
    static CleanGameViewController View => CleanPageManager.Instance.gameViewController;
    static CleanUIController UI => CleanPageManager.Instance.uiController;
    /// <summary>
    /// Unlike Level 2, tool indexes here start at 0.
    /// </summary>
    static CollisionTriggerTool Tool(int i) => View.tools[i].GetComponent<CollisionTriggerTool>();
    static CollisionTriggerTool Besom => View.besomTool.GetComponent<CollisionTriggerTool>();
    static Vector3 Target(Component tool, int i) => tool.GetComponent<CollisionTriggerTool>().targets[i].transform.position;
    static Transform Slot(string name) => View.mainArmature.transform.Find("slots/" + name);
    /// <summary>
    /// Returns null when the cocoa popup is not in the scene, rather than throwing.
    /// </summary>
    static MakeCocoPopupController Coco => GameObject.Find("MakeCocoPopup")?.GetComponent<MakeCocoPopupController>();
    /// <summary>
    /// Builds one '1' or '0' per tool; for example "11000" means only the first two tools pass the
    /// check.
    /// </summary>
    static string Flags(Func<UIToolCompleteCheck, bool> f) => string.Concat(View.tools.Select(t => f(t) ? "1" : "0"));

    // The story plays, then the tool bar comes in.
    static void StartLevel(int mapLevel = 3)
    {
        StartScene("Level3", mapLevel);
        Run(12);
    }

    // A pick in the second bar (a tap on the toggle), then its close button.
    static void Pick(int bar, int choice)
    {
        // The toggle is switched directly rather than tapped; the half-second wait lets the pick
        // apply before the bar's close button is pressed.
        UI.SecondIcons[bar].GetChild(choice).GetComponent<Toggle>().isOn = true;
        Run(0.5f);
        Press(UI.secondBar, "CloseBtn");
    }

    static void Clean()
    {
        Host.Drag(Tool(0), Target(Tool(0), 0));
        Run(2.5f);
        Pick(0, 1);
        // The 6 s after the pick covers the spray clearing the spot.
        Run(6);
    }

    static void Pluck(int item)
    {
        // Each call drags the tweezers to a different target item.
        Host.Drag(Tool(1), Target(Tool(1), item));
        Run(3.5f);
    }

    // One slow stroke of the eye tool over its spot.
    static void RubEye()
    {
        Host.Drag(Tool(2), Target(Tool(2), 0), 300);
        Run(1.5f);
    }

    // The broom pushes the upper (y 0.6) or lower (y -0.6) item to the left as far as toX.
    static void Sweep(float y, float toX = -3.2f)
    {
        // The drag goes to a fixed point rather than to an item, so how far the item travels
        // depends on toX.
        Host.Drag(Besom, new Vector3(toX, y), 300);
        Run(1.5f);
    }

    static void Bag()
    {
        Host.Drag(Tool(3), Target(Tool(3), 0));
        Run(2.5f);
        Pick(1, 1);
        Run(3);
    }

    static void ToBroom()
    {
        Clean();
        // All three items are plucked before the eye tool, which stays unusable until the tweezers
        // are done.
        for (var i = 0; i < 3; i++) Pluck(i);
        Run(2);
        RubEye();
    }

    static MakeCocoPopupController OpenCocoAndAddSugar()
    {
        Host.Tap(View.tools[4]);
        Run(1);
        var popup = Coco;
        // Tapping the character inside the popup comes before the sugar drag can work.
        Host.Tap(popup.mainArmature);
        Run(2);
        Host.Drag(popup.sugar, Target(popup.sugar, 0));
        Run(2);
        return popup;
    }

    static void PlayAllTools()
    {
        ToBroom();
        Sweep(0.6f);
        Sweep(-0.6f);
        Run(2);
        Bag();
        var popup = OpenCocoAndAddSugar();
        Host.Drag(popup.ice, Target(popup.ice, 0));
        Run(3);
        Host.Drag(Tool(4), Target(Tool(4), 0));
        Run(4);
    }

    [Fact]
    public void Level3PlaysThroughFromStoryToPresent()
    {
        StartLevel();
        Assert.True(Logged("story line: Level3 line 7"));
        Assert.Equal("lv3standby", View.mainArmature.animator.currentState);
        Assert.True(UI.firstBar.gameObject.activeSelf);
        // Only the first tool accepts touches at the start; each tool is enabled after the one
        // before it finishes.
        Assert.Equal("10000", Flags(t => t.touchEnable));

        // The cleaner on its spot opens the cleaner bar; the pick dresses the tool; closing sprays the spot clear.
        Host.Drag(Tool(0), Target(Tool(0), 0));
        Run(2.5f);
        // The cleaner bar's icons sit inside the second bar's scroll content.
        Assert.Same(UI.SecondIcons[0].parent, UI.secondBar.Find("ScrollBar/Viewport/Content"));
        Pick(0, 1);
        Assert.Equal("cleaner_2", View.tools[0].GetComponent<Image>().sprite.name);
        Run(6);
        Assert.Equal(0, Slot("Spot").GetComponent<Slot>().color.a);
        Assert.False(Tool(0).targets[0].gameObject.activeSelf);
        Assert.Equal("10000", Flags(t => t.Complete));
        Assert.Equal("11000", Flags(t => t.touchEnable));

        for (var i = 0; i < 3; i++) Pluck(i);
        Run(2);
        Assert.Equal(3, View.plate.itemContainer.childCount);
        Assert.True(Logged("sound: Vo/38"));
        Assert.Equal("11000", Flags(t => t.Complete));

        // The eye tool rubbed clear gives way to the broom, which sweeps both items off and brings it back done.
        RubEye();
        Assert.Equal(0, Slot("EyeBag").GetComponent<Slot>().color.a);
        Assert.False(View.tools[2].gameObject.activeSelf);
        Assert.True(View.besomTool.gameObject.activeSelf);
        Sweep(0.6f);
        Sweep(-0.6f);
        Run(2);
        // Both swept items end left of x -4, beyond the -2.2 edge checked in
        // BroomSweepsAnItemOnlyOncePushedPastTheEdge.
        Assert.All(Besom.targets, c => Assert.True(c.transform.parent.position.x < -4));
        Assert.True(View.tools[2].gameObject.activeSelf);
        Assert.False(View.besomTool.gameObject.activeSelf);
        Assert.Equal("11100", Flags(t => t.Complete));

        // The bag: its front and back art read from StreamingAssets.
        Bag();
        Assert.Equal("bag_2_1", Slot("Mbag1/BagFront").GetComponent<SpriteRenderer>().sprite.name);
        Assert.Equal("bag_2_2", Slot("Mbag 2/BagBack").GetComponent<SpriteRenderer>().sprite.name);
        Assert.True(Slot("Mbag1/BagFront").gameObject.activeSelf);
        Assert.Equal("11110", Flags(t => t.Complete));

        // The cocoa: made in its popup, then drunk.
        var popup = OpenCocoAndAddSugar();
        Host.Drag(popup.ice, Target(popup.ice, 0));
        Run(3);
        Assert.True(Logged("popup closed: MakeCocoPopup"));
        // After the cocoa popup closes, tools[4] is no longer a click tool and is dragged to the
        // character instead.
        Assert.False(View.tools[4].clickTool);
        Host.Drag(Tool(4), Target(Tool(4), 0));
        Run(4);
        Assert.Equal("kim drink", View.mainArmature.animator.currentState);
        Assert.Equal("11111", Flags(t => t.Complete));

        Run(30);
        Assert.True(Logged("story line: Level3 finish line 31"));
        Assert.Equal(4, UnlockManager.instance.GetUnlockMapLevel());
        Assert.Equal(1, UnlockManager.instance.GetLvCompleteCount());
        Assert.True(Logged("popup open: PresentPopup"));
    }

    [Fact]
    public void TheProgressButtonShowsATickForEachToolDone()
    {
        StartLevel();
        Clean();
        Press(UI, "ProgressBtn");
        Run(1);
        var list = GameObject.Find("MakeupChecklistPopup").GetComponent<CheckListPopup>();
        // One tick per tool in View.tools order; after Clean only the first is set.
        Assert.Equal(new[] { true, false, false, false, false }, list.ticks.Select(t => t.activeSelf));
        Press(list, "CloseBtn");
        Run(1);
        Assert.True(Logged("popup closed: MakeupChecklistPopup"));
    }

    [Fact]
    public void TweezerIsDoneOnlyAfterTheLastItem()
    {
        StartLevel();
        Clean();
        Pluck(0);
        Pluck(1);
        Run(3);
        // Two of the three items are gone, leaving one target collider, so the tweezers are not
        // complete and the eye tool stays untouched.
        Assert.Equal(1, Tool(1).targetColliderCount);
        Assert.False(View.tools[1].Complete);
        Assert.False(View.tools[2].touchEnable);
        Assert.False(Logged("sound: Vo/38"));
        // Back home and free for the next item.
        Assert.True(Tool(1).drager.dragEnable);
    }

    [Fact]
    public void BroomSweepsAnItemOnlyOncePushedPastTheEdge()
    {
        StartLevel();
        ToBroom();
        var item = Besom.targets[0];
        // Stopping at -1.8 still moves the item past x -2.1, but that is not enough to remove it.
        Sweep(0.6f, -1.8f);
        Run(2);
        Assert.True(item.transform.parent.position.x < -2.1f);
        Assert.True(item.gameObject.activeSelf && item.enabled);
        // Both items still count as targets, so the broom is not done.
        Assert.Equal(2, Besom.targetColliderCount);
        Assert.False(View.tools[2].Complete);

        // Just past the edge (an item's middle left of x -2.2).
        Sweep(0.6f, -2.2f);
        // Pushed beyond -2.2 the item is switched off and the target count drops to 1; the second
        // item keeps the tool unfinished.
        Assert.False(item.gameObject.activeSelf);
        Assert.Equal(1, Besom.targetColliderCount);
        Assert.False(View.tools[2].Complete);
    }

    [Fact]
    public void CocoaPopupFinishesOnlyOnTheSecondItemAndClosedEarlyLeavesTheToolAsIs()
    {
        StartLevel();
        ToBroom();
        Sweep(0.6f);
        Sweep(-0.6f);
        Bag();
        var popup = OpenCocoAndAddSugar();
        // Assert.True on a Unity object passes only while the popup exists; after the sugar, the
        // ice is still showing and the sucker still invisible.
        Assert.True(Coco);
        Assert.True(popup.ice.gameObject.activeSelf);
        Assert.Equal(0, popup.sucker.color.a);

        Press(popup, "CloseBtn");
        Run(1);
        Assert.True(Logged("popup closed: MakeCocoPopup"));
        // Closing early keeps tools[4] as a click tool, so the popup can be opened again.
        Assert.True(View.tools[4].clickTool);
        Assert.False(View.tools[4].Complete);
    }

    [Theory]
    [InlineData(3, false, 4, false)]
    [InlineData(5, false, 5, false)]
    [InlineData(3, true, 4, true)]
    public void LevelCompleteRaisesTheMapToFourAndShowsThePresentOrTheMap(int mapLevel, bool fullVersion, int savedLevel, bool toMap)
    {
        UnlockManager.instance.SetUnlockFullVersion(fullVersion);
        StartLevel(mapLevel);
        PlayAllTools();
        // 32 s covers the finishing story before the present popup or the map appears.
        Run(32);
        Assert.Equal(savedLevel, UnlockManager.instance.GetUnlockMapLevel());
        Assert.Equal(1, UnlockManager.instance.GetLvCompleteCount());
        Assert.Equal(!toMap, Logged("popup open: PresentPopup"));
        Assert.Equal(toMap ? "MapPage" : "Level3", Host.CurrentScene);
    }
}
