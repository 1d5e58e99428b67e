// The host's part: the Level1 scene (the cure): the page, its tool bars, Mia's body with the tools'
// targets, the story, and the bandage popup prefab.
using System.Collections.Generic;
using Bone2D;
using UnityEngine;
using UnityEngine.UI;

public static class Level1Scene
{
    public static void Build()
    {
        var popupLayer = CommonPrefabs.PopupLayer();

        // The game view, shown by StartCure: Mia comes in from 7.68 to the right.
        var view = Host.Add<CureGameViewController>("GameView", Host.Root("Game").transform, false);
        view.container = Host.Obj("Container", view.transform).transform;
        view.gameBg = Host.Obj("GameBg", view.container, false);
        var mia = Host.Add<Armature>("Mia", view.container, false);
        mia.transform.localPosition = new Vector3(7.68f, 0, 0);
        mia.animator = Host.Add<Animator>(mia);
        mia.anims = new[] { "idle" };
        view.mainArmature = mia;
        var slots = Host.Obj("slots", mia.transform).transform;
        var wound = Spot(slots, "wound", -1, 1);
        var swollen = Spot(slots, "swollen", 0, 0);
        var leg = Host.Add<Slot>("MlegL", slots);
        leg.transform.localPosition = new Vector3(0, -2.5f, 0);
        Host.Obj("Leg", leg.transform);
        Host.Obj("LegBandage", leg.transform, false);
        var legCol = Box("LegCol", mia.transform, 0, -2.5f);
        var scratches = new[] { Spot(slots, "scratch1", 2.5f, 1.2f), Spot(slots, "scratch2", 2.5f, 0), Spot(slots, "scratch3", 2.5f, -1.2f) };
        var arm = Box("ArmCol", mia.transform, -2.5f, -0.5f);
        Host.Add<SpriteRenderer>("Patch", arm.transform);
        Host.Obj("Mark", arm.transform);

        view.bandage = Host.Obj("Bandage", mia.transform, false).transform;
        view.bandage.localPosition = leg.transform.localPosition;
        view.bandagePainter = Host.Add<RenderTexturePainter>(view.bandage);
        view.bandagePattern = Host.Add<SpriteRenderer>("Pattern", view.bandage);
        view.bandageContainer = Host.Obj("Stickers", view.bandage).transform;
        view.plate = Host.Add<TweezerPlate>("Plate", view.transform, false);
        view.iceBagFly = Host.Add<SpriteRenderer>("IceBagFly", view.transform, false);

        // The story: its own Mia, the bottom text in the UI.
        var story = Host.Add<Level1Story>("Story", view.transform);
        story.mainArmature = Host.Add<Armature>("StoryMia", story.transform);
        story.mainArmature.animator = Host.Add<Animator>(story.mainArmature);
        story.mainArmature.anims = new[] { "talk1", "talk2", "talk3" };
        story.headIcons = new[] { Host.Sprite("mia_head") };
        story.lines = new List<SoundTimeLinePlayer.TimeLineData>();
        for (var i = 1; i <= 3; i++)
        {
            story.lines.Add(new SoundTimeLinePlayer.TimeLineData { filePath = "Vo/lv1_" + i, text = "Level1 line " + i, timeLine = 1 });
        }
        view.story = story;

        // The UI: a world-space canvas, 100 units to a world unit, the bars on the left.
        var canvas = Host.Root("UI").transform;
        canvas.localScale = Vector3.one * 0.01f;
        canvas.position = new Vector3(-7, 0, 0);
        var ui = Host.Add<CureUIController>("UIController", canvas);
        ui.btnHome = Host.Rect("BtnHome", ui.transform, 0, 400);
        ui.btnStore = Host.Rect("BtnStore", ui.transform, 100, 400);
        ui.btnMoregame = Host.Rect("BtnMoregame", ui.transform, 200, 400);
        ui.firstBar = Host.Rect("FirstBar", ui.transform, -90, 0);
        Host.Obj("BarBg", ui.firstBar);
        view.tools = new UIToolCompleteCheck[5];
        for (var i = 0; i < 5; i++)
        {
            var t = Host.Rect("Tool" + (i + 1), ui.firstBar, 0, 200 - 100 * i);
            Host.Add<Image>(t);
            Host.Add<UGUIDrag>(t);
            Host.Add<CollisionTriggerTool>(t);
            view.tools[i] = Host.Add<UIToolCompleteCheck>(t);
        }
        Tool(view.tools[0], view.OnTool1Hover, wound).loopSound = "Sounds/LV1/rub";
        Tool(view.tools[1], view.OnTool2Hover, swollen);
        Tool(view.tools[2], view.OnTool3Hover, legCol);
        Tool(view.tools[3], view.OnTool4Hover, scratches).loopSound = "Sounds/LV1/rub";
        Tool(view.tools[4], view.OnTool5Hover, arm);
        Host.Obj("BandageFly", Host.Obj("Icon", view.tools[2].transform).transform, false);
        var syringe = Host.Add<Armature>("SyringeInject", view.tools[4].transform);
        syringe.animator = Host.Add<Animator>(syringe);
        syringe.anims = new[] { "idle", "inject", "done" };

        ui.secondBar = Host.Rect("SecondBar", ui.transform, -120, 0);
        Host.Obj("Content", Host.Obj("Viewport", Host.Obj("ScrollBar", ui.secondBar).transform).transform);
        Host.Button("CloseBtn", ui.secondBar, ui.HideSecondBar);
        ui.SecondIcons = new[] { Icons(ui.transform, "IceBags", view.ChangeIceBag), Icons(ui.transform, "Patches", view.ChangePatch) };

        story.bottomText = Host.BottomText(canvas, 300);
        Host.Button("SkipBtn", canvas, story.SkipAll);

        var page = Host.Add<CurePageManager>("CurePage", Host.Root("Page").transform);
        page.uiController = ui;
        page.gameViewController = view;
        page.toolDoneParticle = Host.Add<ParticleSystem>("ToolDoneParticle", page.transform);
        CommonPrefabs.Particles(page);
    }

    public static void RegisterPrefabs()
    {
        var popup = Host.Prefab("BandagePopup").AddComponent<BandagePopupController>();
        popup.container = Host.Obj("Container", popup.transform).transform;
        popup.bandagePaint = Host.Add<RenderTexturePainter>("Canvas", popup.container);
        popup.pattern = Host.Add<SpriteRenderer>("Pattern", popup.container);
        popup.stickerContainer = Host.Board(popup.container);
        Host.PaintButtons(popup, popup.container);
    }


    static BoxCollider2D Box(string name, Transform parent, float x, float y)
    {
        var box = Host.Add<BoxCollider2D>(name, parent);
        box.transform.localPosition = new Vector3(x, y, 0);
        return box;
    }

    // A slot whose display child is the target collider with its sprite.
    static BoxCollider2D Spot(Transform slots, string name, float x, float y)
    {
        var slot = Host.Add<Slot>(name, slots);
        slot.transform.localPosition = new Vector3(x, y, 0);
        var box = Box(name + "Col", slot.transform, 0, 0);
        Host.Add<SpriteRenderer>(box);
        return box;
    }

    static CollisionTriggerTool Tool(UIToolCompleteCheck check, UnityEngine.Events.UnityAction<CollisionTriggerTool> onHover, params Collider2D[] targets)
    {
        var tool = check.GetComponent<CollisionTriggerTool>();
        tool.targets = targets;
        tool.onHover.AddListener(onHover);
        return tool;
    }

    // A second bar's choices: a toggle group of three, each with a frame and its icon (child 1).
    static RectTransform Icons(Transform parent, string name, System.Action<GameObject> onPick)
    {
        var icons = Host.Rect(name, parent, 0, 0);
        icons.sizeDelta = new Vector2(100, 300);
        var group = Host.Add<ToggleGroup>(icons);
        for (var i = 1; i <= 3; i++)
        {
            var item = Host.Rect(name + i, icons, 0, 100 - 100 * i);
            Host.Obj("Frame", item);
            Host.Add<Image>("Icon", item).sprite = Host.Sprite(name + "_" + i);
            var toggle = Host.Add<Toggle>(item);
            toggle.group = group;
            toggle.onValueChanged.AddListener(on => { if (on) onPick(item.gameObject); });
        }
        return icons;
    }
}
