// The host's part: the Level1 scene (the cure): the page, its tool bars, Mia's body with the tools'
// targets, the story, and the bandage popup prefab.
using Bone2D;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public static class Level1Scene
{
    /// <summary>
    /// Builds four roots: PopupLayer, Game, UI and Page. Host keeps each root inactive until this
    /// method returns, so every field assignment below is in place before any component on them
    /// wakes.
    /// </summary>
    public static void Build()
    {
        var popupLayer = CommonPrefabs.PopupLayer();

        // The game view, shown by StartCure: Mia comes in from 7.68 to the right.
        var view = Host.Add<CureGameViewController>("GameView", Host.Root("Game").transform, false);
        view.container = Host.Obj("Container", view.transform).transform;
        view.gameBg = Host.Obj("GameBg", view.container, false);
        var mia = view.mainArmature = Host.Arm("Mia", view.container, "idle");
        mia.gameObject.SetActive(false);
        mia.transform.localPosition = new Vector3(7.68f, 0, 0);
        // The slots go under Mia's transform, so the tool targets move with her when she walks in.
        var slots = Host.Obj("slots", mia.transform).transform;
        // The wound spot at (-1, 1) is tool 1's target, and the swollen spot at the centre is tool
        // 2's target.
        var wound = Spot(slots, "wound", -1, 1);
        var swollen = Spot(slots, "swollen", 0, 0);
        // The leg slot sits 2.5 below Mia's centre. It holds the bare leg and the inactive
        // bandaged leg, and LegCol at the same point is tool 3's target.
        var leg = Host.Add<Slot>("MlegL", slots);
        leg.transform.localPosition = new Vector3(0, -2.5f, 0);
        Host.Obj("Leg", leg.transform);
        Host.Obj("LegBandage", leg.transform, false);
        var legCol = Host.Box("LegCol", mia.transform, 0, -2.5f);
        // Three scratches are stacked at x 2.5 with y 1.2, 0 and -1.2. All three go to tool 4 as
        // one target array, so a drag step over any of them raises its hover.
        var scratches = new[] { Spot(slots, "scratch1", 2.5f, 1.2f), Spot(slots, "scratch2", 2.5f, 0), Spot(slots, "scratch3", 2.5f, -1.2f) };
        // The arm collider is tool 5's target, and its Patch sprite and Mark child sit on it.
        var arm = Host.Box("ArmCol", mia.transform, -2.5f, -0.5f);
        Host.Add<SpriteRenderer>("Patch", arm.transform);
        Host.Obj("Mark", arm.transform);

        // The bandage starts inactive at the leg's local position, so whatever is painted on it
        // lines up with the leg.
        view.bandage = Host.Obj("Bandage", mia.transform, false).transform;
        view.bandage.localPosition = leg.transform.localPosition;
        view.bandagePainter = Host.Add<RenderTexturePainter>(view.bandage);
        view.bandagePattern = Host.Add<SpriteRenderer>("Pattern", view.bandage);
        view.bandageContainer = Host.Obj("Stickers", view.bandage).transform;
        view.plate = Host.Add<TweezerPlate>("Plate", view.transform, false);
        view.iceBagFly = Host.Add<SpriteRenderer>("IceBagFly", view.transform, false);

        // The UI: a world-space canvas, 100 units to a world unit, the bars on the left.
        var canvas = Host.Root("UI").transform;
        // At scale 0.01, a UI offset of 100 is one world unit. For example, tool 1 at y 200 in a
        // bar at x -90 lands about 2 units above and 0.9 left of the canvas origin at x -7.
        canvas.localScale = Vector3.one * 0.01f;
        canvas.position = new Vector3(-7, 0, 0);

        // The story: its own Mia, the bottom text in the UI.
        var story = Host.Story<Level1Story>("Story", view.transform, Host.BottomText(canvas, 300), new[] { Host.Sprite("mia_head") },
            "Vo/lv1_", "Level1 line ", 3);
        // The story has its own armature with the three talk clips, separate from the game's Mia.
        story.mainArmature = Host.Arm("StoryMia", story.transform, "talk1", "talk2", "talk3");
        view.story = story;
        Host.Button("SkipBtn", canvas, story.SkipAll);

        var ui = Host.Add<CureUIController>("UIController", canvas);
        ui.btnHome = Host.Rect("BtnHome", ui.transform, 0, 400);
        ui.btnStore = Host.Rect("BtnStore", ui.transform, 100, 400);
        ui.btnMoregame = Host.Rect("BtnMoregame", ui.transform, 200, 400);
        ui.firstBar = Host.Rect("FirstBar", ui.transform, -90, 0);
        Host.Obj("BarBg", ui.firstBar);
        // The hovers and targets arrays are index-aligned: tool i + 1 gets hovers[i] and
        // targets[i].
        var hovers = new UnityAction<CollisionTriggerTool>[] { view.OnTool1Hover, view.OnTool2Hover, view.OnTool3Hover, view.OnTool4Hover, view.OnTool5Hover };
        var targets = new[] { new Collider2D[] { wound }, new Collider2D[] { swollen }, new Collider2D[] { legCol }, scratches, new Collider2D[] { arm } };
        view.tools = new UIToolCompleteCheck[5];
        for (var i = 0; i < 5; i++)
        {
            // The tools sit at y 200, 100, 0, -100 and -200, so Tool1 is on top. Each tool also
            // gets a UIToolCompleteCheck on its own object.
            view.tools[i] = Host.Add<UIToolCompleteCheck>(Host.Tool("Tool" + (i + 1), ui.firstBar, 0, 200 - 100 * i, hovers[i], targets[i]));
        }
        // Only tools 1 and 4, the wound and the scratches, are given a loop sound, and it is the
        // same rub clip for both.
        view.tools[0].GetComponent<CollisionTriggerTool>().loopSound = view.tools[3].GetComponent<CollisionTriggerTool>().loopSound = "Sounds/LV1/rub";
        // Tool 3 gets an Icon child holding an inactive BandageFly object.
        Host.Obj("BandageFly", Host.Obj("Icon", view.tools[2].transform).transform, false);
        // Tool 5 carries the syringe armature with idle, inject and done clips.
        Host.Arm("SyringeInject", view.tools[4].transform, "idle", "inject", "done");

        // The second bar keeps the ScrollBar/Viewport/Content chain, and its close button calls
        // HideSecondBar.
        ui.secondBar = Host.Rect("SecondBar", ui.transform, -120, 0);
        Host.Obj("Content", Host.Obj("Viewport", Host.Obj("ScrollBar", ui.secondBar).transform).transform);
        Host.Button("CloseBtn", ui.secondBar, ui.HideSecondBar);
        // Index 0 of SecondIcons holds the ice bag choices and index 1 holds the patch choices.
        ui.SecondIcons = new[] { Icons(ui.transform, "IceBags", view.ChangeIceBag), Icons(ui.transform, "Patches", view.ChangePatch) };

        var page = Host.Add<CurePageManager>("CurePage", Host.Root("Page").transform);
        page.uiController = ui;
        page.gameViewController = view;
        page.toolDoneParticle = Host.Add<ParticleSystem>("ToolDoneParticle", page.transform);
        CommonPrefabs.Particles(page);
    }

    /// <summary>
    /// PaintParts builds the popup's canvas, pattern, board and buttons inside the container. The
    /// painter it returns becomes bandagePaint.
    /// </summary>
    public static void RegisterPrefabs()
    {
        var popup = Host.Prefab("BandagePopup").AddComponent<BandagePopupController>();
        popup.container = Host.Obj("Container", popup.transform).transform;
        popup.bandagePaint = Host.PaintParts(popup, popup.container);
    }


    // A slot whose display child is the target collider with its sprite.
    static BoxCollider2D Spot(Transform slots, string name, float x, float y)
    {
        var slot = Host.Add<Slot>(name, slots);
        slot.transform.localPosition = new Vector3(x, y, 0);
        // The collider sits at the slot's origin as a 1 by 1 square, because Box uses size 1 and
        // height 0 means square.
        var box = Host.Box(name + "Col", slot.transform, 0, 0);
        Host.Add<SpriteRenderer>(box);
        return box;
    }

    // A second bar's choices: a toggle group of three, each with a frame and its icon (child 1).
    static RectTransform Icons(Transform parent, string name, System.Action<GameObject> onPick)
    {
        // The bar is 300 high, and the items fall at y 0, -100 and -200 (100 - 100 * i).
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
            // The listener fires on both on and off. Only turning on calls onPick, so moving the
            // group's choice from one item to another calls onPick once, for the new item.
            toggle.onValueChanged.AddListener(on => { if (on) onPick(item.gameObject); });
        }
        return icons;
    }
}
