// The host's part: the Level2 scene (the repair) and its popups, as the scene and prefab files would give them.
using System.Collections.Generic;
using Bone2D;
using UnityEngine;
using UnityEngine.UI;

public static class Level2Scene
{
    public static void Build()
    {
        var page = Host.Add<RepairPageManager>("RepairPage", Host.Root("Level2").transform);
        CommonPrefabs.Particles(page);
        page.toolDoneParticle = Host.Add<ParticleSystem>("ToolDoneParticle", page.transform);

        // The UI canvas: 100 UI units to a world unit.
        var canvas = Host.Root("Canvas").transform;
        canvas.localScale = Vector3.one * 0.01f;
        var ui = page.uiController = Host.Add<RepairUIController>("UI", canvas);
        ui.btnHome = Host.Rect("BtnHome", canvas, -300, 100);
        ui.btnStore = Host.Rect("BtnStore", canvas, 300, 100);
        ui.btnMoregame = Host.Rect("BtnMoregame", canvas, 200, 100);
        ui.firstBar = Host.Rect("FirstBar", canvas, -90, 0);
        Host.Add<Image>("Bg", ui.firstBar);

        var view = page.gameViewController = Host.Add<RepairGameViewController>("GameView", page.transform, false);
        view.container = Host.Obj("Container", view.transform).transform;
        var mia = view.mainArmature = Host.Add<Armature>("Mia", view.container);
        mia.animator = Host.Add<Animator>(mia);
        mia.anims = new[] { "talk", "happy", "laugh" };
        view.bikeColorMat = new Material(Shader.Find("BikeColor"));

        var patches1 = new[] { Patch("Patch1a", view.container, -3, 2), Patch("Patch1b", view.container, -3, 0.5f) };
        var patches2 = new[] { Patch("Patch2", view.container, -1.5f, 2) };
        var gear = Host.Obj("Gear", view.container).transform;
        gear.position = new Vector3(-3, -1);
        var gearSlot = Box("GearSlot", gear, 0, 0, 1);
        Host.Obj("GearFitted", gear, false);
        var bikeBody = Box("BikeBody", view.container, -1.5f, -0.5f, 1);
        // The tyre: child 0 the flat mark (removed when pumped), child 1 where the inflator stands.
        var tyre = Box("Tyre", view.container, -1.5f, -2, 0.4f);
        Host.Add<SpriteRenderer>(tyre);
        var frames = Host.Add<DisplaySpriteFrames>(tyre);
        frames.displaySpriteList = new[] { Host.Sprite("tyre_0"), Host.Sprite("tyre_1"), Host.Sprite("tyre_2"), Host.Sprite("tyre_3") };
        Host.Obj("FlatMark", tyre.transform);
        Host.Obj("PumpPoint", tyre.transform).transform.localPosition = new Vector3(0.8f, 0.5f);

        var bike = view.bike = Host.Obj("Bike", view.container, false).transform;
        view.bikePainter = Host.Add<RenderTexturePainter>(bike);
        view.bikePattern = Host.Add<SpriteRenderer>("Pattern", bike);
        view.stickerContainer = Host.Obj("Stickers", bike).transform;
        view.inflator = Host.Add<Inflator>("Inflator", view.container, false);
        view.handClick = Host.Rect("HandClick", canvas, 0, 0, false);

        view.tools = new UIToolCompleteCheck[5];
        var targets = new Collider2D[][] { patches1, patches2, new[] { gearSlot }, new[] { bikeBody }, new[] { tyre } };
        for (var i = 0; i < 5; i++)
        {
            var rect = Host.Rect("Tool" + (i + 1), ui.firstBar, 0, 200 - 100 * i);
            Host.Add<Image>(rect);
            view.tools[i] = Host.Add<UIToolCompleteCheck>(rect);
            Host.Add<UGUIDrag>(rect);
            var tool = Host.Add<CollisionTriggerTool>(rect);
            tool.targets = targets[i];
            tool.loopSound = i < 2 ? "Level2/rub" : null;
            tool.onTouchBegin.AddListener(view.OnToolTouchBegin);
            tool.onTouchEnd.AddListener(view.OnToolTouchEnd);
        }
        Hover(view, 0).AddListener(view.OnTool1Hover);
        Hover(view, 1).AddListener(view.OnTool2Hover);
        Hover(view, 2).AddListener(view.OnTool3Hover);
        Hover(view, 3).AddListener(view.OnTool4Hover);
        Hover(view, 4).AddListener(view.OnTool5Hover);

        var bottom = Host.BottomText(canvas, -400);
        var icons = new[] { Host.Sprite("head_mia") };
        view.story = Story<Level2Story>("Story", view, bottom, icons, "lv2_", 3);
        view.story.mainArmature = mia;
        view.finishStory = Story<Level2FinishStory>("FinishStory", view, bottom, icons, "lv2_finish_", 2);
        view.finishStory.mainArmature = mia;
        view.finishStory.enabled = false;
        Host.Button("SkipBtn", canvas, view.story.SkipAll);

        CommonPrefabs.PopupLayer();
    }

    public static void RegisterPrefabs()
    {
        var jigsaw = Host.Prefab("JigsawGearPopup").AddComponent<JigsawSecondPopController>();
        jigsaw.doneParticle = Host.Add<ParticleSystem>("DoneParticle", jigsaw.transform);
        jigsaw.pieces = new CollisionTriggerTool[2];
        for (var i = 0; i < 2; i++)
        {
            var slot = Box("Slot" + (i + 1), jigsaw.transform, i * 2 - 1, 1, 0.5f);
            var piece = Host.Obj("Piece" + (i + 1), jigsaw.transform);
            piece.transform.localPosition = new Vector3(i * 4 - 2, -2);
            piece.AddComponent<UGUIDrag>();
            var tool = jigsaw.pieces[i] = piece.AddComponent<CollisionTriggerTool>();
            tool.targets = new Collider2D[] { slot };
            tool.onHover.AddListener(jigsaw.OnPieceHover);
        }

        var paint = Host.Prefab("PaintBikePopup").AddComponent<BikePaintPopupController>();
        paint.bandagePaint = Host.Add<RenderTexturePainter>("Canvas", paint.transform);
        paint.pattern = Host.Add<SpriteRenderer>("Pattern", paint.transform);
        paint.pattern.sprite = Host.Sprite("bike_pattern_1");
        paint.stickerContainer = Host.Board(paint.transform);
        Host.PaintButtons(paint, paint.transform);
    }


    static BoxCollider2D Box(string name, Transform parent, float x, float y, float size)
    {
        var box = Host.Add<BoxCollider2D>(name, parent);
        box.transform.localPosition = new Vector3(x, y);
        box.size = Vector2.one * size;
        return box;
    }

    // A painted patch on the bike that a rubbing tool fades away.
    static BoxCollider2D Patch(string name, Transform parent, float x, float y)
    {
        var box = Box(name, parent, x, y, 1);
        Host.Add<SpriteRenderer>(box).color = Color.white;
        return box;
    }

    static UnityEngine.Events.UnityEvent<CollisionTriggerTool> Hover(RepairGameViewController view, int i) =>
        view.tools[i].GetComponent<CollisionTriggerTool>().onHover;

    static T Story<T>(string name, RepairGameViewController view, StoryBottomText bottom, Sprite[] icons, string file, int count)
        where T : LevelStoryBase
    {
        var story = Host.Add<T>(name, view.transform);
        story.bottomText = bottom;
        story.headIcons = icons;
        story.lines = new List<SoundTimeLinePlayer.TimeLineData>();
        for (var i = 1; i <= count; i++)
        {
            story.lines.Add(new SoundTimeLinePlayer.TimeLineData { filePath = "Vo/" + file + i, text = typeof(T).Name + " line " + i, timeLine = 1 });
        }
        return story;
    }
}
