using System.Collections;
using DG.Tweening;
using UnityEngine;

/// <summary>
/// The map page's top buttons: hidden above the screen by Init, dropped in by ShowUI.
/// </summary>
public class MapUIController : MonoBehaviour
{
    public RectTransform[] topButtons;

    public void Init()
    {
        foreach (var btn in topButtons)
        {
            btn.anchoredPosition = new Vector2(btn.anchoredPosition.x, 100);
        }
    }

    public IEnumerator ShowUI()
    {
        yield return new WaitForSeconds(0.25f);
        AudioManager.Instance.PlaySoundEffect("UI/RopeSwing");
        for (int i = 0; i < topButtons.Length; i++)
        {
            topButtons[i].DOAnchorPosY(-60, 0.2f).SetEase(Ease.OutBack).SetDelay(0.1f * i);
        }
        AudioManager.Instance.PlaySoundEffect("UI/RopeSwing", 1, 0.2f);
    }
}
