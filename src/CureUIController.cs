using System.Collections;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Drives the cure screen's tool bars and top buttons. The second bar shows one entry of
/// SecondIcons at a time: 0 the ice bags, 1 the patches; closing it confirms the choice.
/// </summary>
public class CureUIController : LevelUIController
{
    public RectTransform secondBar;
    RectTransform m_SecondContent;
    public RectTransform[] SecondIcons;

    void Awake()
    {
        m_SecondContent = secondBar.Find("ScrollBar/Viewport/Content") as RectTransform;
        firstBar.gameObject.SetActive(false);
        secondBar.gameObject.SetActive(false);
        foreach (var item in SecondIcons)
        {
            item.gameObject.SetActive(false);
        }
    }

    public void UnlockToolsAndDecoras()
    {
        foreach (var icons in SecondIcons)
        {
            foreach (var item in icons.GetComponentsInChildren<ToolIconButton>(true))
            {
                item.Unlock(false);
            }
        }
    }

    /// <summary>
    /// The first bar leaves after 0.4 s, the second bar enters at 1 s and the icons drop in at 1.4 s.
    /// </summary>
    public void ShowSecondBar(int index)
    {
        var bar = SecondIcons[index];
        BlockLayer.Show("BlockLayer2");
        ClearSecondBarContent();

        firstBar.DOKill();
        AudioManager.Instance.PlaySoundEffect("UI/RopeSwing", 1, 0.4f);
        firstBar.DOAnchorPosX(-90, 0.4f).SetDelay(0.4f).SetEase(Ease.InBack).OnComplete(() =>
        {
            firstBar.gameObject.SetActive(false);
        });

        secondBar.gameObject.SetActive(true);
        bar.gameObject.SetActive(true);
        bar.SetParent(m_SecondContent);
        bar.localScale = Vector3.one;
        bar.anchoredPosition = new Vector2(0, bar.sizeDelta.y * 0.5f);
        m_SecondContent.sizeDelta = new Vector2(m_SecondContent.sizeDelta.x, bar.sizeDelta.y);
        m_SecondContent.anchoredPosition = Vector2.zero;

        secondBar.DOKill();
        AudioManager.Instance.PlaySoundEffect("UI/RopeSwing", 1, 1);
        secondBar.DOAnchorPosX(85, 0.4f).SetDelay(1f).SetEase(Ease.OutBack).OnComplete(() =>
        {
            BlockLayer.Remove();
        });
        bar.DOKill();
        bar.DOAnchorPosY(0, 0.75f).SetDelay(1.4f).SetEase(Ease.InOutSine);
    }

    /// <summary>
    /// Wired to the second bar's close button: slides it out, clears its toggles, brings the first
    /// bar back and starts the animation of the chosen ice bag or patch.
    /// </summary>
    public void HideSecondBar()
    {
        BlockLayer.Show("BlockLayer2");
        secondBar.DOKill();
        AudioManager.Instance.PlaySoundEffect("UI/RopeSwing", 1, 0.4f);
        secondBar.DOAnchorPosX(-120, 0.4f).SetDelay(0.4f).SetEase(Ease.InBack).OnComplete(() =>
        {
            foreach (Transform item in m_SecondContent)
            {
                var group = item.GetComponent<ToggleGroup>();
                group.allowSwitchOff = true;
                foreach (Transform child in item)
                {
                    child.GetComponent<Toggle>().isOn = false;
                }
                group.allowSwitchOff = false;
            }
            secondBar.gameObject.SetActive(false);
        });

        firstBar.gameObject.SetActive(true);
        firstBar.DOKill();
        AudioManager.Instance.PlaySoundEffect("UI/RopeSwing", 1, 0.9f);
        firstBar.DOAnchorPosX(85, 0.4f).SetDelay(0.9f).SetEase(Ease.OutBack).OnComplete(() =>
        {
            BlockLayer.Remove();
        });

        if (m_SecondContent.GetChild(0) == SecondIcons[0])
        {
            CurePageManager.Instance.gameViewController.StartIceBagAnimation();
        }
        else if (m_SecondContent.GetChild(0) == SecondIcons[1])
        {
            CurePageManager.Instance.gameViewController.StartNeedleAnimation();
        }
    }

    void ClearSecondBarContent()
    {
        if (m_SecondContent.childCount > 0)
        {
            // Parked under this object, off screen and inactive, so it can be shown again.
            var child = m_SecondContent.GetChild(0) as RectTransform;
            child.SetParent(transform);
            child.anchoredPosition = new Vector2(2000, 2000);
            child.gameObject.SetActive(false);
        }
    }

    public void ShowBandagePopup(Transform btn)
    {
        BasePopUp.Show<BandagePopupController>("BandagePopup", btn);
    }
}
