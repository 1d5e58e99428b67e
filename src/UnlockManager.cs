/*
 * A single shared instance reads and writes progress flags and counters as PlayerPrefs integers.
 * True is stored as 1, and a key never set reads as 0, so it counts as false or as a count of
 * zero. Setting either purchase flag stores it, then asks the current game page, if there is one,
 * to apply its unlocks.
 */
using UnityEngine;

/// <summary>
/// Progress and purchases, kept in PlayerPrefs. The game itself sells nothing: no page calls
/// SetUnlockAllContent / SetUnlockFullVersion.
/// </summary>
public class UnlockManager
{
    public static readonly UnlockManager instance = new UnlockManager();

    const string LvCompleteCountKey = "LvCompleteCount";
    const string RateUsedKey = "RateUsed";
    const string MapLevelKey = "UnlockMapLevel";
    const string AllContentKey = "UnlockAllContent";
    const string FullVersionKey = "UnlockFullVersion";

    public int GetLvCompleteCount()
    {
        return PlayerPrefs.GetInt(LvCompleteCountKey);
    }

    public void SaveLvCompleteCount()
    {
        // A fresh install reads 0, so the first save stores 1.
        PlayerPrefs.SetInt(LvCompleteCountKey, GetLvCompleteCount() + 1);
    }

    public bool GetRateused()
    {
        return PlayerPrefs.GetInt(RateUsedKey) == 1;
    }

    public void SetRateused()
    {
        PlayerPrefs.SetInt(RateUsedKey, 1);
    }

    public int GetUnlockMapLevel()
    {
        // With nothing saved, level 1 counts as reached.
        return PlayerPrefs.HasKey(MapLevelKey) ? PlayerPrefs.GetInt(MapLevelKey) : 1;
    }

    public void SetMapLevel(int level)
    {
        PlayerPrefs.SetInt(MapLevelKey, level);
    }

    public bool GetUnlockAllContent()
    {
        return PlayerPrefs.GetInt(AllContentKey) == 1;
    }

    public bool GetUnlockFullVersion()
    {
        return PlayerPrefs.GetInt(FullVersionKey) == 1;
    }

    // A purchase: the open page and popups unlock what was bought at once.
    public void SetUnlockAllContent(bool unlocked)
    {
        // The flag is written before the refresh, so a page that reads it while refreshing sees
        // the new value.
        PlayerPrefs.SetInt(AllContentKey, unlocked ? 1 : 0);
        RefreshPage();
    }

    public void SetUnlockFullVersion(bool unlocked)
    {
        PlayerPrefs.SetInt(FullVersionKey, unlocked ? 1 : 0);
        RefreshPage();
    }

    void RefreshPage()
    {
        if (GamePageManager.gamePageInstance)
            GamePageManager.gamePageInstance.ApplyUnlocks();
    }
}
