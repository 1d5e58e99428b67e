using System.Collections;
using UnityEngine;

/// <summary>
/// Paints the flower; on close the flower view takes the canvas, pattern and stickers.
/// </summary>
public class FlowerPaintPopupController : PaintPopUp
{
    public RenderTexturePainter canvasPaint;

    protected override IEnumerator Start()
    {
        checkViewLoaded = MakeFlowerPageManager.Instance.gameViewController;
        return base.Start();
    }

    protected override void OnStart()
    {
        base.OnStart();
        canvasPaint.Init();
    }

    protected override void OnClose()
    {
        base.OnClose();
        MakeFlowerPageManager.Instance.gameViewController.OnPaintFlowerDone(this);
    }
}
