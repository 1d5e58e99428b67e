// The host's part: the prefabs that every level asks Resources for (popups, star, magic particle).
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Host.Start calls Register once, before it loads the first scene, so every Resources lookup a
/// level makes finds these objects under the inactive Prefabs root. Each prefab's buttons are wired
/// to its own controller's methods.
/// </summary>
public static class CommonPrefabs
{
    public static void Register()
    {
        var present = Host.Prefab("PresentPopup").AddComponent<PresentPopupController>();
        // Three present slots, Present1 to Present3, are all created inactive (the third argument
        // to Obj is false).
        present.presents = new GameObject[3];
        for (var i = 0; i < present.presents.Length; i++)
        {
            present.presents[i] = Host.Obj("Present" + (i + 1), present.transform, false);
        }
        Host.Button("CloseBtn", present.transform, present.OnCloseBtnClick);
        var rate = Host.Prefab("RateUsPopUp").AddComponent<RateUsPopUp>();
        Host.Button("RateBtn", rate.transform, rate.OnRateClick);
        Host.Button("CloseBtn", rate.transform, rate.OnCloseBtnClick);
        var iap = Host.Prefab("IapPopUp").AddComponent<IapPopUp>();
        iap.container = Host.Obj("Container", iap.transform).transform;
        // GetChild(0) is the ToolIcon object added on this same line, because it is the
        // container's first and only child at this point. So the lock object sits inside the icon.
        Host.Add<ToolIconButton>("ToolIcon", iap.container).lockObj = Host.Obj("Lock", iap.container.GetChild(0));
        Host.Button("CloseBtn", iap.transform, iap.OnCloseBtnClick);
        var confirm = Host.Prefab("ConfirmPopUp").AddComponent<ConfirmPopUpController>();
        confirm.txtInfo = Host.Add<Text>("Info", confirm.transform);
        Host.Button("YesBtn", confirm.transform, confirm.OnYesClick);
        Host.Button("NoBtn", confirm.transform, confirm.OnNoClick);
        var checkList = Host.Prefab("MakeupChecklistPopup").AddComponent<CheckListPopup>();
        // Five ticks, Tick1 to Tick5, are created inactive, in the same way as the presents.
        checkList.ticks = new GameObject[5];
        for (var i = 0; i < checkList.ticks.Length; i++)
        {
            checkList.ticks[i] = Host.Obj("Tick" + (i + 1), checkList.transform, false);
        }
        Host.Button("CloseBtn", checkList.transform, checkList.OnCloseBtnClick);
        // These two prefabs carry a single component and nothing else.
        Host.Prefab("StarAnimImage").AddComponent<Image>();
        Host.Prefab("MagicParticle").AddComponent<ParticleSystem>();
    }

    /// <summary>What every page's scene holds besides its own parts: the popup layer and the page's particles.</summary>
    public static Transform PopupLayer() => Host.Root("PopupLayer").transform;

    /// <summary>
    /// Puts the three particle systems under the page object and hands them to the manager. Every
    /// level scene shown calls this on its own page manager.
    /// </summary>
    public static void Particles(GamePageManager page)
    {
        page.levelfinishParticle = Host.Add<ParticleSystem>("LevelFinishParticle", page.transform);
        page.quanpingParticle = Host.Add<ParticleSystem>("QuanpingParticle", page.transform);
        page.quanpingsmallParticle = Host.Add<ParticleSystem>("QuanpingSmallParticle", page.transform);
    }
}
