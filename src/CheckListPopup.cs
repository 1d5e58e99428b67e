using UnityEngine;

/// <summary>
/// The level's progress: tick i shows when tool i of the page's game view is Complete.
/// </summary>
public class CheckListPopup : BasePopUp
{
    [Space]
    public GameObject[] ticks;

    protected override void OnStart()
    {
        base.OnStart();
        // Every level page has a gameViewController with a tools array.
        var page = GamePageManager.gamePageInstance;
        var view = page.GetType().GetField("gameViewController").GetValue(page);
        var tools = (UIToolCompleteCheck[])view.GetType().GetField("tools").GetValue(view);
        for (int i = 0; i < ticks.Length; i++)
        {
            ticks[i].SetActive(i < tools.Length && tools[i].Complete);
        }
    }

    public void OnCloseBtnClick()
    {
        Close();
    }
}
