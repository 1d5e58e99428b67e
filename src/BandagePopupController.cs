using UnityEngine;

/// <summary>
/// Paints the bandage; on close the cure view puts it on the leg.
/// </summary>
public class BandagePopupController : PaintPopUp
{
    public RenderTexturePainter bandagePaint;

    protected override BaseView View
    {
        get { return CurePageManager.Instance.gameViewController; }
    }

    protected override RenderTexturePainter Painter
    {
        get { return bandagePaint; }
    }

    protected override void OnPainted()
    {
        CurePageManager.Instance.gameViewController.RefreshBandageDisplay(this);
    }
}
