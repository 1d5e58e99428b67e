/*
 * Drives the finish page. After the loading screen is removed, it shows the Level6 scene lock and
 * preloads the game view. It then runs the story, drops the top buttons when the story ends,
 * records a completed level and loads the map page. Awake publishes the instance through a static
 * field, which the game view uses to call SetLevelComplete. A block layer stops input during
 * preload and during the one-second wait before the map loads.
 */
using UnityEngine;
using System.Collections;
using Spine.Unity;

public class FinishPageManager : GamePageManager
{
    public static FinishPageManager Instance;
    [Space]
    public FinishUIController uiController;
    public FinishGameViewController gameViewController;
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
        ModuleManager.Instance.EnterModule("xxx", !PluginManager.Instance.IsAdRemovedByIAP);
        ShowSceneLock("Level6", () =>
        {
            
            StartFinish();
        });
    }

    public void StartFinish()
    {
        BlockLayer.Show("BlockLayer2");
        gameViewController.gameObject.SetActive(true);
        // The handler is attached before StartPreLoad, so a preload that completes at once still
        // triggers it. Each StartFinish call adds another handler.
        gameViewController.OnPreloaded += () =>
        {
            BlockLayer.Remove(0f);
            gameViewController.ShowStory(() =>
            {
                // The top buttons drop as the story ends (the map loads 1s later).
                uiController.StartCoroutine(uiController.ShowUI());
            });
        };
        gameViewController.StartPreLoad();
    }

    protected override void OnUnlockContents()
    {
        
    }

    protected override void OnUnlockLevels()
    {
        
    }

    #region LEVEL PROGRESS

    public void SetLevelComplete()
    {
        StartCoroutine(ShowLevelComplete());
    }

    IEnumerator ShowLevelComplete()
    {
        BlockLayer.Show("BlockLayer2");
        // The count is saved before the wait. MapPageManager reads this updated count when it
        // decides whether to show the rate prompt.
        UnlockManager.instance.SaveLvCompleteCount();
        yield return new WaitForSeconds(1f);
        BlockLayer.Remove(0);
        Loading.Create("MapPage", 0f);
    }

    #endregion
}
