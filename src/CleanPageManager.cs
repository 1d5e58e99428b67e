/*
 * Scene manager for the level, published through a static Instance set in Awake. When loading is
 * removed, it enters a module and shows the scene lock, whose callback starts the game view.
 * StartClean preloads the view, then plays its story and shows the UI. SetLevelComplete raises the
 * unlocked map level, plays effects for two seconds, then loads the map page or shows a present
 * popup.
 */
using System.Collections;
using DG.Tweening;
using UnityEngine;

public class CleanPageManager : GamePageManager
{
    public static CleanPageManager Instance;

    /// <summary>
    /// The ui controller.
    /// </summary>
    [Space] public CleanUIController uiController;

    public CleanGameViewController gameViewController;
    public ParticleSystem toolDoneParticle;

    void Awake()
    {
        Instance = this;
    }

    protected override void Init()
    {
    }

    protected override void OnLoadingRemoved()
    {
        // The second argument is true unless ads were removed by purchase.
        ModuleManager.Instance.EnterModule("xxx", !PluginManager.Instance.IsAdRemovedByIAP);
        ShowSceneLock("Level3", () => { StartClean(); });
    }

    public void StartClean()
    {
        BlockLayer.Show("BlockLayer2");
        gameViewController.gameObject.SetActive(true);
        // Subscribing before StartPreLoad ensures the handler is in place when preloading
        // finishes.
        gameViewController.OnPreloaded += () =>
        {
            BlockLayer.Remove();
            gameViewController.ShowStory(() => { uiController.StartCoroutine(uiController.ShowUI(0.7f)); });
        };
        gameViewController.StartPreLoad();
    }

    protected override void OnUnlockContents()
    {
        uiController.UnlockToolsAndDecoras();
    }

    protected override void OnUnlockLevels()
    {
        uiController.UnlockLevels();
    }

    public void SetLevelComplete()
    {
        // set level 3 complete
        StartCoroutine(ShowLevelComplete());
    }

    private IEnumerator ShowLevelComplete()
    {
        // Only ever raises the level: a stored 2 becomes 4, while a stored 5 stays 5.
        if (UnlockManager.instance.GetUnlockMapLevel() < 4)
        {
            sharedData["UnlockedMap"] = 4;
            UnlockManager.instance.SetMapLevel(4);
        }

        UnlockManager.instance.SaveLvCompleteCount();

        AudioManager.Instance.PlaySoundEffect("UI/all_done");
        levelfinishParticle.Play();

        BlockLayer.Show("BlockLayer2");

        yield return new WaitForSeconds(2);
        BlockLayer.Remove();

        // Goes to MapPage if any of the three conditions holds; otherwise the present popup is
        // shown.
        if (UnlockManager.instance.GetUnlockAllContent() || UnlockManager.instance.GetUnlockFullVersion() ||
            PresentPopupController.AllPresentGot)
        {
            Loading.Create("MapPage", 0.5f);
        }
        else
        {
            BasePopUp.Show<PresentPopupController>("PresentPopup", null);
        }
    }
}
