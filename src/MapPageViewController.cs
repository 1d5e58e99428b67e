using System.Collections;
using DG.Tweening;
using UnityEngine;

/// <summary>
/// The map of levels 1 to 6. Each level button has a child "Lock", shown while the level's scene
/// lock would refuse it; a level just reached by finishing the one before loses its lock in
/// ShowAnim. A tap on any level loads it, and the level's scene lock decides.
/// </summary>
public class MapPageViewController : MonoBehaviour
{
    public Transform[] levels;
    bool _isLoading;

    public void Init()
    {
        int newLevel = BasePageManager.sharedData.ContainsKey("UnlockedMap") ? (int)BasePageManager.sharedData["UnlockedMap"] : 0;
        for (int i = 0; i < levels.Length; i++)
        {
            // The newly unlocked level keeps its lock until ShowAnim removes it.
            levels[i].Find("Lock").gameObject.SetActive(!GamePageManager.IsLevelUnlocked(i + 1) || i + 1 == newLevel);
        }
    }

    public IEnumerator ShowAnim()
    {
        if (!BasePageManager.sharedData.ContainsKey("UnlockedMap"))
        {
            yield break;
        }
        int level = (int)BasePageManager.sharedData["UnlockedMap"];
        // Removed at once so the unlock plays only once.
        BasePageManager.sharedData.Remove("UnlockedMap");
        var lockIcon = levels[level - 1].Find("Lock");

        BlockLayer.Show("BlockLayer2");
        yield return new WaitForSeconds(0.5f);
        AudioManager.Instance.PlaySoundEffect("UI/unlock");
        yield return lockIcon.DOScale(0, 0.5f).SetEase(Ease.InBack).WaitForCompletion();
        lockIcon.gameObject.SetActive(false);
        lockIcon.localScale = Vector3.one;
        levels[level - 1].DOScale(1.2f, 0.2f).SetLoops(2, LoopType.Yoyo);
        BlockLayer.Remove();
    }

    /// <summary>
    /// Wired to level button N with N (1 to 6).
    /// </summary>
    public void OnLevelClick(int level)
    {
        if (_isLoading)
        {
            return;
        }
        _isLoading = true;
        AudioManager.Instance.PlaySoundEffect("UI/button_common");
        Loading.Create("Level" + level);
    }
}
