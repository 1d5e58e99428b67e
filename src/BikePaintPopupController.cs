using UnityEngine;

/// <summary>
/// Paints the bike; on close the repair view shows it painted.
/// </summary>
public class BikePaintPopupController : PaintPopUp
{
    public RenderTexturePainter bandagePaint;

    protected override BaseView View
    {
        get { return RepairPageManager.Instance.gameViewController; }
    }

    protected override RenderTexturePainter Painter
    {
        get { return bandagePaint; }
    }

    protected override void OnPainted()
    {
        RepairPageManager.Instance.gameViewController.RefreshBikeDisplay(this);
    }
}
