// The host's part: the Level2 scene (the repair) and its popups, as the scene and prefab files would give them.
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public static class Level2Scene
{
    /// <summary>
    /// Builds three roots in order: Level2 with the page manager, Canvas with the UI, and
    /// PopupLayer last. The game view is an inactive child of the page rather than a root of its
    /// own.
    /// </summary>
    public static void Build()
    {
        var page = Host.Add<RepairPageManager>("RepairPage", Host.Root("Level2").transform);
        CommonPrefabs.Particles(page);
        page.toolDoneParticle = Host.Add<ParticleSystem>("ToolDoneParticle", page.transform);

        // The UI canvas: 100 UI units to a world unit.
        var canvas = Host.Root("Canvas").transform;
        // Unlike Level1's canvas, this one keeps its origin at the world origin.
        canvas.localScale = Vector3.one * 0.01f;
        var ui = page.uiController = Host.Add<RepairUIController>("UI", canvas);
        ui.btnHome = Host.Rect("BtnHome", canvas, -300, 100);
        ui.btnStore = Host.Rect("BtnStore", canvas, 300, 100);
        ui.btnMoregame = Host.Rect("BtnMoregame", canvas, 200, 100);
        ui.firstBar = Host.Rect("FirstBar", canvas, -90, 0);
        Host.Add<Image>("Bg", ui.firstBar);

        // The view starts inactive under the page object.
        var view = page.gameViewController = Host.Add<RepairGameViewController>("GameView", page.transform, false);
        view.container = Host.Obj("Container", view.transform).transform;
        var mia = view.mainArmature = Host.Arm("Mia", view.container, "talk", "happy", "laugh");
        // The bike colour material is built from the shader named BikeColor.
        view.bikeColorMat = new Material(Shader.Find("BikeColor"));

        // Tool 1 rubs two patches and tool 2 rubs one. The targets array below keeps that order.
        var patches1 = new[] { Patch("Patch1a", view.container, -3, 2), Patch("Patch1b", view.container, -3, 0.5f) };
        var patches2 = new[] { Patch("Patch2", view.container, -1.5f, 2) };
        var gear = Host.Obj("Gear", view.container).transform;
        // This sets the world position, not the local one. GearFitted starts inactive beside the
        // gear slot collider.
        gear.position = new Vector3(-3, -1);
        var gearSlot = Host.Box("GearSlot", gear, 0, 0);
        Host.Obj("GearFitted", gear, false);
        var bikeBody = Host.Box("BikeBody", view.container, -1.5f, -0.5f);
        // The tyre: child 0 the flat mark (removed when pumped), child 1 where the inflator stands.
        var tyre = Host.Box("Tyre", view.container, -1.5f, -2, 0.4f);
        // The tyre is a 0.4 square collider. Its renderer can show four frames, tyre_0 to tyre_3,
        // through DisplaySpriteFrames.
        Host.Add<SpriteRenderer>(tyre);
        var frames = Host.Add<DisplaySpriteFrames>(tyre);
        frames.displaySpriteList = new[] { Host.Sprite("tyre_0"), Host.Sprite("tyre_1"), Host.Sprite("tyre_2"), Host.Sprite("tyre_3") };
        Host.Obj("FlatMark", tyre.transform);
        Host.Obj("PumpPoint", tyre.transform).transform.localPosition = new Vector3(0.8f, 0.5f);

        // The bike starts inactive and holds the painter, the pattern and the sticker container.
        var bike = view.bike = Host.Obj("Bike", view.container, false).transform;
        view.bikePainter = Host.Add<RenderTexturePainter>(bike);
        view.bikePattern = Host.Add<SpriteRenderer>("Pattern", bike);
        view.stickerContainer = Host.Obj("Stickers", bike).transform;
        // The inflator and the canvas hand hint both start inactive.
        view.inflator = Host.Add<Inflator>("Inflator", view.container, false);
        view.handClick = Host.Rect("HandClick", canvas, 0, 0, false);

        view.tools = new UIToolCompleteCheck[5];
        var targets = new Collider2D[][] { patches1, patches2, new[] { gearSlot }, new[] { bikeBody }, new[] { tyre } };
        var hovers = new UnityAction<CollisionTriggerTool>[] { view.OnTool1Hover, view.OnTool2Hover, view.OnTool3Hover, view.OnTool4Hover, view.OnTool5Hover };
        for (var i = 0; i < 5; i++)
        {
            var tool = Host.Tool("Tool" + (i + 1), ui.firstBar, 0, 200 - 100 * i, hovers[i], targets[i]);
            view.tools[i] = Host.Add<UIToolCompleteCheck>(tool);
            // Tools 1 and 2 share the rub loop, and the other three are set to null explicitly.
            tool.loopSound = i < 2 ? "Level2/rub" : null;
            // Every tool reports its touch begin and end to the view.
            tool.onTouchBegin.AddListener(view.OnToolTouchBegin);
            tool.onTouchEnd.AddListener(view.OnToolTouchEnd);
        }

        // One bottom text, with its head icon at x -400, is shared by both stories.
        var bottom = Host.BottomText(canvas, -400);
        var icons = new[] { Host.Sprite("head_mia") };
        // The story has three lines (Vo/lv2_1 to Vo/lv2_3) and the finish story has two
        // (Vo/lv2_finish_1 and Vo/lv2_finish_2). Both use the game's Mia, and with one head every
        // timeLine is 1.
        view.story = Host.Story<Level2Story>("Story", view.transform, bottom, icons, "Vo/lv2_", "Level2Story line ", 3);
        view.story.mainArmature = mia;
        view.finishStory = Host.Story<Level2FinishStory>("FinishStory", view.transform, bottom, icons, "Vo/lv2_finish_", "Level2FinishStory line ", 2);
        view.finishStory.mainArmature = mia;
        // The finish story's component is disabled from the start, while its object stays active.
        view.finishStory.enabled = false;
        // The skip button is wired only to the first story's SkipAll.
        Host.Button("SkipBtn", canvas, view.story.SkipAll);

        // Made last, and kept unscaled here, unlike the Level3 popup layer.
        CommonPrefabs.PopupLayer();
    }

    public static void RegisterPrefabs()
    {
        // Two slots sit at x -1 and 1, y 1, each 0.5 square. Two pieces sit at x -2 and 2, y -2,
        // and each piece's only target is its own slot.
        var jigsaw = Host.Prefab("JigsawGearPopup").AddComponent<JigsawSecondPopController>();
        jigsaw.doneParticle = Host.Add<ParticleSystem>("DoneParticle", jigsaw.transform);
        jigsaw.pieces = new CollisionTriggerTool[2];
        for (var i = 0; i < 2; i++)
        {
            var slot = Host.Box("Slot" + (i + 1), jigsaw.transform, i * 2 - 1, 1, 0.5f);
            var piece = Host.Obj("Piece" + (i + 1), jigsaw.transform);
            piece.transform.localPosition = new Vector3(i * 4 - 2, -2);
            piece.AddComponent<UGUIDrag>();
            var tool = jigsaw.pieces[i] = piece.AddComponent<CollisionTriggerTool>();
            tool.targets = new Collider2D[] { slot };
            tool.onHover.AddListener(jigsaw.OnPieceHover);
        }

        var paint = Host.Prefab("PaintBikePopup").AddComponent<BikePaintPopupController>();
        paint.bandagePaint = Host.PaintParts(paint, paint.transform);
        // This sets the sprite on the pattern renderer that PaintParts has just created, so it has
        // to come after that call.
        paint.pattern.sprite = Host.Sprite("bike_pattern_1");
    }

    // A painted patch on the bike that a rubbing tool fades away.
    static BoxCollider2D Patch(string name, Transform parent, float x, float y)
    {
        // A 1 by 1 square with a white renderer.
        var box = Host.Box(name, parent, x, y);
        Host.Add<SpriteRenderer>(box).color = Color.white;
        return box;
    }
}
