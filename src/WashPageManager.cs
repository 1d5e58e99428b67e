/*
 * Holds the level's page logic in a static Instance, which WashGameViewController reads for UI,
 * particles and completion. After loading it enters the module, shows the scene lock, then
 * StartWash preloads the game view, plays the story and shows the UI. On completion it saves
 * progress and opens either the map or the present popup.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class WashPageManager : GamePageManager
{

    public static WashPageManager Instance;

    [Space(20)]
    public WashUIController uiController;



    public WashGameViewController gameViewController;


    public ParticleSystem toolDoneParticle;

    private void Awake()
    {
        // Set in Awake so that it is assigned before Start runs on objects in the scene.
        Instance = this;
    }

    protected override void Init()
    {
    }


    protected override void OnLoadingRemoved()
    {
        ModuleManager.Instance.EnterModule("xxx", !PluginManager.Instance.IsAdRemovedByIAP);
        ShowSceneLock("Level4", () =>
        {
            StartWash();
        });
    }

    public void StartWash()
    {
        BlockLayer.Show("BlockLayer2");
        gameViewController.gameObject.SetActive(true);
        // Subscribed before StartPreLoad so the handler is in place when preloading finishes; it
        // lifts the block shown just above.
        gameViewController.OnPreloaded += () =>
        {
            BlockLayer.Remove();
            gameViewController.ShowStory(() =>
            {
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

    public void SetLevelComplete()
    {
        StartCoroutine(ShowLevelComplete());
    }

    IEnumerator ShowLevelComplete()
    {
        #region  DataAnalysis

        // Raises the unlocked map level to 5 only when it is lower; it never lowers it.
        if (UnlockManager.instance.GetUnlockMapLevel() < 5)
        {
            BasePageManager.sharedData["UnlockedMap"] = 5;
            UnlockManager.instance.SetMapLevel(5);
        }

        UnlockManager.instance.SaveLvCompleteCount();

        #endregion

        AudioManager.Instance.PlaySoundEffect("UI/all_done");
        levelfinishParticle.Play();

        BlockLayer.Show("BlockLayer2");
        yield return new WaitForSeconds(2f);
        BlockLayer.Remove();

        //如果全部内容已解锁, 则直接到地图界面
        if (UnlockManager.instance.GetUnlockAllContent() || UnlockManager.instance.GetUnlockFullVersion() || PresentPopupController.AllPresentGot)
        {
            Loading.Create("MapPage", 0.5f);
        }
        else
        {
            BasePopUp.Show<PresentPopupController>("PresentPopup", null);
        }
    }


}
