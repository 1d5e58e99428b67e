// The host's part: the Level6 scene (the finish): the page, its top buttons, and the game view holding
// the story of 14 lines told by Alan, Mia, Eric and the Coach, then the "next" texts.
using Bone2D;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public static class Level6Scene
{
    // Who speaks each line (index into the armatures) and its head icon number (1-based; 0 and 5 are
    // outside the four icons, so the line keeps the head before it).
    static readonly int[] Speaker = { 0, 1, 1, 0, 0, 2, 2, 3, 2, 3, 2, 3, 3, 3 };
    static readonly int[] HeadIcon = { 1, 2, 2, 0, 1, 3, 3, 4, 3, 4, 3, 5, 4, 4 };
    public static readonly string[] Characters = { "Alan", "Mia", "Eric", "Coach" };
    public const float LineClip = 1f, NextClip = 1f;

    public static void Build()
    {
        var canvas = Host.Root("Canvas").transform;
        var page = Host.Add<FinishPageManager>("FinishPageManager", canvas);
        CommonPrefabs.Particles(page);
        page.toolDoneParticle = Host.Add<ParticleSystem>("ToolDoneParticle", page.transform);

        var ui = page.uiController = Host.Add<FinishUIController>("UIController", canvas);
        ui.btnHome = Host.Rect("BtnHome", ui.transform, 0, 100);
        ui.btnStore = Host.Rect("BtnStore", ui.transform, 0, 100);
        ui.btnMoregame = Host.Rect("BtnMoregame", ui.transform, 0, 100);
        ui.handTip = (RectTransform)Host.Obj("HandTip", ui.transform, false).transform;
        Host.Add<Image>("Hand", ui.handTip);

        var view = page.gameViewController = Host.Add<FinishGameViewController>("GameView", canvas, false);
        view.bgm = new AudioClip("bgm_lv6", 10);
        view.mainArmature = Host.Arm("Main", view.transform, "idle");
        var story = view.story = Host.Add<Level6Story>("Story", view.transform);
        story.storybg = Host.Add<SpriteRenderer>("StoryBg", story.transform);
        story.arms = new Armature[Characters.Length];
        for (var c = 0; c < Characters.Length; c++)
        {
            var anims = new List<string>();
            for (var i = 0; i < Speaker.Length; i++)
                if (Speaker[i] == c) anims.Add("lv6_" + (i + 1));
            story.arms[c] = Host.Arm(Characters[c], story.transform, anims.ToArray());
        }
        story.alanArmature = story.arms[0];
        story.miaArmature = story.arms[1];
        story.ericArmature = story.arms[2];
        story.lines = new List<SoundTimeLinePlayer.TimeLineData>();
        for (var i = 0; i < Speaker.Length; i++)
            story.lines.Add(new SoundTimeLinePlayer.TimeLineData
                { filePath = "Vo/lv6_" + (i + 1), text = "Level6 line " + (i + 1), timeLine = HeadIcon[i] });
        story.headIcons = new Sprite[Characters.Length];
        for (var c = 0; c < Characters.Length; c++)
            story.headIcons[c] = Host.Sprite(Characters[c] + "Head");

        // The "next" screen: its button calls story.OnNext; the typed texts slide in its display.
        story.next = Host.Obj("Next", canvas, false).transform;
        Host.Button(story.next, story.OnNext);
        story.nextBG = Host.Add<Image>("NextBG", story.next, false);
        story.nextDisplay = (RectTransform)Host.Obj("NextDisplay", story.next).transform;
        story.nextText = Host.Add<Text>("NextText", story.nextDisplay);

        // The bottom text (its next button calls OnNextBtnClick) and the skip button (calls story.SkipAll).
        story.bottomText = Host.BottomText(canvas, -300);
        Host.Button("SkipBtn", canvas, story.SkipAll);

        CommonPrefabs.PopupLayer();
    }

    public static void RegisterPrefabs()
    {
        for (var i = 1; i <= Speaker.Length; i++)
            Resources.Register("Vo/lv6_" + i, new AudioClip("lv6_" + i, LineClip));
        for (var i = 0; i < 6; i++)
            Resources.Register("Sounds/LV6/next" + i, new AudioClip("next" + i, NextClip));
        Resources.Register("Sounds/LV6/type", new AudioClip("type", 2));
    }
}
