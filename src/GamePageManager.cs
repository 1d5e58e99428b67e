using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Base of every page. Start (the pages keep Awake for themselves) runs Init, the unlock hooks, and
/// OnLoadingRemoved once the Loading screen is gone, at once when there was none.
/// </summary>
public class GamePageManager : BasePageManager
{
    public static GamePageManager gamePageInstance;

    [Space]
    public ParticleSystem levelfinishParticle;
    public ParticleSystem quanpingParticle;
    public ParticleSystem quanpingsmallParticle;

    string[] _sounds;
    readonly List<string> _soundsLeft = new List<string>();

    void Start()
    {
        gamePageInstance = this;
        Init();
        ApplyUnlocks();
        Loading.Remove(OnLoadingRemoved);
    }

    protected virtual void Init()
    {
    }

    protected virtual void OnLoadingRemoved()
    {
    }

    protected virtual void OnUnlockContents()
    {
    }

    protected virtual void OnUnlockLevels()
    {
    }

    // Runs the unlock hooks of the page and of the open popups for what UnlockManager says is bought.
    public void ApplyUnlocks()
    {
        var unlock = UnlockManager.instance;
        if (unlock.GetUnlockAllContent())
        {
            OnUnlockContents();
            BasePopUp.UnlockOpenPopups();
        }
        if (unlock.GetUnlockAllContent() || unlock.GetUnlockFullVersion())
        {
            OnUnlockLevels();
        }
    }

    // Level N plays once the map has reached it, or the full version or all content is bought.
    public static bool IsLevelUnlocked(int level)
    {
        var unlock = UnlockManager.instance;
        return unlock.GetUnlockMapLevel() >= level || unlock.GetUnlockFullVersion() || unlock.GetUnlockAllContent();
    }

    static bool IsSceneUnlocked(string sceneName)
    {
        return IsLevelUnlocked(int.Parse(sceneName.Substring("Level".Length)));
    }

    // A locked level shows the purchase popup; closing it starts the level if it got unlocked
    // meanwhile, else goes back to the map.
    public void ShowSceneLock(string sceneName, Action onUnlocked)
    {
        if (IsSceneUnlocked(sceneName))
        {
            onUnlocked();
            return;
        }
        var popup = BasePopUp.Show<IapPopUp>("IapPopUp");
        popup.shopType = IapPopUp.IapShopType.Full_Level;
        popup.OnClosed = () =>
        {
            if (IsSceneUnlocked(sceneName))
                onUnlocked();
            else
                Loading.Create("MapPage");
        };
    }

    public void SetSounds(string[] sounds)
    {
        if (_sounds == null || !_sounds.SequenceEqual(sounds))
        {
            _sounds = sounds;
            _soundsLeft.Clear();
        }
    }

    // Plays one of the set, none twice until all have played.
    public void PlayRandomSound()
    {
        if (_soundsLeft.Count == 0)
            _soundsLeft.AddRange(_sounds);
        int i = UnityEngine.Random.Range(0, _soundsLeft.Count);
        AudioManager.Instance.PlaySoundEffect(_soundsLeft[i]);
        _soundsLeft.RemoveAt(i);
    }

    public void ResetSoundRandCount()
    {
        _soundsLeft.Clear();
    }
}
