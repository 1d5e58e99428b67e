// Stand-in for the billing, ads and module services (not rebuilt): they show nothing and record what they were asked.
using System.Collections.Generic;
using UnityEngine;

public enum AdType { MEDIATION_INTERSTITIAL }

public class PluginManager
{
    public static readonly PluginManager Instance = new PluginManager();
    bool adRemoved;

    // Nothing in the game buys the ad removal, so this stays false unless a test sets it.
    public bool IsAdRemovedByIAP
    {
        get
        {
            Debug.Log("billing: IsAdRemovedByIAP = " + adRemoved);
            return adRemoved;
        }
    }

    // Stand-in only: for tests' own calls.
    public void SetAdRemovedForTest(bool removed) { adRemoved = removed; }
}

public class AdsManager
{
    public static readonly AdsManager Instance = new AdsManager();
    public readonly List<AdType> Requests = new List<AdType>();

    public void ShowAds(AdType type)
    {
        Requests.Add(type);
        Debug.Log("ads: show " + type);
    }
}

public class ModuleManager
{
    public static readonly ModuleManager Instance = new ModuleManager();
    public readonly List<(string name, bool showAds)> Entered = new List<(string name, bool showAds)>();

    public void EnterModule(string name, bool showAds)
    {
        Entered.Add((name, showAds));
        Debug.Log("module: enter " + name + " (showAds " + showAds + ")");
    }
}
