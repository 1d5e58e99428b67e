// The host's part: the Level4 scene (the wash): the page, the UI canvas (bars, tools, hand tip, story
// text), the game view (the face with its mouth, beard, pimples and sideburns) and the level's popups.
// The UI canvas and the popup layer are scaled 0.01 (100 px a world unit), the game view is in world units.
using System.Collections.Generic;
using Bone2D;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public static class Level4Scene
{
    public static void Build()
    {
        var page = Host.Root("WashPage").AddComponent<WashPageManager>();
        CommonPrefabs.Particles(page);
        page.toolDoneParticle = Host.Add<ParticleSystem>("ToolDoneParticle", page.transform);
        var view = page.gameViewController = Host.Add<WashGameViewController>("GameView", page.transform, false);
        var v = view.transform;
        var face = view.mainArmature = Arm("Face", v, true);
        var mouth = Col("Mouth", v, 0, -1, 0.6f);
        var drinkCup = Arm("DrinkCup", mouth.transform, false, "idle", "drink");
        Disp(drinkCup.transform, "slots/cup_2", 4);
        var beards = new[] { SlotCol("Beard1", v, -0.5f, -1.7f, 0.6f), SlotCol("Beard2", v, 0.5f, -1.7f, 0.6f) };
        var pimples = new[] { SlotCol("Pimple1", v, -0.8f, 0.8f, 0.3f), SlotCol("Pimple2", v, -0.5f, 0.3f, 0.3f),
            SlotCol("Pimple3", v, 0.5f, 0.3f, 0.3f), SlotCol("Pimple4", v, 0.8f, 0.8f, 0.3f) };
        var sideburns = new[] { SlotCol("Sideburn1", v, -1.3f, 0, 0.4f), SlotCol("Sideburn2", v, 1.3f, 0, 0.4f) };
        var foam = O("Foam", v).transform;
        view.beardPrefab = Resources.Load<GameObject>("Level4/Beard");

        var canvas = Host.Root("UICanvas").transform;
        canvas.localPosition = new Vector3(-5, 0, 0);
        canvas.localScale = Vector3.one * 0.01f;
        var ui = page.uiController = canvas.gameObject.AddComponent<WashUIController>();
        ui.btnHome = Rt("BtnHome", canvas, 100, 500);
        ui.btnStore = Rt("BtnStore", canvas, 200, 500);
        ui.btnMoregame = Rt("BtnMoregame", canvas, 300, 500);
        ui.handTip = Rt("HandTip", canvas, 0, 0, false);
        ui.handTip.gameObject.AddComponent<Image>();
        var bar = ui.firstBar = Rt("FirstBar", canvas, -90, 0);
        O("Bg", bar);
        var brush = Tool("Toothbrush", bar, 300, true);
        Ctt(brush, view.OnTool1Hover, ui, mouth);
        var cream = view.creamTool = Tool("Cream", bar, 180, false);
        var foamTool = cream.gameObject.AddComponent<FoamTool>();
        foamTool.targets = beards;
        foamTool.foamPrefab = Resources.Load<GameObject>("Level4/Foam");
        foamTool.foamContainer = foam;
        foamTool.onFoamDone.AddListener(view.OnShaveCreamDone);
        var razor = Tool("Razor", bar, 180, true, false);
        Ctt(razor, view.OnTool2Hover, ui, beards).loopSound = "Sounds/LV4/shave";
        razor.gameObject.AddComponent<FoamCleanTool>().foamContainer = foam;
        var pimpleTool = Tool("PimpleTool", bar, 60, false);
        Ctt(pimpleTool, view.OnTool3Hover, ui, pimples);
        var trimmer = Tool("Trimmer", bar, -60, false);
        trimmer.clickTool = true;
        trimmer.onClick.AddListener(view.OnKnifeClick);
        Disp(trimmer.transform, "TrimmerArm/slots/1", 3);
        Ctt(trimmer, view.OnTool4Hover, ui, sideburns);
        var cup = Tool("JuiceCup", bar, -180, false);
        cup.clickTool = true;
        Disp(cup.transform, "CupArm/slots/cup_2", 4);
        var cupTool = Ctt(cup, view.OnTool5Hover, ui, mouth);
        cup.onClick.AddListener(() => view.ShowMakeJuicePopup(cupTool));
        view.tools = new[] { brush, razor, pimpleTool, trimmer, cup };

        ui.secondBar = Rt("SecondBar", canvas, -120, 0);
        At(ui.secondBar, "ScrollBar/Viewport/Content");
        Host.Button("CloseBtn", ui.secondBar, ui.HideSecondBar);
        var progress = Rt("ProgressBtn", canvas, 400, 500);
        Host.Button(progress, () => ui.ShowProgressPopup(progress));
        var knives = Rt("Knives", canvas, 0, 0);
        knives.sizeDelta = new Vector2(120, 360);
        var group = knives.gameObject.AddComponent<ToggleGroup>();
        for (int i = 0; i < 3; i++)
        {
            var blade = Rt("Blade" + (i + 1), knives, 0, 120 - 120 * i).gameObject;
            blade.AddComponent<Image>();
            var toggle = blade.AddComponent<Toggle>();
            toggle.group = group;
            toggle.onValueChanged.AddListener(on => view.ChangeKnife(blade));
        }
        ui.SecondIcons = new[] { knives };

        var bottom = Host.BottomText(canvas);
        var story = view.story = Host.Add<Level4Story>("Story", v);
        story.mainArmature = face;
        story.storybg = Host.Add<SpriteRenderer>("StoryBg", story.transform);
        story.bottomText = bottom;
        Host.Button("SkipBtn", canvas, story.SkipAll);
        story.headIcons = new[] { Host.Sprite("Head1") };
        story.lines = new List<SoundTimeLinePlayer.TimeLineData>();
        for (int i = 1; i <= 3; i++)
        {
            story.lines.Add(new SoundTimeLinePlayer.TimeLineData { filePath = "Vo/lv4_" + i, text = "Level4 line " + i, timeLine = 1 });
        }

        CommonPrefabs.PopupLayer().localScale = Vector3.one * 0.01f;
    }

    public static void RegisterPrefabs()
    {
        Arm("Clipping", Host.Prefab("Level4/Beard").transform, true, "idle", "fall");
        Host.Prefab("Level4/Foam").AddComponent<SpriteRenderer>();
        Host.Prefab("DropDirty").AddComponent<Image>();

        var teeth = Host.Prefab("BrushTeethPopup").AddComponent<BrushTeethPopupController>();
        var c = Container(teeth, out teeth.handTip);
        teeth.blingbling = Host.Add<ParticleSystem>("Blingbling", c);
        teeth.doneParticle = Host.Add<ParticleSystem>("DoneParticle", c);
        var stains = new[] { SlotCol("Stain1", c, -100, 0, 60), SlotCol("Stain2", c, 100, 0, 60) };
        var tartars = new[] { SlotCol("Tartar1", c, -100, -100, 60), SlotCol("Tartar2", c, 100, -100, 60) };
        teeth.brushTool = PopTool("Brush", c, 1068, -250, teeth.OnBrushHoverTarget, stains);
        teeth.hookTool = PopTool("Hook", c, 1068, -250, teeth.OnHookHoverTarget, tartars);
        Arm("HookArm", teeth.hookTool, true, "idle", "pull");
        Host.Button("CloseBtn", c, teeth.Close);

        var pimple = Host.Prefab("PopPimplePopup").AddComponent<PopPimplePopupController>();
        c = Container(pimple, out pimple.handTip);
        pimple.handClickTip = Rt("HandClickTip", c, 0, 0, false);
        pimple.doneParticle = Host.Add<ParticleSystem>("DoneParticle", c);
        pimple.glove = Arm("Glove", c, true, "idle");
        pimple.pimple = Arm("Pimple", c, true, "pop");
        var pimpleBtn = Host.Add<Image>("PimpleBtn", c);
        Host.Button(pimpleBtn, () => pimple.OnPopPimp(pimpleBtn));

        var juice = Host.Prefab("MakeJuicePopup").AddComponent<MakeJuicePopupController>();
        c = Container(juice, out juice.handTip);
        juice.handClickTip = Rt("HandClickTip", c, 0, 0, false);
        juice.doneParticle = Host.Add<ParticleSystem>("DoneParticle", c);
        var arm = juice.mainArmature = Arm("Juicer", c, true, "idle", "fruit", "milk", "stir", "pour", "cup");
        var clicks = new Dictionary<string, UnityAction<Image>> { { "slots/juicer2_1/fruit", null },
            { "slots/juicer1/JuicerBtnClick", juice.OnJuicerBtnClick }, { "slots/juicer2_1/JuicerCupClick", juice.OnJuicerCupClick },
            { "slots/Milk_2/MilkClick", juice.OnMilkClick } };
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
        var juicer = Col("JuicerCol", c, 0, 0, 100);
        juice.fruitContainer = Rt("Fruits", c, 0, -250);
        for (int i = 0; i < 4; i++)
        {
            var fruit = PopTool("Fruit" + (i + 1), juice.fruitContainer, -225 + 150 * i, 0, juice.OnFruitHover, juicer);
            fruit.gameObject.AddComponent<ColorFruit>().juiceColor = (ColorFruit.FruitJuiceColor)i;
            O("Shadow", fruit);
            Host.Add<ParticleSystem>("Particle", fruit, false);
        }
        juice.toolIce = PopTool("Ice", c, -1068, 150, juice.OnToolIceHover, juicer);
        juice.toolIce.gameObject.SetActive(false);
        Host.Button("CloseBtn", c, juice.Close);
    }

    static GameObject O(string name, Transform parent, float x = 0, float y = 0, bool active = true)
    {
        var go = Host.Obj(name, parent, active);
        go.transform.localPosition = new Vector3(x, y, 0);
        return go;
    }

    static RectTransform Rt(string name, Transform parent, float x, float y, bool active = true) =>
        (RectTransform)O(name, parent, x, y, active).transform;

    // The path's objects, made where missing.
    static Transform At(Transform t, string path)
    {
        foreach (var part in path.Split('/'))
        {
            t = t.Find(part) ?? Host.Obj(part, t).transform;
        }
        return t;
    }

    static Armature Arm(string name, Transform parent, bool active, params string[] anims)
    {
        var go = O(name, parent, 0, 0, active);
        var arm = go.AddComponent<Armature>();
        arm.animator = go.AddComponent<Animator>();
        arm.anims = anims;
        return arm;
    }

    // A slot with n display children (a blade, a juice colour each).
    static void Disp(Transform root, string path, int n)
    {
        var t = At(root, path);
        for (int i = 0; i < n; i++)
        {
            Host.Obj("Display" + i, t);
        }
        t.gameObject.AddComponent<Slot>().displayIndex = 0;
    }

    static BoxCollider2D Col(string name, Transform parent, float x, float y, float size)
    {
        var col = O(name, parent, x, y).AddComponent<BoxCollider2D>();
        col.size = new Vector2(size, size);
        return col;
    }

    // A target: a slot holding its picture (child 0) and its collider (child 1), as the tools read them.
    static BoxCollider2D SlotCol(string name, Transform parent, float x, float y, float size)
    {
        var slot = O(name, parent, x, y);
        slot.AddComponent<Slot>();
        Host.Add<Image>("Picture", slot.transform).sprite = Host.Sprite(name);
        return Col("Collider", slot.transform, 0, 0, size);
    }

    static UIToolCompleteCheck Tool(string name, Transform bar, float y, bool touchable, bool active = true)
    {
        var go = O(name, bar, 0, y, active);
        go.AddComponent<Image>();
        var check = go.AddComponent<UIToolCompleteCheck>();
        check.touchEnable = touchable;
        go.AddComponent<UGUIDrag>();
        return check;
    }

    static CollisionTriggerTool Ctt(Component tool, UnityAction<CollisionTriggerTool> hover, WashUIController ui, params Collider2D[] targets)
    {
        var ctt = tool.gameObject.AddComponent<CollisionTriggerTool>();
        ctt.targets = targets;
        ctt.onHover.AddListener(hover);
        ctt.onTouchBegin.AddListener(t => ui.HideHandTip());
        return ctt;
    }

    static RectTransform PopTool(string name, Transform parent, float x, float y, UnityAction<CollisionTriggerTool> hover, params Collider2D[] targets)
    {
        var rt = Rt(name, parent, x, y);
        rt.gameObject.AddComponent<Image>();
        rt.gameObject.AddComponent<UGUIDrag>();
        var ctt = rt.gameObject.AddComponent<CollisionTriggerTool>();
        ctt.targets = targets;
        ctt.onHover.AddListener(hover);
        return rt;
    }

    static Transform Container(BasePopUp popup, out RectTransform handTip)
    {
        popup.container = O("Container", popup.transform).transform;
        handTip = Rt("HandTip", popup.container, 0, 0, false);
        return popup.container;
    }
}
