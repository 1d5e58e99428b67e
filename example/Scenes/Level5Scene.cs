// The host's part: the Level5 scene (the flower gift) and its popups: flower paint, add flower, find bug, bow.
using Bone2D;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public static class Level5Scene
{
    /// <summary>
    /// Builds the flower page: a scaled UI canvas with bars and buttons, a game view under its own
    /// World root, two stories on one armature, the view's objects at the tool target points, and
    /// the tools; the page gets its controllers last.
    /// </summary>
    public static void Build()
    {
        var page = Host.Root("MakeFlowerPage").AddComponent<MakeFlowerPageManager>();
        CommonPrefabs.Particles(page);
        page.toolDoneParticle = Host.Add<ParticleSystem>("ToolDoneParticle", page.transform);

        // The UI canvas: 100 canvas units to a world unit, its left edge at x -5.
        var ui = Host.Root("UI").AddComponent<MakeFlowerUIController>();
        ui.transform.position = new Vector3(-5, 0, 0);
        ui.transform.localScale = Vector3.one * 0.01f;
        // Top buttons at y 100 canvas units, one world unit up, 100 apart.
        ui.btnHome = Host.Rect("BtnHome", ui.transform, 0, 100);
        ui.btnStore = Host.Rect("BtnStore", ui.transform, 100, 100);
        ui.btnMoregame = Host.Rect("BtnMoregame", ui.transform, 200, 100);
        ui.firstBar = Host.Rect("FirstBar", ui.transform, -90, 0);
        Host.Obj("Bg", ui.firstBar);
        ui.secondBar = Host.Rect("SecondBar", ui.transform, -120, 0);
        // Builds ScrollBar, Viewport and Content by hand under the second bar.
        Host.Obj("Content", Host.Obj("Viewport", Host.Obj("ScrollBar", ui.secondBar).transform).transform);
        Host.Button("CloseBtn", ui.secondBar, ui.HideSecondBar);
        var progress = Host.Rect("ProgressBtn", ui.transform, 300, 100);
        Host.Button(progress, () => ui.ShowProgressPopup(progress));
        var bottom = Host.BottomText(ui.transform);

        // The view hangs under a separate World root, not the scaled UI, so its positions are
        // world units.
        var view = Host.Add<MakeFlowerGameViewController>("GameView", Host.Root("World").transform, false);
        var arm = view.mainArmature = Host.Arm("Character", view.transform, "give", "idle");
        view.levelDone = Host.Add<ParticleSystem>("LevelDone", view.transform);
        var heads = new[] { Host.Sprite("head_girl") };
        // Both stories share the Character armature and bottom text; the finish story starts
        // disabled, and only the first story's SkipAll is on the skip button.
        var story = Host.Story<Level5Story>("Story", view.transform, bottom, heads, "Vo/lv5_", "Level5 line ", 2);
        story.mainArmature = arm;
        view.story = story;
        var finish = Host.Story<Level5FinishStory>("FinishStory", view.transform, bottom, heads, "Vo/lv5_f", "Level5 finish line ", 2);
        finish.mainArmature = arm;
        finish.enabled = false;
        view.finishStory = finish;
        Host.Button("SkipBtn", ui.transform, story.SkipAll);

        // Flower at (2, 1), toys at (-1, -2), bunch at (1, 0) and bowknot at (0, 2) use the same
        // numbers as targets 1, 2, 3 and 5 below.
        view.flower = Host.Rect("Flower", view.transform, 2, 1, false);
        view.flowerPainter = Host.Add<RenderTexturePainter>("Canvas", view.flower);
        view.flowerPattern = Host.Add<SpriteRenderer>("Pattern", view.flower);
        view.flowerStickerContainer = Host.Obj("Stickers", view.flower).transform;
        // The hand set hangs on the armature, so it moves with the character.
        view.toysParent = Slots("Toys", view.transform, -1, -2);
        view.handtoysParent = Slots("HandToys", arm.transform, 0, -1);
        view.flowerContainer = Host.Rect("Bunch", view.transform, 1, 0);
        view.handItemParent = Host.Obj("HandItem", arm.transform).transform;
        view.bowknot = Host.Add<SpriteRenderer>("Bowknot", view.transform, false);
        // Set through position, so (0, 2) is in world space.
        view.bowknot.transform.position = new Vector3(0, 2, 0);
        view.handBowknot = Host.Add<SpriteRenderer>("HandBowknot", arm.transform);
        // Four toy buttons, each calling view.ChangeToy.
        ui.toyIcons = Host.Buttons("ToyIcons", ui.transform, "Toy", 4, view.ChangeToy);

        // Tools 1 to 5 on the first bar, each with its target in the view: flower, toys, bunch, bugs, bow.
        var targets = new[] { new Vector2(2, 1), new Vector2(-1, -2), new Vector2(1, 0), new Vector2(1.5f, -0.5f), new Vector2(0, 2) };
        // Kept in tool order, so index i pairs tool i+1 with its hover and its target.
        var hovers = new UnityAction<CollisionTriggerTool>[] { view.OnTool1HoverTarget, view.OnTool2HoverTarget,
            view.OnTool3HoverTarget, view.OnTool4HoverTarget, view.OnTool5HoverTarget };
        view.tools = new UIToolCompleteCheck[5];
        // Tools stack 100 units apart: i from 0 to 4 gives y 200, 100, 0, -100 and -200; each
        // target is a 0.5 box at targets[i], and only Tool1 starts touchable.
        for (var i = 0; i < 5; i++)
        {
            var target = Host.Box("Target" + (i + 1), view.transform, targets[i].x, targets[i].y, 0.5f);
            view.tools[i] = Host.Add<UIToolCompleteCheck>(Host.Tool("Tool" + (i + 1), ui.firstBar, 0, 200 - 100 * i, hovers[i], target));
            view.tools[i].touchEnable = i == 0;
        }

        // The page gets its controllers here, after both are filled.
        page.uiController = ui;
        page.gameViewController = view;
        CommonPrefabs.PopupLayer();
    }

    public static void RegisterPrefabs()
    {
        // Each popup puts its parts under a Content object set as its container.
        var paint = Host.Prefab("FlowerPaintPopup").AddComponent<FlowerPaintPopupController>();
        paint.container = Host.Obj("Content", paint.transform).transform;
        paint.canvasPaint = Host.PaintParts(paint, paint.container);

        var add = Host.Prefab("AddFlowerPopup").AddComponent<AddFlowerPopupController>();
        add.container = Host.Obj("Content", add.transform).transform;
        add.stickerContainer = Host.Board(add.container);
        add.secondContent = Host.Rect("SecondContent", add.container, 0, -300);
        // Three sets of three flower buttons; each tab passes its set straight to ShowSecondBar.
        add.bigFlowerIcons = Host.Buttons("BigFlowers", add.container, "Big", 3, add.AddBigFlower);
        add.middleFlowerIcons = Host.Buttons("MiddleFlowers", add.container, "Middle", 3, add.AddMidFlower);
        add.smallFlowerIcons = Host.Buttons("SmallFlowers", add.container, "Small", 3, add.AddSmallFlower);
        Host.Button("BigTab", add.container, () => add.ShowSecondBar(add.bigFlowerIcons));
        Host.Button("MiddleTab", add.container, () => add.ShowSecondBar(add.middleFlowerIcons));
        Host.Button("SmallTab", add.container, () => add.ShowSecondBar(add.smallFlowerIcons));
        Host.Button("ClearBtn", add.container, add.ClearAll);
        Host.Button("CloseBtn", add.container, add.Close);

        var bugs = Host.Prefab("FindBugPopup").AddComponent<FindBugPopupController>();
        bugs.container = Host.Obj("Content", bugs.transform).transform;
        bugs.doneParticle = Host.Add<ParticleSystem>("DoneParticle", bugs.container);
        bugs.bugsParent = Host.Rect("Bugs", bugs.container, 0, 0);
        // i - 1 places the bugs at x -1, 0 and 1, each touch-scaled and clickable with an armature
        // on its Body sprite.
        for (var i = 0; i < 3; i++)
        {
            var bug = Host.Rect("Bug" + (i + 1), bugs.bugsParent, i - 1, 0);
            bug.gameObject.AddComponent<UITouchScale>();
            bug.gameObject.AddComponent<ClickBug>();
            Host.Add<SpriteRenderer>("Body", bug).gameObject.AddComponent<Armature>();
        }

        var bow = Host.Prefab("ChooseBowknotPopup").AddComponent<ChooseBowknotPopupController>();
        bow.container = Host.Obj("Content", bow.transform).transform;
        bow.flyBowknot = Host.Add<SpriteRenderer>("FlyBowknot", bow.container);
        // Starts fully transparent.
        bow.flyBowknot.color = Color.clear;
        bow.closeBtn = Host.Add<DisplaySpriteFrames>("CloseBtn", bow.container);
        bow.closeBtn.gameObject.AddComponent<Image>();
        // Two frames in order, close then ok; the button calls Close whichever shows.
        bow.closeBtn.displaySpriteList = new[] { Host.Sprite("btn_close"), Host.Sprite("btn_ok") };
        Host.Button(bow.closeBtn, bow.Close);
        // The bow buttons aren't kept; each calls bow.ChangeBowknot.
        Host.Buttons("Bows", bow.container, "Bow", 3, bow.ChangeBowknot);
    }

    // Three sprite slots in a row.
    static Transform Slots(string name, Transform parent, float x, float y)
    {
        var slots = Host.Rect(name, parent, x, y);
        for (var i = 0; i < 3; i++)
        {
            // i * 0.5 places the three at local x 0, 0.5 and 1 from the row's origin.
            Host.Add<SpriteRenderer>(name + (i + 1), slots).transform.localPosition = new Vector3(i * 0.5f, 0, 0);
        }
        return slots;
    }
}
