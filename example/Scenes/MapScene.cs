// The host's part: the MapPage scene (levels 1 to 6 with their locks, the top buttons) and the
// popup layer. The map opens only common popups (RateUsPopUp, IapPopUp).
using UnityEngine;

public static class MapScene
{
    public static void Build()
    {
        var page = Host.Add<MapPageManager>("MapPageManager", Host.Root("MapPage").transform);
        var view = page.viewController = Host.Add<MapPageViewController>("MapView", page.transform);
        view.levels = new Transform[6];
        for (var i = 0; i < view.levels.Length; i++)
        {
            var level = view.levels[i] = Host.Obj("Level" + (i + 1), view.transform).transform;
            level.localPosition = new Vector3(-5 + 2 * i, i % 2, 0);
            Host.Obj("Lock", level);
            var n = i + 1;
            Host.Button(level, () => view.OnLevelClick(n));
        }
        var ui = page.uiController = Host.Add<MapUIController>("MapUI", page.transform);
        ui.topButtons = new[] { Host.Rect("SettingBtn", ui.transform, -4, -60), Host.Rect("ShopBtn", ui.transform, 4, -60) };
        CommonPrefabs.Particles(page);
        CommonPrefabs.PopupLayer();
    }
}
