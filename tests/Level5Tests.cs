/*
 * Plays Level 5 (flowers) on the "Level5" scene: paint, toys, added flowers, bug hunting and a
 * bow, each a tool that opens a popup or the second bar. Open drags a tool to its first target and
 * returns the popup it opens, and PlayTo uses the step helpers to finish the first n tools so
 * later tests can begin part way through. Tests read the scene objects those popups fill, and use
 * Count on log prefixes to measure sounds and popup openings. The checks include the 30-sticker
 * cap, the delete confirmation, per-tap bug deaths and the bow popup's result.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class Level5Tests : GameTest
{
    static MakeFlowerGameViewController View => MakeFlowerPageManager.Instance.gameViewController;
    static T Popup<T>(string name) => GameObject.Find(name).GetComponent<T>();
    /// <summary>
    /// Unlike the exact match in the other level tests, this counts every line beginning with the
    /// prefix.
    /// </summary>
    static int Count(string prefix) => Debug.Logged.Count(l => l.StartsWith(prefix));

    // A player's drag of tool i onto its target, then the wait for what it opens.
    static T Open<T>(int i, string popup, float wait = 1.5f)
    {
        var tool = View.tools[i].GetComponent<CollisionTriggerTool>();
        Host.Drag(tool, tool.targets[0].transform.position);
        Run(wait);
        // With no popup name nothing is looked up, and default is returned.
        return popup == null ? default : Popup<T>(popup);
    }

    static void PickToys()
    {
        // The toy tool opens the second bar, not a popup, so nothing is returned.
        Open<object>(1, null, 2.5f);
        var ui = MakeFlowerPageManager.Instance.uiController;
        foreach (Transform toy in ui.toyIcons)
        {
            // Every toy icon is tapped in the order it appears under ui.toyIcons.
            Host.Tap(toy);
        }
        Press(ui.secondBar, "CloseBtn");
        Run(2.5f);
    }

    // Big, middle and small flowers; the first is dragged about on the board, the second off it.
    static void AddFlowers(AddFlowerPopupController p)
    {
        // One flower from each tab; MoveStickers afterwards moves the first placed flower around
        // the board and drags the second off it.
        Press(p.bigFlowerIcons, "Big1");
        Press(p.container, "MiddleTab");
        Press(p.middleFlowerIcons, "Middle2");
        Press(p.container, "SmallTab");
        Press(p.smallFlowerIcons, "Small3");
        Run(0.5f);
        MoveStickers(p.stickerContainer);
        Press(p.container, "CloseBtn");
        Run(2.5f);
    }

    // Taps a bug until it dies; returns the taps it took.
    static int TapUntilDead(Component bug)
    {
        var kills = Count("sound: Sounds/LV5/kill");
        var taps = 0;
        // Stops at the first new kill sound, or after 5 taps so a bug that never dies cannot stall
        // the test.
        while (Count("sound: Sounds/LV5/kill") == kills && taps < 5)
        {
            Host.Tap(bug);
            taps++;
            Run(0.1f);
        }
        return taps;
    }

    static void KillBugs(FindBugPopupController p)
    {
        foreach (var bug in p.bugsParent.GetComponentsInChildren<ClickBug>())
        {
            TapUntilDead(bug);
        }
        Run(4);
    }

    static void PaintFlower(FlowerPaintPopupController p)
    {
        Paint(p);
        Run(2.5f);
    }

    // The level from its start with its first `done` tools done, the way a player does them.
    static void PlayTo(int done)
    {
        StartScene("Level5", 5);
        Run(6);
        // Each stage runs only when done is larger, so PlayTo(3) finishes paint, toys and flowers
        // and leaves the bugs open.
        if (done > 0) PaintFlower(Open<FlowerPaintPopupController>(0, "FlowerPaintPopup"));
        if (done > 1) PickToys();
        if (done > 2) AddFlowers(Open<AddFlowerPopupController>(2, "AddFlowerPopup"));
        if (done > 3) KillBugs(Open<FindBugPopupController>(3, "FindBugPopup", 3.5f));
    }

    [Fact]
    public void Level5PlaysThroughToTheNextMapLevel()
    {
        StartScene("Level5", 5);
        Run(2.2f);
        Assert.True(Logged("story line: Level5 line 2"));
        Assert.Equal("give", View.mainArmature.animator.currentState);
        Run(1);
        Assert.Equal("idle", View.mainArmature.animator.currentState);
        Run(3);

        var paint = Open<FlowerPaintPopupController>(0, "FlowerPaintPopup");
        var canvas = paint.canvasPaint.canvasMat.mainTexture;
        PaintFlower(paint);
        Assert.True(View.flower.gameObject.activeSelf);
        Assert.Same(canvas, View.flowerPainter.canvasMat.mainTexture);
        Assert.Equal("Pattern2", View.flowerPattern.sprite.name);
        Assert.Equal("Sticker1", View.flowerStickerContainer.GetChild(0).GetComponentsInChildren<SpriteRenderer>().Single().sprite.name);
        Assert.Equal(1, Count("popup open: FlowerPaintPopup"));

        PickToys();
        var toys = View.toysParent.GetComponentsInChildren<SpriteRenderer>().Select(s => s.sprite.name).ToArray();
        // The order in which the toys end up in the scene, compared with the same list in the
        // hand.
        Assert.Equal(new[] { "Toy4", "Toy2", "Toy3" }, toys);
        Assert.Equal(toys, View.handtoysParent.GetComponentsInChildren<SpriteRenderer>().Select(s => s.sprite.name));
        Assert.False(MakeFlowerPageManager.Instance.uiController.secondBar.gameObject.activeSelf);
        Assert.True(View.tools[1].Complete);
        Assert.Equal(1, Count("sound: Vo/74"));

        AddFlowers(Open<AddFlowerPopupController>(2, "AddFlowerPopup"));
        // Only Big1 and Small3 stay; Middle2 was dragged off the board.
        Assert.Equal(new[] { "Big1", "Small3" }, View.flowerContainer.GetChild(0).Cast<Transform>().Select(t => t.name));
        Assert.Equal(2, View.handItemParent.GetChild(0).childCount);
        Assert.Equal(1, Count("popup open: AddFlowerPopup"));

        KillBugs(Open<FindBugPopupController>(3, "FindBugPopup", 3.5f));
        Assert.True(Logged("sound: Sounds/LV1/detected"));
        Assert.True(Logged("popup closed: FindBugPopup"));
        Assert.True(View.tools[3].Complete);

        var bow = Open<ChooseBowknotPopupController>(4, "ChooseBowknotPopup");
        Press(bow.container, "Bows/Bow2");
        Host.Tap(bow.closeBtn);
        Run(4);
        Assert.True(View.bowknot.gameObject.activeSelf);
        Assert.Equal("Bow2", View.handBowknot.sprite.name);
        Assert.Equal(1, Count("popup open: ChooseBowknotPopup"));
        Assert.All(View.tools, t => Assert.True(t.Complete));

        Run(8);
        Assert.True(Logged("story line: Level5 finish line 2"));
        Assert.Equal(6, UnlockManager.instance.GetUnlockMapLevel());
        // The new map level is also left in sharedData under "UnlockedMap" for the map page.
        Assert.Equal(6, BasePageManager.sharedData["UnlockedMap"]);
        Assert.Equal(1, UnlockManager.instance.GetLvCompleteCount());
        Assert.True(Logged("popup open: PresentPopup"));
    }

    [Theory]
    [InlineData(0)]
    [InlineData(2)]
    public void StickersStopAtThirtyWithTheErrorSound(int tool)
    {
        PlayTo(tool);
        Transform container;
        Action add;
        if (tool == 0)
        {
            var p = Open<FlowerPaintPopupController>(0, "FlowerPaintPopup");
            container = p.stickerContainer;
            add = () => Press(p.container, "Stickers/Sticker1");
        }
        else
        {
            var p = Open<AddFlowerPopupController>(2, "AddFlowerPopup");
            container = p.stickerContainer;
            add = () => Press(p.bigFlowerIcons, "Big1");
        }
        // The thirtieth addition is accepted silently; the thirty-first is refused with the error
        // sound and the count stays 30.
        for (var i = 0; i < 30; i++) add();
        Assert.Equal(30, container.childCount);
        Assert.False(Logged("sound: UI/Error"));
        add();
        Assert.Equal(30, container.childCount);
        Assert.True(Logged("sound: UI/Error"));
    }

    [Theory]
    [InlineData(true)]
    [InlineData(false)]
    public void DeleteItClearsTheFlowersOnlyOnYes(bool yes)
    {
        PlayTo(2);
        var p = Open<AddFlowerPopupController>(2, "AddFlowerPopup");
        Press(p.bigFlowerIcons, "Big1");
        Press(p.bigFlowerIcons, "Big2");
        Press(p.container, "ClearBtn");
        Run(1);
        var confirm = Popup<ConfirmPopUpController>("ConfirmPopUp");
        Assert.Equal("Delete it?", confirm.txtInfo.text);
        Press(confirm, yes ? "YesBtn" : "NoBtn");
        Run(1);
        // Only "Yes" empties the board, and the popup stays open either way.
        Assert.Equal(yes ? 0 : 2, p.stickerContainer.childCount);
        Assert.True(p);
    }

    [Fact]
    public void EachBugDiesOnItsLastTapAndTheBugsStayUntilAllAreGone()
    {
        PlayTo(3);
        // A fixed seed makes the bugs' random tap counts repeat between runs.
        UnityEngine.Random.InitState(7);
        var p = Open<FindBugPopupController>(3, "FindBugPopup", 3.5f);
        var bugs = p.bugsParent.GetComponentsInChildren<ClickBug>();
        var taps = 0;
        foreach (var bug in bugs.Take(2))
        {
            var n = TapUntilDead(bug);
            Assert.InRange(n, 1, 2);
            taps += n;
            // One more tap on a bug already dead; the assertion below expects it to make no sound.
            Host.Tap(bug);
        }
        Assert.Equal(2, Count("sound: Sounds/LV5/kill"));
        // Every tap that did not kill sounds button_press once; the killing taps and the taps on
        // dead bugs do not, which gives taps - 2.
        Assert.Equal(taps - 2, Count("sound: Sounds/LV5/button_press"));
        Run(3);
        // One bug is left, so the popup stays open and the tool is not done.
        Assert.Single(p.bugsParent.GetComponentsInChildren<ClickBug>());
        Assert.True(p);
        Assert.False(View.tools[3].Complete);
    }

    [Fact]
    public void TheBowPopupReportsOnlyWhenABowWasPicked()
    {
        PlayTo(4);
        // Closed with no bow picked, so nothing is shown and the tool stays open for a second try.
        Host.Tap(Open<ChooseBowknotPopupController>(4, "ChooseBowknotPopup").closeBtn);
        Run(4);
        Assert.False(View.bowknot.gameObject.activeSelf);
        Assert.False(View.tools[4].Complete);

        var bow = Open<ChooseBowknotPopupController>(4, "ChooseBowknotPopup");
        Press(bow.container, "Bows/Bow3");
        Host.Tap(bow.closeBtn);
        Run(4);
        Assert.Equal("Bow3", View.bowknot.sprite.name);
        Assert.True(View.tools[4].Complete);
    }
}
