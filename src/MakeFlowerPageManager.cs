/*
 * Runs the level page and exposes itself through a static Instance that the game view uses to
 * reach the UI controller and particles. After the loading screen is removed, it enters a module
 * and shows the scene lock before starting the game view. Once the view has preloaded and its
 * story has ended, the UI is shown. When the view reports completion, progress is saved and the
 * player goes to the map or to a present popup.
 */
using System.Collections;

using UnityEngine;

public class MakeFlowerPageManager : GamePageManager
{
    public static MakeFlowerPageManager Instance;

    [Space]
    public MakeFlowerUIController uiController;
    public MakeFlowerGameViewController gameViewController;

    public ParticleSystem toolDoneParticle;

    void Awake()
    {
        // Set in Awake, so any caller reaching Instance before this runs sees whatever value it
        // held before.
        Instance = this;
    }
    protected override void Init()
    {
    }

    protected override void OnLoadingRemoved()
    {
        ModuleManager.Instance.EnterModule("xxx", !PluginManager.Instance.IsAdRemovedByIAP);
        ShowSceneLock("Level5", () => {
            StartMakeFlower();
        });
    }

    public void StartMakeFlower()
    {
        BlockLayer.Show("BlockLayer2");

        gameViewController.gameObject.SetActive(true);

        // This handler is attached before StartPreLoad is called. It lifts the block shown above
        // and starts the story, and when the story ends the UI coroutine runs with argument 2.
        gameViewController.OnPreloaded += () =>
        {
            BlockLayer.Remove();

            gameViewController.ShowStory(() => {
                uiController.StartCoroutine(uiController.ShowUI(2));
            });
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

    /// <summary>
    /// 当前场景结束，增加显示并增加星级
    /// </summary>
    public void SetLevelComplete()
    {
        StartCoroutine(ShowLevelComplete());
    }

    IEnumerator ShowLevelComplete()
    {
        // Raises the unlocked map level to at least 6: a saved 3 becomes 6, while 7 stays
        // unchanged.
        if (UnlockManager.instance.GetUnlockMapLevel() < 6)
        {
            sharedData["UnlockedMap"] = 6;
            UnlockManager.instance.SetMapLevel(6);
        }

        UnlockManager.instance.SaveLvCompleteCount();

        AudioManager.Instance.PlaySoundEffect("UI/all_done");

        levelfinishParticle.Play();

        BlockLayer.Show("BlockLayer2");

        yield return new WaitForSeconds(2);

        BlockLayer.Remove();

        // After the two-second block, goes to MapPage if all content or the full version is
        // unlocked or every present is collected. Otherwise it shows the present popup.
        if (UnlockManager.instance.GetUnlockAllContent() || UnlockManager.instance.GetUnlockFullVersion() || PresentPopupController.AllPresentGot)
            Loading.Create("MapPage", 0.5f);
        else
            BasePopUp.Show<PresentPopupController>("PresentPopup", null);
    }
}
