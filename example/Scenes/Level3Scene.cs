// The host's part: the Level3 scene (clean): the page, its UI (tool bar, second bar with the cleaner
// and bag choices), the character with the spot, eye, lips and bag slots, the tweezer's and the
// broom's items, the plate, both stories, and the cocoa popup prefab. World units; the canvas and
// the popup layer are in pixels (scale 0.01).
using Bone2D;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public static class Level3Scene
{
    /// <summary>
    /// Builds four roots: Page, Game (the inactive view), Canvas (the UI) and PopupLayer. The
    /// canvas and the popup layer are both scaled by 0.01.
    /// </summary>
    public static void Build()
    {
        var page = Host.Add<CleanPageManager>("CleanPageManager", Host.Root("Page").transform);
        CommonPrefabs.Particles(page);
        page.toolDoneParticle = Host.Add<ParticleSystem>("ToolDoneParticle", page.transform);

        // The game view, shown by StartClean.
        var view = page.gameViewController = Host.Add<CleanGameViewController>("GameView", Host.Root("Game").transform, false);
        view.container = Host.Obj("Container", view.transform).transform;
        var kim = view.mainArmature = Host.Arm("Kim", view.container, "lv3standby", "kim drink");
        var slots = Host.Obj("slots", kim.transform).transform;
        // The spot and the eye bag are Slot objects with their art as child 0. The spot collider
        // is 1 by 1 and the eye collider is 1.5 by 1.5.
        var spot = Host.Box("SpotCol", Art("Spot", slots, -1, 1, true).transform, 0, 0, 1, 1);
        var eye = Host.Box("EyeCol", Art("EyeBag", slots, -0.5f, 2, true).transform, 0, 0, 1.5f, 1.5f);
        // The lips (tool 5's target) and the small bag spot (tool 4's target) are boxes placed
        // directly on Kim, not in slots.
        var lips = Host.Box("Lips", kim.transform, -0.5f, 1.2f, 0.5f, 0.3f);
        var bag = Host.Box("BagSpot", kim.transform, -1.8f, -1.6f, 0.2f, 0.2f);
        for (var i = 1; i <= 2; i++)
        {
            // The names Mbag1 and "Mbag 2" are kept as written. Each slot has an active Empty
            // renderer and an inactive front or back renderer.
            var slot = Host.Add<Slot>(i == 1 ? "Mbag1" : "Mbag 2", slots);
            Host.Add<SpriteRenderer>("Empty", slot.transform);
            Host.Add<SpriteRenderer>(i == 1 ? "BagFront" : "BagBack", slot.transform, false);
        }
        var dirts = new Collider2D[3];
        for (var i = 0; i < dirts.Length; i++)
        {
            // Three dirts sit at x -1 with y -1, 0 and 1, and all three are the tweezer's targets.
            dirts[i] = Host.Box("Col", Art("Dirt" + (i + 1), view.container, -1, -1 + i).transform, 0, 0, 0.6f, 0.6f);
        }
        var rubbish = new Collider2D[2];
        for (var i = 0; i < rubbish.Length; i++)
        {
            rubbish[i] = Host.Box("Col", Host.Obj("Rubbish" + (i + 1), view.container).transform, 0, 0, 0.8f, 0.5f);
            // The collider is the child named Col, so the rubbish position is set on its parent: x
            // -0.8, y 0.35 or -0.35.
            rubbish[i].transform.parent.localPosition = new Vector3(-0.8f, i == 0 ? 0.35f : -0.35f);
        }
        // The plate starts inactive at (2.5, -2) and holds its drop point and item container.
        var plate = view.plate = Host.Add<TweezerPlate>("Plate", view.transform, false);
        plate.transform.localPosition = new Vector3(2.5f, -2);
        plate.dropPoint = Host.Obj("DropPoint", plate.transform).transform;
        plate.itemContainer = Host.Obj("Items", plate.transform).transform;

        // The UI.
        var ui = page.uiController = Host.Root("Canvas").AddComponent<CleanUIController>();
        ui.transform.localScale = Vector3.one * 0.01f;
        ui.btnHome = Host.Rect("BtnHome", ui.transform, -400, 450);
        ui.btnStore = Host.Rect("BtnStore", ui.transform, 300, 450);
        ui.btnMoregame = Host.Rect("BtnMoregame", ui.transform, 400, 450);
        ui.handTip = Host.Rect("HandTip", ui.transform, 0, 0, false);
        Host.Add<Image>("Hand", ui.handTip);
        var bar = ui.firstBar = Host.Rect("FirstBar", ui.transform, -90, 0);
        Host.Rect("Bg", bar, 0, 0);
        // The tools sit at y 250, 125, 0, -125 and -250. Only the cleaner has a spray particle and
        // touch begin and end listeners.
        var cleaner = Host.Tool("Cleaner", bar, 0, 250, view.OnTool1Hover, spot);
        Host.Add<ParticleSystem>("Spray", cleaner.transform);
        cleaner.onTouchBegin.AddListener(view.OnToolTouchBegin);
        cleaner.onTouchEnd.AddListener(view.OnToolTouchEnd);
        var tweezer = Host.Tool("Tweezer", bar, 0, 125, view.OnTool2Hover, dirts);
        var tweezerArm = Host.Arm("TweezerArm", tweezer.transform, "idle", "pick");
        // TweezerLogic sits on the tweezer's armature, and its item renderer starts inactive.
        tweezerArm.gameObject.AddComponent<TweezerLogic>().item = Host.Add<SpriteRenderer>("Item", tweezerArm.transform, false);
        var eyeTool = Host.Tool("EyeTool", bar, 0, 0, view.OnTool3Hover, eye);
        eyeTool.loopSound = "Sounds/LV3/rub";
        var bagTool = Host.Tool("BagTool", bar, 0, -125, view.OnTool4Hover, bag);
        var coco = Host.Tool("CocoTool", bar, 0, -250, view.OnTool5Hover, lips);
        Host.Arm("CocoArm", coco.transform, "idle", "drink");
        // ConvertAll adds a UIToolCompleteCheck to each tool in the order cleaner, tweezer, eye
        // tool, bag tool, cocoa.
        view.tools = System.Array.ConvertAll(new[] { cleaner, tweezer, eyeTool, bagTool, coco }, t => Host.Add<UIToolCompleteCheck>(t));
        // The loop starts at 1, so only the cleaner starts touch-enabled.
        for (var i = 1; i < view.tools.Length; i++)
        {
            view.tools[i].touchEnable = false;
        }
        // The cocoa tool is a click tool, and its click opens the cocoa popup.
        view.tools[4].clickTool = true;
        view.tools[4].onClick.AddListener(view.ShowMakeCocoPopup);
        // The besom shares the eye tool's place (y 0) and targets both rubbish pieces. It is not
        // in view.tools and starts inactive at scale zero.
        view.besomTool = (RectTransform)Host.Tool("Besom", bar, 0, 0, view.OnBesomHover, rubbish).transform;
        view.besomTool.gameObject.SetActive(false);
        view.besomTool.localScale = Vector3.zero;
        // Extras sold with the full level and with all content, locked until bought.
        foreach (var type in new[] { IapPopUp.IapShopType.Full_Level, IapPopUp.IapShopType.All_Content })
        {
            // The object name comes from the enum value, for example Full_LevelExtra, and each
            // extra starts with an active Lock child.
            var extra = Host.Add<BaseTool>(type + "Extra", bar);
            extra.iapShopType = type;
            extra.lockObj = Host.Obj("Lock", extra.transform);
        }

        ui.secondBar = Host.Rect("SecondBar", ui.transform, -120, 0);
        Host.Rect("Content", Host.Rect("Viewport", Host.Rect("ScrollBar", ui.secondBar, 0, 0), 0, 0), 0, 0);
        // The close button starts inactive, and Choices turns it on when a choice is picked.
        var close = Host.Rect("CloseBtn", ui.secondBar, 0, -350, false).gameObject;
        Host.Button(close.transform, ui.HideSecondBar);
        var progress = Host.Rect("ProgressBtn", ui.transform, 400, 350);
        // The progress button passes its own transform to ShowProgressPopup.
        Host.Button(progress, () => ui.ShowProgressPopup(progress));
        // Index 0 holds the cleaner choices and index 1 holds the bag choices.
        ui.SecondIcons = new[]
        {
            Choices("CleanerBar", ui.transform, close, "cleaner_", view.ChangeCleaner),
            Choices("BagBar", ui.transform, close, "bag_", view.ChangeBag),
        };

        // The stories and their bottom text.
        var bottom = Host.BottomText(ui.transform, -300);
        var heads = new[] { Host.Sprite("Kim"), Host.Sprite("Friend") };
        var story = view.story = Host.Story<Level3Story>("Level3Story", view.transform, bottom, heads, "Vo/lv3_", "Level3 line ", 7);
        story.mainArmature = kim;
        var finish = view.finishStory = Host.Story<Level3FinishStory>("Level3FinishStory", view.transform, bottom, heads, "Vo/lv3_finish",
            "Level3 finish line ", 31, false);
        finish.mainArmature = kim;
        // Both stories share one StoryBg renderer.
        story.storybg = finish.storybg = Host.Add<SpriteRenderer>("StoryBg", view.transform);
        Host.Button("SkipBtn", ui.transform, story.SkipAll);

        // The popup layer gets the canvas's 0.01 scale, so popups use the same pixel units.
        CommonPrefabs.PopupLayer().localScale = Vector3.one * 0.01f;
    }

    public static void RegisterPrefabs()
    {
        var popup = Host.Prefab("MakeCocoPopup").AddComponent<MakeCocoPopupController>();
        var p = popup.transform;
        popup.handTip = Host.Rect("HandTip", p, 0, 0, false);
        popup.clickTip = Host.Rect("ClickTip", p, 0, -50, false);
        // The cup armature sits at (0, -100). A click on it calls AddCoco, and its 200 by 200
        // collider (in popup pixels) is the target for both the sugar and the ice.
        popup.mainArmature = Host.Arm("Cup", p, "idle", "pour");
        popup.mainArmature.transform.localPosition = new Vector3(0, -100);
        Host.Button(popup.mainArmature, popup.AddCoco);
        Host.Button("CloseBtn", p, popup.Close);
        var cup = Host.Box("CupCol", popup.mainArmature.transform, 0, 0, 200, 200);
        // Sugar comes in from the right, ice from the left, both to (200, 100).
        popup.sugar = (RectTransform)Host.Tool("Sugar", p, 0, 100, popup.OnSugarHover, cup).transform;
        // Tool places each one at (0, 100) first, then this moves it. The sugar goes to x 968 and
        // the ice to x -568.
        popup.sugar.localPosition = new Vector3(968, 100);
        popup.ice = (RectTransform)Host.Tool("Ice", p, 0, 100, popup.OnIceHover, cup).transform;
        popup.ice.localPosition = new Vector3(-568, 100);
        popup.sucker = Host.Add<Image>("Sucker", p);
        popup.cream = Host.Add<Image>("Cream", p);
        // The sucker and the cream start fully transparent.
        popup.sucker.color = popup.cream.color = new Color(1, 1, 1, 0);
        popup.doneParticle = Host.Add<ParticleSystem>("DoneParticle", p);
    }

    // An item (or a slot) at x, y whose child 0 is its art; its collider goes after it.
    static GameObject Art(string name, Transform parent, float x, float y, bool slot = false)
    {
        // Makes a Rect at (x, y) whose first child is a SpriteRenderer named Art, showing the
        // sprite of the item's name. The Slot, when asked for, goes on the item itself.
        var go = Host.Rect(name, parent, x, y).gameObject;
        Host.Add<SpriteRenderer>("Art", go.transform).sprite = Host.Sprite(name);
        if (slot)
            go.AddComponent<Slot>();
        return go;
    }

    // A second-bar entry: a toggle group of three choices (child 1 holds the choice's picture);
    // picking one calls pick with it and shows the bar's close button.
    static RectTransform Choices(string name, Transform parent, GameObject close, string art, UnityAction<GameObject> pick)
    {
        // The bar is placed at (2000, 2000), far from the canvas centre. Its choices fall at y
        // 200, 0 and -200 (400 - 200 * i).
        var bar = Host.Rect(name, parent, 2000, 2000);
        bar.sizeDelta = new Vector2(160, 600);
        var group = bar.gameObject.AddComponent<ToggleGroup>();
        for (var i = 1; i <= 3; i++)
        {
            var toggle = Host.Add<Toggle>("Choice" + i, bar);
            toggle.transform.localPosition = new Vector3(0, 400 - 200 * i);
            toggle.group = group;
            Host.Add<Image>("Bg", toggle.transform);
            Host.Add<Image>("Icon", toggle.transform).sprite = Host.Sprite(art + i);
            // Only the third choice gets a ToolIconButton, with a Lock child.
            if (i == 3)
                toggle.gameObject.AddComponent<ToolIconButton>().lockObj = Host.Obj("Lock", toggle.transform);
            toggle.onValueChanged.AddListener(on =>
            {
                // Turning off is ignored. Turning on calls pick with the toggle's object and then
                // shows the second bar's close button.
                if (!on) return;
                pick(toggle.gameObject);
                close.SetActive(true);
            });
        }
        return bar;
    }
}
