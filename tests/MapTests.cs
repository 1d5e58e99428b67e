/*
 * Tests for the map page and the locked levels, driven frame by frame through the shared GameTest
 * helpers and checked against the lines in the debug log. Progress lives in UnlockManager.instance
 * and BasePageManager.sharedData, and each test sets these before it starts a scene. Starting a
 * level with one less than its own number opens the purchase popup and no story, while starting it
 * with its own number plays the story. Buying the full version or all content affects the level
 * locks, the tools and the popup icons in different ways, and several tests pin down those
 * differences.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class MapTests : GameTest
{
    static MapPageViewController View => MapPageManager.Instance.viewController;
    /// <summary>
    /// levels is zero-based, so level 1 reads index 0; a level counts as locked while its child
    /// named Lock is active.
    /// </summary>
    static bool Locked(int level) => View.levels[level - 1].Find("Lock").gameObject.activeSelf;
    /// <summary>
    /// Returns null when no object has that name, so a missing popup fails at the point of use.
    /// </summary>
    static T Popup<T>(string name) where T : Component => GameObject.Find(name)?.GetComponent<T>();
    /// <summary>
    /// The popup's first tool icon is the one the icon tests check.
    /// </summary>
    static ToolIconButton Icon(IapPopUp popup) => popup.container.GetChild(0).GetComponent<ToolIconButton>();

    static void CompleteLevels(int n)
    {
        // Each call adds one completed level, which is the count the rating prompt reads.
        for (var i = 0; i < n; i++) UnlockManager.instance.SaveLvCompleteCount();
    }

    [Fact]
    public void Map_ShowsUnlockedLevels_PlaysNewUnlockOnce_AndTapLoadsLevel()
    {
        // A pending unlock of level 3 arrives while the map starts at 3, so level 3 still shows
        // its lock on the first frame and opens after the animation.
        BasePageManager.sharedData["UnlockedMap"] = 3;
        StartScene("MapPage", 3);
        FrameDriver.RunFrame();
        Assert.Equal(100, MapPageManager.Instance.uiController.topButtons[0].anchoredPosition.y);
        Assert.Equal(new[] { false, false, true, true, true, true }, Enumerable.Range(1, 6).Select(Locked));
        Run(1.5f);
        Assert.All(MapPageManager.Instance.uiController.topButtons, b => Assert.Equal(-60, b.anchoredPosition.y, 3));
        Assert.True(Logged("sound: UI/unlock") && Logged("block layer shown") && Logged("block layer removed"));
        Assert.False(Locked(3));
        Assert.True(Locked(4));

        // A second start must not replay the unlock sound, yet level 3 stays open.
        Host.Start("MapPage");
        Run(1.5f);
        Assert.False(Logged("sound: UI/unlock"));
        Assert.False(Locked(3));
        Host.Tap(View.levels[2]);
        Run(0.1f);
        Assert.Equal("Level3", Host.CurrentScene);
    }

    [Fact]
    public void Map_AsksRatingOnEveryThirdLevel_AndNoMoreOnceRated()
    {
        // With 2 levels completed no rating is asked; a third completion brings it up, and after
        // rating, reaching 6 completions asks nothing.
        CompleteLevels(2);
        StartScene("MapPage", 4);
        Run(0.5f);
        Assert.False(Logged("popup open: RateUsPopUp"));
        CompleteLevels(1);
        Host.Start("MapPage");
        Run(0.5f);
        Assert.True(Logged("popup open: RateUsPopUp"));
        Press(Popup<RateUsPopUp>("RateUsPopUp"), "RateBtn");
        Run(0.5f);
        Assert.True(Logged("popup closed: RateUsPopUp"));

        CompleteLevels(3);
        Host.Start("MapPage");
        Run(0.5f);
        Assert.False(Logged("popup open: RateUsPopUp"));
    }

    [Theory]
    [InlineData(2)]
    [InlineData(3)]
    [InlineData(4)]
    [InlineData(5)]
    [InlineData(6)]
    public void LockedLevel_ShowsPurchasePopup_AndStartsOnceMapReachesIt(int level)
    {
        // Started one below its own number, the level stops at the Full_Level purchase popup
        // before any story line is logged.
        StartScene("Level" + level, level - 1);
        Run(3);
        var popup = Popup<IapPopUp>("IapPopUp");
        Assert.Equal(IapPopUp.IapShopType.Full_Level, popup.shopType);
        Assert.DoesNotContain(Debug.Logged, l => l.StartsWith("story line:"));
        Press(popup, "CloseBtn");
        Run(0.5f);
        Assert.Equal("MapPage", Host.CurrentScene);

        StartScene("Level" + level, level);
        Run(3);
        Assert.False(Logged("popup open: IapPopUp"));
        Assert.Contains(Debug.Logged, l => l.StartsWith("story line:"));
    }

    [Theory]
    [InlineData(true, false)]
    [InlineData(false, true)]
    public void Bought_LevelPageUnlocksIconsForAllContent_AndOnlyFullLevelTools(bool allContent, bool iconsLocked)
    {
        if (allContent) UnlockManager.instance.SetUnlockAllContent(true);
        else UnlockManager.instance.SetUnlockFullVersion(true);
        StartScene("Level3", 3);
        Run(0.1f);
        var ui = CleanPageManager.Instance.uiController;
        var extras = ui.firstBar.GetComponentsInChildren<BaseTool>(true);
        // Both purchases unlock the Full_Level tool and leave the All_Content tool locked; only
        // the second bar's icons differ between them.
        Assert.False(extras.Single(t => t.iapShopType == IapPopUp.IapShopType.Full_Level).IsLocked);
        Assert.True(extras.Single(t => t.iapShopType == IapPopUp.IapShopType.All_Content).IsLocked);
        Assert.All(ui.SecondIcons.SelectMany(i => i.GetComponentsInChildren<ToolIconButton>(true)), b => Assert.Equal(iconsLocked, b.IsLocked));
    }

    [Fact]
    public void BoughtContent_UnlocksOpenPopupIcons_FullVersionLeavesThemLocked()
    {
        Host.Start("MapPage");
        Run(0.5f);
        Host.Tap(View.levels[1]);
        Run(3);
        // The icon of a popup that is already open reacts to all content at once, but the full
        // version leaves it locked.
        var icon = Icon(Popup<IapPopUp>("IapPopUp"));
        Assert.True(icon.IsLocked);
        UnlockManager.instance.SetUnlockFullVersion(true);
        Assert.True(icon.IsLocked);
        UnlockManager.instance.SetUnlockAllContent(true);
        Assert.False(icon.IsLocked);
    }

    [Fact]
    public void LockedLevelTap_OnFreshInstall_EndsInPurchasePopup_AndClosedBackOnTheMap()
    {
        Host.Start("MapPage"); // fresh install: the map starts at level 1
        Run(0.5f);
        // Index 3 is level 4, which is locked on a fresh install, so the scene loads but stops at
        // the purchase popup.
        Host.Tap(View.levels[3]);
        Run(3);
        Assert.Equal("Level4", Host.CurrentScene);
        Assert.DoesNotContain(Debug.Logged, l => l.StartsWith("story line:"));
        Press(Popup<IapPopUp>("IapPopUp"), "CloseBtn");
        Run(0.5f);
        Assert.Equal("MapPage", Host.CurrentScene);
        // Closing the popup leaves the unlocked map level at 1.
        Assert.Equal(1, UnlockManager.instance.GetUnlockMapLevel());
    }

    [Fact]
    public void FullVersion_MapShowsNoLocks_AndATapPlaysLevel5()
    {
        UnlockManager.instance.SetUnlockFullVersion(true);
        Host.Start("MapPage");
        Run(0.5f);
        // The full version removes every lock on the map.
        Assert.DoesNotContain(true, Enumerable.Range(1, 6).Select(Locked));
        Host.Tap(View.levels[4]);
        Run(3);
        Assert.Equal("Level5", Host.CurrentScene);
        Assert.False(Logged("popup open: IapPopUp"));
        Assert.Contains(Debug.Logged, l => l.StartsWith("story line:"));
    }

    // The full version or all content bought while the purchase popup is open: closing it plays the level.
    [Theory]
    [InlineData(true)]
    [InlineData(false)]
    public void LockedLevel_BoughtWhileThePurchasePopupIsOpen_Plays(bool allContent)
    {
        Host.Start("MapPage");
        Run(0.5f);
        Host.Tap(View.levels[5]);
        Run(3);
        // A purchase made while the popup is open makes its close button play level 6 instead of
        // going back to the map.
        if (allContent) UnlockManager.instance.SetUnlockAllContent(true);
        else UnlockManager.instance.SetUnlockFullVersion(true);
        Press(Popup<IapPopUp>("IapPopUp"), "CloseBtn");
        Run(3);
        Assert.Equal("Level6", Host.CurrentScene);
        Assert.Contains(Debug.Logged, l => l.StartsWith("story line:"));
    }

    [Theory]
    [InlineData(true, false)]
    [InlineData(false, true)]
    public void PopupOpenedAfterPurchase_UnlocksIconsOnlyForAllContent(bool allContent, bool locked)
    {
        StartScene("MapPage", 1);
        Run(0.1f);
        if (allContent) UnlockManager.instance.SetUnlockAllContent(true);
        else UnlockManager.instance.SetUnlockFullVersion(true);
        // A popup opened after the purchase builds its icons from the state that is already set.
        var popup = BasePopUp.Show<IapPopUp>("IapPopUp");
        Run(0.5f);
        Assert.Equal(locked, Icon(popup).IsLocked);
    }
}
