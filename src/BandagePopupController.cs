using System.Collections;
using UnityEngine;

/// <summary>
/// Paints the bandage; on close the cure view puts it on the leg.
/// </summary>
public class BandagePopupController : PaintPopUp
{
    public RenderTexturePainter bandagePaint;

    protected override IEnumerator Start()
    {
        checkViewLoaded = CurePageManager.Instance.gameViewController;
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
        CurePageManager.Instance.gameViewController.RefreshBandageDisplay(this);
    }
}
