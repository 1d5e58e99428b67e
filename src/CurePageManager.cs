/*
 * Entry point of the cure level, reachable by other scripts through the static Instance that Awake
 * sets. Once loading is removed it enters the module and starts the level: it blocks input,
 * activates the game view and waits for preload. Then it plays the story and finally shows the
 * character and the UI. SetLevelComplete records progress, plays effects and, after a 2 s block,
 * opens the map or a present popup.
 */
using System.Collections;
using UnityEngine;

public class CurePageManager : GamePageManager {
    public static CurePageManager Instance;


    [Space()]
    public CureUIController uiController;
    public CureGameViewController gameViewController;


    public ParticleSystem toolDoneParticle;

    void Awake(){
        Instance = this;
    }

    protected override void Init() {
    }

    protected override void OnLoadingRemoved() {
        ModuleManager.Instance.EnterModule("xxx", !PluginManager.Instance.IsAdRemovedByIAP);
        StartCure();
    }

    public void StartCure(){
        BlockLayer.Show();

        gameViewController.gameObject.SetActive(true);
        // The handler is subscribed before StartPreLoad so that it is already in place when
        // preloading finishes.
        gameViewController.OnPreloaded += () =>{
            BlockLayer.Remove(0f);
            gameViewController.ShowStory(()=>{
                gameViewController.ShowMia();
                uiController.StartCoroutine(uiController.ShowUI());
            });
        };
        gameViewController.StartPreLoad();

    }
    protected override void OnUnlockContents() {
        uiController.UnlockToolsAndDecoras();
    }

    protected override void OnUnlockLevels() {
        uiController.UnlockLevels();
    }

    public void SetLevelComplete(){
        StartCoroutine(ShowLevelComplete());
    }

    IEnumerator ShowLevelComplete(){
        // Only raises the unlocked map level to 2 and never lowers a higher one.
        if(UnlockManager.instance.GetUnlockMapLevel() < 2){
            sharedData["UnlockedMap"] = 2;
            UnlockManager.instance.SetMapLevel(2);
        }

        UnlockManager.instance.SaveLvCompleteCount();
        AudioManager.Instance.PlaySoundEffect("UI/all_done");
        levelfinishParticle.Play();
        BlockLayer.Show();
        yield return new WaitForSeconds(2.0F);
        BlockLayer.Remove(0f);
        // Any one of the three conditions sends the player to the map; otherwise the present popup
        // is shown.
        if(UnlockManager.instance.GetUnlockAllContent() || UnlockManager.instance.GetUnlockFullVersion() || PresentPopupController.AllPresentGot){
			Loading.Create("MapPage", 0.5f);
		}else{
			BasePopUp.Show<PresentPopupController>("PresentPopup");
		}

    }
}
