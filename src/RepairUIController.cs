/*
 * Slides the level's first tool bar, hidden from Awake, in to x 85 and out to x -90, and unlocks
 * its tool icons without animation. It also opens the gear jigsaw and bike paint popups from the
 * tapped button.
 */
using System.Collections;
using DG.Tweening;
using UnityEngine;

/// <summary>
/// Drives the repair screen's tool bar and top buttons, and opens the gear jigsaw and bike paint
/// popups.
/// </summary>
public class RepairUIController : LevelUIController
{
    void Awake()
    {
        firstBar.gameObject.SetActive(false);
    }

    public void UnlockToolsAndDecoras()
    {
        // Passing true also finds icons on inactive objects, such as while the bar is still
        // hidden.
        foreach (var item in firstBar.GetComponentsInChildren<ToolIconButton>(true))
        {
            item.Unlock(false);
        }
    }

    public void HideFirstBar()
    {
        // Killing the bar's running slide keeps a show and a hide started close together from
        // fighting.
        firstBar.DOKill();
        AudioManager.Instance.PlaySoundEffect("UI/RopeSwing");
        firstBar.DOAnchorPosX(-90, 0.4f).SetEase(Ease.InBack).OnComplete(() =>
        {
            firstBar.gameObject.SetActive(false);
        });
    }

    public void ShowFirstBar()
    {
        firstBar.gameObject.SetActive(true);
        // The kill comes after activating so that a hide still running can't complete and
        // deactivate the bar again.
        firstBar.DOKill();
        AudioManager.Instance.PlaySoundEffect("UI/RopeSwing", 1, 0.9f);
        firstBar.DOAnchorPosX(85, 0.4f).SetDelay(0.9f).SetEase(Ease.OutBack);
    }

    public JigsawSecondPopController ShowJigsawGearPopup(Transform btn)
    {
        return BasePopUp.Show<JigsawSecondPopController>("JigsawGearPopup", btn);
    }

    public void ShowPaintBikePopup(Transform btn)
    {
        BasePopUp.Show<BikePaintPopupController>("PaintBikePopup", btn);
    }
}
