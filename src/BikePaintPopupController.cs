using System.Collections;
using UnityEngine;

/// <summary>
/// Paints the bike; on close the repair view shows it painted.
/// </summary>
public class BikePaintPopupController : PaintPopUp
{
    public RenderTexturePainter bandagePaint;

    protected override IEnumerator Start()
    {
        checkViewLoaded = RepairPageManager.Instance.gameViewController;
        return base.Start();
    }

    protected override void OnStart()
    {
        base.OnStart();
        bandagePaint.Init();
    }

    protected override void OnClose()
    {
        base.OnClose();
        RepairPageManager.Instance.gameViewController.RefreshBikeDisplay(this);
    }
}
