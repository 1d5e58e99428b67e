/*
 * Acts as a singleton page manager for the repair level: Awake stores Instance, which the game
 * view uses to reach particles and the UI controller. After loading it shows a scene lock, then
 * StartRepair preloads the game view, plays its story and shows the UI. SetLevelComplete raises
 * the unlocked map level to 3, plays completion effects, and after 2 s either loads the map page
 * or shows the present popup.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class RepairPageManager : GamePageManager
{
	public static RepairPageManager Instance;
	[Space]
	public RepairUIController uiController;
	public RepairGameViewController gameViewController;
	public ParticleSystem toolDoneParticle;

	private void Awake()
	{
		Instance = this;
	}

	protected override void Init()
	{
	}

	protected override void OnLoadingRemoved()
	{
		ModuleManager.Instance.EnterModule("xxx", !PluginManager.Instance.IsAdRemovedByIAP);

		ShowSceneLock("Level2", () =>
		{
			StartRepair();
		});
	}

	public void StartRepair()
	{
		BlockLayer.Show("BlockLayer2");
		gameViewController.gameObject.SetActive(true);
		// The handler is subscribed before StartPreLoad so it is already in place when preloading
		// completes.
		gameViewController.OnPreloaded += () =>
		{
			BlockLayer.Remove();
			gameViewController.ShowStory(() =>
			{
				uiController.StartCoroutine(uiController.ShowUI(0.7f));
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

	private IEnumerator ShowLevelComplete()
	{
		// This only raises the level: a stored map level of 3 or higher is left as it is.
		if (UnlockManager.instance.GetUnlockMapLevel() < 3)
		{
			sharedData["UnlockedMap"] = 3;
			UnlockManager.instance.SetMapLevel(3);
		}
		
		UnlockManager.instance.SaveLvCompleteCount();
		AudioManager.Instance.PlaySoundEffect("UI/all_done");
		levelfinishParticle.Play();
		BlockLayer.Show("BlockLayer2");
		yield return new WaitForSeconds(2);
		BlockLayer.Remove();
		// The map page loads if any one of the three conditions holds; otherwise the present popup
		// is shown.
		if (UnlockManager.instance.GetUnlockAllContent() || UnlockManager.instance.GetUnlockFullVersion() || PresentPopupController.AllPresentGot)
		{
			Loading.Create("MapPage");
		}
		else
		{
			BasePopUp.Show<PresentPopupController>("PresentPopup");
		}
	}
}
