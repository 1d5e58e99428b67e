using System.Linq;
using UnityEngine;
using Xunit;

public class MapTests : GameTest
{
    static MapPageViewController View => MapPageManager.Instance.viewController;
    static bool Locked(int level) => View.levels[level - 1].Find("Lock").gameObject.activeSelf;
    static T Popup<T>(string name) where T : Component => GameObject.Find(name)?.GetComponent<T>();
    static int Count(string line) => Debug.Logged.Count(l => l == line);
    static ToolIconButton Icon(IapPopUp popup) => popup.container.GetChild(0).GetComponent<ToolIconButton>();

    static void CompleteLevels(int n)
    {
        for (var i = 0; i < n; i++) UnlockManager.instance.SaveLvCompleteCount();
    }

    // --- the jobs of issue 6 ---

    [Fact]
    public void Map_ShowsUnlockedLevels_PlaysNewUnlockOnce_AndTapLoadsLevel()
    {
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

        Host.Start("MapPage");
        Run(1.5f);
        Assert.False(Logged("sound: UI/unlock"));
        Assert.False(Locked(3));
        Host.Tap(View.levels[2]);
        Run(0.1f);
        Assert.Equal("Level3", Host.CurrentScene);
    }

    [Fact]
    public void Map_AsksRatingOnThirdLevel_AndNoMoreOnceUsed()
    {
        CompleteLevels(3);
        StartScene("MapPage", 4);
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
        Assert.False(extras.Single(t => t.iapShopType == IapPopUp.IapShopType.Full_Level).IsLocked);
        Assert.True(extras.Single(t => t.iapShopType == IapPopUp.IapShopType.All_Content).IsLocked);
        Assert.All(ui.SecondIcons.SelectMany(i => i.GetComponentsInChildren<ToolIconButton>(true)), b => Assert.Equal(iconsLocked, b.IsLocked));
    }

    [Fact]
    public void BoughtContent_UnlocksOpenPopupIcons_FullVersionLeavesThemLocked()
    {
        StartScene("MapPage", 1);
        Run(0.1f);
        MapPageManager.Instance.ShowSceneLock("Level2", () => { });
        Run(0.5f);
        var icon = Icon(Popup<IapPopUp>("IapPopUp"));
        Assert.True(icon.IsLocked);
        UnlockManager.instance.SetUnlockFullVersion(true);
        Assert.True(icon.IsLocked);
        UnlockManager.instance.SetUnlockAllContent(true);
        Assert.False(icon.IsLocked);
    }

    // --- the rules they rest on ---

    [Theory]
    [InlineData(0, false, false)]
    [InlineData(2, false, false)]
    [InlineData(4, false, false)]
    [InlineData(6, false, true)]
    [InlineData(9, false, true)]
    [InlineData(3, true, false)]
    public void Rating_AskedOnlyOnMultiplesOfThree_UntilUsed(int completed, bool used, bool asked)
    {
        CompleteLevels(completed);
        if (used) UnlockManager.instance.SetRateused();
        StartScene("MapPage", 6);
        Run(0.5f);
        Assert.Equal(asked, Logged("popup open: RateUsPopUp"));
    }

    [Fact]
    public void LockedLevelTap_OnFreshInstall_EndsInPurchasePopup_AndClosedBackOnTheMap()
    {
        Host.Start("MapPage"); // fresh install: the map starts at level 1
        Run(0.5f);
        Assert.True(Locked(4));
        Host.Tap(View.levels[3]);
        Run(3);
        Assert.Equal("Level4", Host.CurrentScene);
        Assert.DoesNotContain(Debug.Logged, l => l.StartsWith("story line:"));
        Press(Popup<IapPopUp>("IapPopUp"), "CloseBtn");
        Run(0.5f);
        Assert.Equal("MapPage", Host.CurrentScene);
        Assert.Equal(1, UnlockManager.instance.GetUnlockMapLevel());
    }

    [Fact]
    public void FullVersion_MapShowsNoLocks_AndATapPlaysLevel5()
    {
        UnlockManager.instance.SetUnlockFullVersion(true);
        Host.Start("MapPage");
        Run(0.5f);
        Assert.DoesNotContain(true, Enumerable.Range(1, 6).Select(Locked));
        Host.Tap(View.levels[4]);
        Run(3);
        Assert.Equal("Level5", Host.CurrentScene);
        Assert.False(Logged("popup open: IapPopUp"));
        Assert.Contains(Debug.Logged, l => l.StartsWith("story line:"));
    }

    [Theory]
    [InlineData(true, false)]
    [InlineData(false, true)]
    public void SceneLock_PurchaseStartsLockedLevel_BeforeOrWhilePopupOpen(bool allContent, bool boughtBefore)
    {
        StartScene("MapPage", 1);
        Run(0.1f);
        var started = false;
        void Buy()
        {
            if (allContent) UnlockManager.instance.SetUnlockAllContent(true);
            else UnlockManager.instance.SetUnlockFullVersion(true);
        }
        if (boughtBefore) Buy();
        MapPageManager.Instance.ShowSceneLock("Level6", () => started = true);
        Assert.Equal(boughtBefore, started);
        if (boughtBefore) return;
        Run(0.5f);
        Buy();
        Press(Popup<IapPopUp>("IapPopUp"), "CloseBtn");
        Run(0.5f);
        Assert.True(started);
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
        var popup = BasePopUp.Show<IapPopUp>("IapPopUp");
        Run(0.5f);
        Assert.Equal(locked, Icon(popup).IsLocked);
    }

    [Fact]
    public void Loading_ChangesSceneAfterDelay_SurvivesIt_AndNewPageRemovesIt()
    {
        StartScene("MapPage", 1);
        Run(0.5f);
        var old = MapPageManager.Instance;
        var loading = Loading.Create("MapPage", 0.5f);
        Debug.Logged.Clear();
        Run(0.4f);
        Assert.Same(old, MapPageManager.Instance);
        for (var i = 0; i < 30 && ReferenceEquals(old, MapPageManager.Instance); i++) FrameDriver.RunFrame();
        Assert.False(ReferenceEquals(old, MapPageManager.Instance));
        Assert.True(loading);
        FrameDriver.RunFrame();
        Assert.False(loading);
        Run(0.5f);
        Assert.True(Logged("sound: UI/RopeSwing"));
    }

    [Fact]
    public void BlockLayer_ShownOnce_RemovedAfterDelay_UnlessShownAgain()
    {
        StartScene("MapPage", 1);
        Run(0.1f);
        BlockLayer.Show();
        BlockLayer.Show("BlockLayer2");
        Assert.Equal(1, Count("block layer shown"));
        Assert.NotNull(GameObject.Find("BlockLayer"));
        BlockLayer.Remove(0.5f);
        Run(0.3f);
        BlockLayer.Show();
        Run(0.5f);
        Assert.False(Logged("block layer removed"));
        BlockLayer.Remove(0.5f);
        Run(0.3f);
        Assert.False(Logged("block layer removed"));
        Run(0.3f);
        BlockLayer.Remove();
        Assert.Equal(1, Count("block layer removed"));
        Assert.Null(GameObject.Find("BlockLayer"));
    }
}
