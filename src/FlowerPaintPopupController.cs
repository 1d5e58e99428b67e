using UnityEngine;

/// <summary>
/// Paints the flower; on close the flower view takes the canvas, pattern and stickers.
/// </summary>
public class FlowerPaintPopupController : PaintPopUp
{
    public RenderTexturePainter canvasPaint;

    protected override BaseView View
    {
        get { return MakeFlowerPageManager.Instance.gameViewController; }
    }

    protected override RenderTexturePainter Painter
    {
        get { return canvasPaint; }
    }

    protected override void OnPainted()
    {
        MakeFlowerPageManager.Instance.gameViewController.OnPaintFlowerDone(this);
    }
}
