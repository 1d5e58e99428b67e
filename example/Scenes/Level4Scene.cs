// The host's part: the Level4 scene (the wash): the page, the UI canvas (bars, tools, hand tip, story
// text), the game view (the face with its mouth, beard, pimples and sideburns) and the level's popups.
// The UI canvas and the popup layer are scaled 0.01 (100 px a world unit), the game view is in world units.
using System.Collections.Generic;
using Bone2D;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// Builds the wash page in order: the page first, so the view, UI controller and tools can be
/// handed to it, then the face targets, the tool bar, the knives, the story and last the popup
/// layer.
/// </summary>
public static class Level4Scene
{
    public static void Build()
    {
        var page = Host.Root("WashPage").AddComponent<WashPageManager>();
        CommonPrefabs.Particles(page);
        page.toolDoneParticle = Host.Add<ParticleSystem>("ToolDoneParticle", page.transform);
        var view = page.gameViewController = Host.Add<WashGameViewController>("GameView", page.transform, false);
        var v = view.transform;
        var face = view.mainArmature = Host.Arm("Face", v);
        // The mouth is a collider target shared by the toothbrush and the juice cup; the drink cup
        // hangs under it and starts hidden.
        var mouth = Host.Box("Mouth", v, 0, -1, 0.6f);
        var drinkCup = Host.Arm("DrinkCup", mouth.transform, "idle", "drink");
        drinkCup.gameObject.SetActive(false);
        Disp(drinkCup.transform, "slots/cup_2", 4);
        // SlotCol hands back each slot's collider, so these arrays are the tools' targets; the
        // beard colliders serve both the cream's foam and the razor.
        var beards = new[] { SlotCol("Beard1", v, -0.5f, -1.7f, 0.6f), SlotCol("Beard2", v, 0.5f, -1.7f, 0.6f) };
        var pimples = new[] { SlotCol("Pimple1", v, -0.8f, 0.8f, 0.3f), SlotCol("Pimple2", v, -0.5f, 0.3f, 0.3f),
            SlotCol("Pimple3", v, 0.5f, 0.3f, 0.3f), SlotCol("Pimple4", v, 0.8f, 0.8f, 0.3f) };
        var sideburns = new[] { SlotCol("Sideburn1", v, -1.3f, 0, 0.4f), SlotCol("Sideburn2", v, 1.3f, 0, 0.4f) };
        // One foam container: the cream's FoamTool fills it and the razor's FoamCleanTool works on
        // the same one.
        var foam = Host.Obj("Foam", v).transform;
        view.beardPrefab = Resources.Load<GameObject>("Level4/Beard");

        var canvas = Host.Root("UICanvas").transform;
        canvas.localPosition = new Vector3(-5, 0, 0);
        canvas.localScale = Vector3.one * 0.01f;
        var ui = page.uiController = canvas.gameObject.AddComponent<WashUIController>();
        // The canvas is scaled 0.01, so y 500 puts the top buttons five world units up, 100 canvas
        // units (one world unit) apart.
        ui.btnHome = Host.Rect("BtnHome", canvas, 100, 500);
        ui.btnStore = Host.Rect("BtnStore", canvas, 200, 500);
        ui.btnMoregame = Host.Rect("BtnMoregame", canvas, 300, 500);
        ui.handTip = Host.Rect("HandTip", canvas, 0, 0, false);
        ui.handTip.gameObject.AddComponent<Image>();
        // The bar's tools sit 120 canvas units apart, from y 300 down to -180; the razor shares
        // the cream's y 180 and starts inactive.
        var bar = ui.firstBar = Host.Rect("FirstBar", canvas, -90, 0);
        Host.Obj("Bg", bar);
        // Only the toothbrush and razor start touchable; the pimple tool, trimmer, cup and cream
        // start with touchEnable false.
        var brush = Tool("Toothbrush", bar, 300, true, ui, view.OnTool1Hover, mouth);
        // The cream isn't made by Tool: it has no hover call or hand-tip hiding, drags by
        // UGUIDrag, and stays out of view.tools.
        var cream = view.creamTool = Host.Add<UIToolCompleteCheck>(Host.Rect("Cream", bar, 0, 180));
        cream.touchEnable = false;
        Host.Add<Image>(cream);
        Host.Add<UGUIDrag>(cream);
        var foamTool = cream.gameObject.AddComponent<FoamTool>();
        foamTool.targets = beards;
        foamTool.foamPrefab = Resources.Load<GameObject>("Level4/Foam");
        foamTool.foamContainer = foam;
        foamTool.onFoamDone.AddListener(view.OnShaveCreamDone);
        var razor = Tool("Razor", bar, 180, true, ui, view.OnTool2Hover, beards);
        razor.gameObject.SetActive(false);
        // The loop sound goes on the CollisionTriggerTool on the razor's own object.
        razor.GetComponent<CollisionTriggerTool>().loopSound = "Sounds/LV4/shave";
        razor.gameObject.AddComponent<FoamCleanTool>().foamContainer = foam;
        var pimpleTool = Tool("PimpleTool", bar, 60, false, ui, view.OnTool3Hover, pimples);
        var trimmer = Tool("Trimmer", bar, -60, false, ui, view.OnTool4Hover, sideburns);
        trimmer.clickTool = true;
        trimmer.onClick.AddListener(view.OnKnifeClick);
        Disp(trimmer.transform, "TrimmerArm/slots/1", 3);
        var cup = Tool("JuiceCup", bar, -180, false, ui, view.OnTool5Hover, mouth);
        cup.clickTool = true;
        Disp(cup.transform, "CupArm/slots/cup_2", 4);
        var cupTool = cup.GetComponent<CollisionTriggerTool>();
        cup.onClick.AddListener(() => view.ShowMakeJuicePopup(cupTool));
        // Index i holds the tool whose hover is OnTool(i+1)Hover; the cream has no place here.
        view.tools = new[] { brush, razor, pimpleTool, trimmer, cup };

        ui.secondBar = Host.Rect("SecondBar", canvas, -120, 0);
        At(ui.secondBar, "ScrollBar/Viewport/Content");
        Host.Button("CloseBtn", ui.secondBar, ui.HideSecondBar);
        var progress = Host.Rect("ProgressBtn", canvas, 400, 500);
        Host.Button(progress, () => ui.ShowProgressPopup(progress));
        var knives = Host.Rect("Knives", canvas, 0, 0);
        // 360 canvas units tall, room for three 120-unit blades at y 120, 0 and -120.
        knives.sizeDelta = new Vector2(120, 360);
        var group = knives.gameObject.AddComponent<ToggleGroup>();
        for (int i = 0; i < 3; i++)
        {
            var blade = Host.Rect("Blade" + (i + 1), knives, 0, 120 - 120 * i).gameObject;
            blade.AddComponent<Image>();
            var toggle = blade.AddComponent<Toggle>();
            toggle.group = group;
            // blade is declared inside the loop, so each listener keeps its own blade; the
            // listener ignores the toggle's bool and runs on every change of value, on or off.
            toggle.onValueChanged.AddListener(on => view.ChangeKnife(blade));
        }
        ui.SecondIcons = new[] { knives };

        var bottom = Host.BottomText(canvas);
        // The story sits in the game view, writes to the canvas's bottom text and uses one head
        // sprite.
        var story = view.story = Host.Story<Level4Story>("Story", v, bottom, new[] { Host.Sprite("Head1") }, "Vo/lv4_", "Level4 line ", 3);
        story.mainArmature = face;
        story.storybg = Host.Add<SpriteRenderer>("StoryBg", story.transform);
        Host.Button("SkipBtn", canvas, story.SkipAll);

        CommonPrefabs.PopupLayer().localScale = Vector3.one * 0.01f;
    }

    /// <summary>
    /// Sets up prefabs by name; Build loads "Level4/Beard" and "Level4/Foam", and the popups here
    /// are laid out in canvas units.
    /// </summary>
    public static void RegisterPrefabs()
    {
        Host.Arm("Clipping", Host.Prefab("Level4/Beard").transform, "idle", "fall");
        Host.Prefab("Level4/Foam").AddComponent<SpriteRenderer>();
        Host.Prefab("DropDirty").AddComponent<Image>();

        var teeth = Host.Prefab("BrushTeethPopup").AddComponent<BrushTeethPopupController>();
        // Container sets the popup's container and hand tip and returns the container, so c is
        // reused as each popup's parent.
        var c = Container(teeth, out teeth.handTip);
        teeth.blingbling = Host.Add<ParticleSystem>("Blingbling", c);
        teeth.doneParticle = Host.Add<ParticleSystem>("DoneParticle", c);
        // Stains and tartars sit 200 units apart, the tartars 100 lower; each collider is 60
        // units.
        var stains = new[] { SlotCol("Stain1", c, -100, 0, 60), SlotCol("Stain2", c, 100, 0, 60) };
        var tartars = new[] { SlotCol("Tartar1", c, -100, -100, 60), SlotCol("Tartar2", c, 100, -100, 60) };
        // Brush and hook start at the same point, but the brush aims at the stains and the hook at
        // the tartars.
        teeth.brushTool = (RectTransform)Host.Tool("Brush", c, 1068, -250, teeth.OnBrushHoverTarget, stains).transform;
        teeth.hookTool = (RectTransform)Host.Tool("Hook", c, 1068, -250, teeth.OnHookHoverTarget, tartars).transform;
        Host.Arm("HookArm", teeth.hookTool, "idle", "pull");
        Host.Button("CloseBtn", c, teeth.Close);

        var pimple = Host.Prefab("PopPimplePopup").AddComponent<PopPimplePopupController>();
        c = Container(pimple, out pimple.handTip);
        pimple.handClickTip = Host.Rect("HandClickTip", c, 0, 0, false);
        pimple.doneParticle = Host.Add<ParticleSystem>("DoneParticle", c);
        pimple.glove = Host.Arm("Glove", c, "idle");
        pimple.pimple = Host.Arm("Pimple", c, "pop");
        var pimpleBtn = Host.Add<Image>("PimpleBtn", c);
        Host.Button(pimpleBtn, () => pimple.OnPopPimp(pimpleBtn));

        var juice = Host.Prefab("MakeJuicePopup").AddComponent<MakeJuicePopupController>();
        c = Container(juice, out juice.handTip);
        juice.handClickTip = Host.Rect("HandClickTip", c, 0, 0, false);
        juice.doneParticle = Host.Add<ParticleSystem>("DoneParticle", c);
        // The juicer armature is the popup's main armature, given the animations idle through cup.
        var arm = juice.mainArmature = Host.Arm("Juicer", c, "idle", "fruit", "milk", "stir", "pour", "cup");
        // Each slot path gets a clear, raycast-off Image; a null handler, as for the fruit slot,
        // makes the image but no button.
        var clicks = new Dictionary<string, UnityAction<Image>> { { "slots/juicer2_1/fruit", null },
            { "slots/juicer1/JuicerBtnClick", juice.OnJuicerBtnClick }, { "slots/juicer2_1/JuicerCupClick", juice.OnJuicerCupClick },
            { "slots/Milk_2/MilkClick", juice.OnMilkClick } };
        // img and call are new each pass, so each button calls its own handler with its own image.
        foreach (var (path, call) in clicks)
        {
            var img = At(arm.transform, path).gameObject.AddComponent<Image>();
            img.raycastTarget = false;
            img.color = Color.clear;
            if (call != null)
                Host.Button(img, () => call(img));
        }
        foreach (var path in new[] { "slots/juicer2_2", "slots/juicer3", "slots/cup_2" })
        {
            Disp(arm.transform, path, 4);
        }
        // One 100-unit collider at the container's centre is the target of every fruit and of the
        // ice.
        var juicer = Host.Box("JuicerCol", c, 0, 0, 100);
        juice.fruitContainer = Host.Rect("Fruits", c, 0, -250);
        for (int i = 0; i < 4; i++)
        {
            // Fruits sit 150 apart: i from 0 to 3 gives x -225, -75, 75 and 225.
            var fruit = Host.Tool("Fruit" + (i + 1), juice.fruitContainer, -225 + 150 * i, 0, juice.OnFruitHover, juicer);
            // The index is cast to the juice colour, so the enum's first four values follow the
            // fruit order.
            fruit.gameObject.AddComponent<ColorFruit>().juiceColor = (ColorFruit.FruitJuiceColor)i;
            Host.Obj("Shadow", fruit.transform);
            Host.Add<ParticleSystem>("Particle", fruit.transform, false);
        }
        juice.toolIce = (RectTransform)Host.Tool("Ice", c, -1068, 150, juice.OnToolIceHover, juicer).transform;
        juice.toolIce.gameObject.SetActive(false);
        Host.Button("CloseBtn", c, juice.Close);
    }

    // The path's objects, made where missing.
    static Transform At(Transform t, string path)
    {
        foreach (var part in path.Split('/'))
        {
            // Each part has no slash, so Find checks direct children; an existing part is reused,
            // so paths sharing a start share one object.
            t = t.Find(part) ?? Host.Obj(part, t).transform;
        }
        return t;
    }

    // A slot with n display children (a blade, a juice colour each).
    static void Disp(Transform root, string path, int n)
    {
        var t = At(root, path);
        // Children Display0 to Display(n-1); for n 4 that is Display0 to Display3.
        for (int i = 0; i < n; i++)
        {
            Host.Obj("Display" + i, t);
        }
        t.gameObject.AddComponent<Slot>().displayIndex = 0;
    }

    // A target: a slot holding its picture (child 0) and its collider (child 1), as the tools read them.
    static BoxCollider2D SlotCol(string name, Transform parent, float x, float y, float size)
    {
        var slot = Host.Rect(name, parent, x, y).gameObject;
        slot.AddComponent<Slot>();
        Host.Add<Image>("Picture", slot.transform).sprite = Host.Sprite(name);
        // Returns the collider, not the slot, so callers collect targets directly.
        return Host.Box("Collider", slot.transform, 0, 0, size);
    }

    // A first-bar tool: touching it hides the hand tip.
    static UIToolCompleteCheck Tool(string name, Transform bar, float y, bool touchable, WashUIController ui,
        UnityAction<CollisionTriggerTool> hover, params Collider2D[] targets)
    {
        var tool = Host.Tool(name, bar, 0, y, hover, targets);
        // Any touch on the tool hides the hand tip; the tool argument is ignored.
        tool.onTouchBegin.AddListener(t => ui.HideHandTip());
        var check = Host.Add<UIToolCompleteCheck>(tool);
        check.touchEnable = touchable;
        return check;
    }

    static Transform Container(BasePopUp popup, out RectTransform handTip)
    {
        popup.container = Host.Obj("Container", popup.transform).transform;
        handTip = Host.Rect("HandTip", popup.container, 0, 0, false);
        return popup.container;
    }
}
