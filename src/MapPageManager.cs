/*
 * Sets up the map page. Once loading is gone, it plays the view and UI intros and may show a rate
 * prompt.
 */
using UnityEngine;

public class MapPageManager : GamePageManager
{
    public static MapPageManager Instance;
    [Space]
    public MapPageViewController viewController;
    public MapUIController uiController;

    private void Awake()
    {
        Instance = this;
    }

    protected override void Init()
    {
        viewController.Init();
        uiController.Init();
    }

    protected override void OnLoadingRemoved()
    {
        viewController.StartCoroutine(viewController.ShowAnim());
        uiController.StartCoroutine(uiController.ShowUI());
        int i = UnlockManager.instance.GetLvCompleteCount();
        // Shown on every third completed level (3, 6, 9 and so on) until the rate flag is set. A
        // count of 0 never triggers it.
        if (i > 0 && i%3 == 0 && !UnlockManager.instance.GetRateused())
        {
            BasePopUp.Show<RateUsPopUp>("RateUsPopUp", null);
        }
    }
}
