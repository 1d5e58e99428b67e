/*
 * Plays Level 4 (washing) on the "Level4" scene with simulated drags, rubs and taps across five
 * tools, three of which open popups. Each step helper opens or uses one tool and waits for it;
 * PlayToJuice finishes the first four so the juice popup can be tested alone. Targets are found
 * through Live, the first enabled collider, so repeated drags reach the next target still open,
 * such as the next pimple or hook spot. Tests check the order of log lines, which tools accept
 * touches, the popups reopening after an early close, and the juice colour chosen from the fruits.
 */
using System.Linq;
using Bone2D;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class Level4Tests : GameTest
{
    static WashGameViewController View => WashPageManager.Instance.gameViewController;
    static UIToolCompleteCheck Tool(int i) => View.tools[i];
    static CollisionTriggerTool Ctt(Component tool) => tool.GetComponent<CollisionTriggerTool>();
    /// <summary>
    /// First throws if no target is enabled, so calling it on a tool with every target used up
    /// fails the test.
    /// </summary>
    static Vector3 Live(Component tool) => Ctt(tool).targets.First(t => t.enabled).transform.position;
    static T Popup<T>(string name) => GameObject.Find(name).GetComponent<T>();
    static Image Img(Component root, string path) => root.transform.Find(path).GetComponent<Image>();
    /// <summary>
    /// The cup art's current frame, which encodes the juice colour.
    /// </summary>
    static int Colour(Component root) => root.transform.Find("slots/cup_2").GetComponent<Slot>().displayIndex;

    static Vector3[] Targets(Collider2D[] cols) => cols.Select(c => c.transform.position).ToArray();

    static void Begin()
    {
        StartScene("Level4", 4);
        Run(7);
    }

    static BrushTeethPopupController OpenBrushPopup()
    {
        Host.Drag(Tool(0), Live(Tool(0)));
        Run(2);
        return Popup<BrushTeethPopupController>("BrushTeethPopup");
    }

    static void BrushTeeth()
    {
        var popup = OpenBrushPopup();
        // Rubs over every brush target, then the hook tool is dragged twice, each time to
        // whichever target is still enabled.
        Host.Rub(popup.brushTool, 95, Targets(Ctt(popup.brushTool).targets));
        Run(2.5f);
        for (int i = 0; i < 2; i++)
        {
            Host.Drag(popup.hookTool, Live(popup.hookTool));
            Run(1.2f);
        }
        Run(3.5f);
    }

    static void Shave()
    {
        // The cream is spread first, and the razor only appears after that (see
        // CreamOpensOnlyAfterTheFirstTool), so the order of these two rubs matters.
        Host.Rub(View.creamTool, 2, Targets(View.creamTool.GetComponent<FoamTool>().targets));
        Run(1.5f);
        Host.Rub(Tool(1), 95, Targets(Ctt(Tool(1)).targets));
        Run(3);
    }

    static void PopPimples()
    {
        // Four rounds, one per pimple: each drag opens the pimple popup, and pressing its button
        // pops that pimple and closes it.
        for (int i = 0; i < 4; i++)
        {
            Host.Drag(Tool(2), Live(Tool(2)));
            Run(1.5f);
            var popup = Popup<PopPimplePopupController>("PopPimplePopup");
            Press(popup, "Container/PimpleBtn");
            Run(3);
        }
        Run(2);
    }

    static void Trim(int blade)
    {
        Host.Tap(Tool(3));
        Run(2.5f);
        // Blade picks the index of the trimmer's choice in the second bar; the close press comes
        // before the rub.
        WashPageManager.Instance.uiController.SecondIcons[0].GetChild(blade).GetComponent<Toggle>().isOn = true;
        Press(WashPageManager.Instance.uiController.secondBar, "CloseBtn");
        Run(2.5f);
        Host.Rub(Tool(3), 40, Targets(Ctt(Tool(3)).targets));
        Run(3);
    }

    static void PlayToJuice()
    {
        BrushTeeth();
        Shave();
        PopPimples();
        Trim(0);
    }

    static MakeJuicePopupController OpenJuice()
    {
        Host.Tap(Tool(4));
        Run(1);
        return Popup<MakeJuicePopupController>("MakeJuicePopup");
    }

    static void AddFruit(MakeJuicePopupController popup, int fruit)
    {
        // Fruits are named from 1, so fruit 0 drags "Fruit1". The drop point is the ice tool's
        // live target.
        Host.Drag(popup.fruitContainer.Find("Fruit" + (fruit + 1)), Live(popup.toolIce));
        Run(1.7f);
    }

    /// <summary>
    /// Milk, ice, the juicer button and then the cup, each with a wait for its animation; the first
    /// 2.2 s waits for the milk button to open after the third fruit.
    /// </summary>
    static void FinishJuice(MakeJuicePopupController popup)
    {
        var arm = popup.mainArmature;
        Run(2.2f);
        Press(arm, "slots/Milk_2/MilkClick");
        Run(2.7f);
        Host.Drag(popup.toolIce, Live(popup.toolIce));
        Run(2);
        Press(arm, "slots/juicer1/JuicerBtnClick");
        Run(2.2f);
        Press(arm, "slots/juicer2_1/JuicerCupClick");
        Run(2.2f);
    }

    // The map level is only raised; bought content or all presents handed out skip the present popup.
    [Theory]
    [InlineData(4, false, 5)]
    [InlineData(6, true, 6)]
    public void PlaysLevel4Through(int mapLevel, bool fullVersion, int savedLevel)
    {
        UnlockManager.instance.SetUnlockFullVersion(fullVersion);
        StartScene("Level4", mapLevel);
        Run(7);
        Assert.True(Logged("story line: Level4 line 3"));
        Assert.Equal("standby", View.mainArmature.animator.currentState);
        BrushTeeth();
        Assert.True(Tool(0).Complete);
        // The brush popup closes before the voice line plays, so the IndexOf comparison enforces
        // that order in the log.
        Assert.True(Debug.Logged.IndexOf("popup closed: BrushTeethPopup") < Debug.Logged.IndexOf("sound: Vo/62"));
        Shave();
        Assert.True(Tool(1).Complete);
        Assert.Equal(0, View.creamTool.GetComponent<FoamTool>().foamContainer.childCount);
        PopPimples();
        Assert.True(Tool(2).Complete);
        Trim(2);
        Assert.True(Tool(3).Complete);
        Assert.Equal(2, Tool(3).transform.Find("TrimmerArm/slots/1").GetComponent<Slot>().displayIndex);
        var juice = OpenJuice();
        // Fruit 1 is added last, so it sets the colour, giving 1 on both cups below.
        foreach (var fruit in new[] { 0, 3, 1 })
        {
            AddFruit(juice, fruit);
        }
        FinishJuice(juice);
        Assert.Equal(1, Colour(Tool(4).transform.GetChild(0)));
        Host.Drag(Tool(4), Live(Tool(4)));
        // Read straight after the drag, before any wait.
        var drinkCup = Ctt(Tool(4)).targets[0].transform.GetChild(0);
        Assert.Equal(1, Colour(drinkCup));
        Run(13);
        Assert.True(View.tools.All(t => t.Complete));
        Assert.Equal(savedLevel, UnlockManager.instance.GetUnlockMapLevel());
        Assert.Equal(1, UnlockManager.instance.GetLvCompleteCount());
        Assert.Equal(!fullVersion, Logged("popup open: PresentPopup"));
        Assert.Equal(fullVersion ? "MapPage" : "Level4", Host.CurrentScene);
    }

    // The cream is the one tool opened by the first tool's end; the razor shows only once it is spread.
    [Fact]
    public void CreamOpensOnlyAfterTheFirstTool()
    {
        Begin();
        var cream = View.creamTool;
        var foam = cream.GetComponent<FoamTool>();
        Host.Rub(cream, 2, Targets(foam.targets));
        // Rubbed before the first tool is done, the cream adds no foam.
        Assert.Equal(0, foam.foamContainer.childCount);
        BrushTeeth();
        Assert.True(cream.touchEnable);
        Assert.False(Tool(2).touchEnable);
        Assert.False(Tool(1).gameObject.activeSelf);
        Host.Rub(cream, 2, Targets(foam.targets));
        Run(1);
        Assert.Equal(2, foam.foamContainer.childCount);
        Assert.True(Tool(1).gameObject.activeSelf);
        Assert.False(cream.gameObject.activeSelf);
    }

    // The done flag is set after Close and read when the popup has closed: closed before the end,
    // the popup leaves its tool undone and the tool opens it again.
    [Theory]
    [InlineData(0, "BrushTeethPopup")]
    [InlineData(4, "MakeJuicePopup")]
    public void PopupClosedUnfinishedLeavesItsToolOpen(int tool, string popup)
    {
        Begin();
        if (tool == 0)
        {
            OpenBrushPopup();
        }
        else
        {
            PlayToJuice();
            OpenJuice();
        }
        // Closing through the container's close button ends the popup before its work is done.
        Press(Popup<BasePopUp>(popup).container, "CloseBtn");
        Run(3);
        Assert.True(Logged("popup closed: " + popup));
        Assert.False(Tool(tool).Complete);
        if (tool == 0)
        {
            OpenBrushPopup();
        }
        else
        {
            OpenJuice();
        }
        // The second open shows the tool still opens its popup after an early close.
        Assert.Equal(2, Debug.Logged.Count(l => l == "popup open: " + popup));
    }

    // Each fruit dropped sets the juicer, the stream and the cup to its colour, so the last one wins;
    // the third fruit opens the milk and shuts the fruits left.
    [Theory]
    [InlineData(0, 1, 2)]
    [InlineData(3, 2, 0)]
    public void JuiceTakesTheLastFruitsColour(int a, int b, int c)
    {
        Begin();
        PlayToJuice();
        var juice = OpenJuice();
        var arm = juice.mainArmature.transform;
        foreach (var fruit in new[] { a, b, c })
        {
            AddFruit(juice, fruit);
            Assert.Equal(fruit, juice.juiceColorIndex);
            foreach (var slot in new[] { "slots/juicer2_2", "slots/juicer3", "slots/cup_2" })
            {
                Assert.Equal(fruit, arm.Find(slot).GetComponent<Slot>().displayIndex);
            }
        }
        Run(2.2f);
        // After the third fruit and a short wait, the milk button takes clicks.
        Assert.True(Img(arm, "slots/Milk_2/MilkClick").raycastTarget);
        // The fruit left is shut: dragged to the juicer, it does not go in.
        var last = juice.fruitContainer.GetChild(0);
        // The fruit's index comes back from its name: "Fruit3" gives 2.
        AddFruit(juice, int.Parse(last.name.Substring("Fruit".Length)) - 1);
        Assert.Equal(c, juice.juiceColorIndex);
        // The colour stays c, and the fruit is still there, since the juicer no longer takes
        // fruit.
        Assert.True(last);
    }
}
