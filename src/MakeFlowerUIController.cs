/*
 * Controls the flower-making page's side bars, button drop-in and hand hint. A first bar of tool
 * buttons slides in from the left. Choosing a group moves that group's RectTransform into the
 * scroll content of a second bar, which replaces the first; hiding the second bar brings the first
 * back. Only one group sits in the second bar's content at a time, because ClearSecondBarContent
 * parks the previous one off screen under this object. A block layer stops input while the bars
 * move, and closing the toy group notifies the game view.
 */
using DG.Tweening;
using LitJson;
using System.Collections;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;


public class MakeFlowerUIController : MonoBehaviour
{
    public RectTransform btnHome;
    public RectTransform btnStore;
    public RectTransform btnMoregame;
    public RectTransform firstBar;
    public RectTransform secondBar;
    /// <summary>
    /// Scroll content of the second bar, looked up once in Awake. ShowSecondBar, HideSecondBar and
    /// ClearSecondBarContent all depend on it.
    /// </summary>
    RectTransform m_SecondContent;
    public RectTransform toyIcons;
    public RectTransform handTip;
    Sequence m_HandTipQue;
    void Awake()
    {
        // The bars and toy icons start hidden; ShowUI and ShowSecondBar enable them.
        m_SecondContent = secondBar.Find("ScrollBar/Viewport/Content") as RectTransform;
        firstBar.gameObject.SetActive(false);
        secondBar.gameObject.SetActive(false);
        toyIcons.gameObject.SetActive(false);
    }

    public void UnlockToolsAndDecoras()
    {
        UnlockToolIcons(toyIcons);
    }

    void UnlockToolIcons(Transform icons)
    {
        if (icons)
        {
            // Passing true includes inactive children, so icons inside the hidden toy group are
            // unlocked as well.
            foreach (var item in icons.GetComponentsInChildren<ToolIconButton>(true))
            {
                item.Unlock(false);
            }
        }
    }

    public void UnlockLevels()
    {
        foreach (var item in firstBar.GetComponentsInChildren<BaseTool>(true))
        {
            // Only tools tied to the full-level shop type are unlocked.
            if (item.iapShopType == IapPopUp.IapShopType.Full_Level)
            {
                item.Unlock();
            }
        }
    }

    public void HideHandTip()
    {
        m_HandTipQue.Kill(false);
        handTip.gameObject.SetActive(false);
    }

    public void ShowHandTip(Vector3 startPos, Vector3 endPos, float during)
    {
        m_HandTipQue.Kill(false);
        handTip.gameObject.SetActive(true);
        handTip.GetComponentInChildren<Image>().color = new Color(1, 1, 1, 0);
        handTip.position = startPos;
        handTip.transform.SetAsLastSibling();
        m_HandTipQue = DOTween.Sequence();
        m_HandTipQue.Append(handTip.GetComponentInChildren<Image>().DOFade(1, 0.2f));
        m_HandTipQue.Append(handTip.DOMove(endPos, during).SetEase(Ease.OutSine));
        m_HandTipQue.Append(handTip.GetComponentInChildren<Image>().DOFade(0, 0.2f));
        m_HandTipQue.AppendInterval(0.2f);
        m_HandTipQue.SetLoops(-1);
        m_HandTipQue.Play();
    }

    public IEnumerator ShowUI(float delay = 0f)
    {
        yield return new WaitForSeconds(delay);
        BlockLayer.Show("BlockLayer2");
        firstBar.gameObject.SetActive(true);
        // Children 1 to 6 (child 0 excluded, at most six) are shifted 200 left so they can slide
        // back after the bar lands. For example, a child at x = 50 starts at -150 and returns to
        // 50.
        for (int i = 1; i < firstBar.childCount && i < 7; i++)
        {
            var child = firstBar.GetChild(i) as RectTransform;
            var anchoredPosition = child.anchoredPosition;
            anchoredPosition.x -= 200;
            child.anchoredPosition = anchoredPosition;
        }
        yield return new WaitForSeconds(0.4f);
        AudioManager.Instance.PlaySoundEffect("UI/RopeSwing", 1, 0);
        // Waits for the bar to reach x = 85 before the buttons move.
        yield return firstBar.DOAnchorPosX(85, 0.4f).SetEase(Ease.OutBack).WaitForCompletion();
        yield return new WaitForSeconds(0.05f);
        for (int i = 1; i < firstBar.childCount && i < 7; i++)
        {
            var child = firstBar.GetChild(i) as RectTransform;
            // Each button moves back +200, with the 0.1s waits staggering them, so six children
            // take about 0.6s in all.
            child.DOAnchorPosX(child.anchoredPosition.x + 200f, 0.25f).SetEase(Ease.OutBack);
            AudioManager.Instance.PlaySoundEffect("UI/button_common", 1, 0);
            yield return new WaitForSeconds(0.1f);
        }
        // Input is released before the top buttons drop to y = -60.
        BlockLayer.Remove(0);
        yield return new WaitForSeconds(0.25f);
        AudioManager.Instance.PlaySoundEffect("UI/RopeSwing", 1, 0f);
        btnStore.DOAnchorPosY(-60, 0.2f).SetEase(Ease.OutBack);
        btnHome.DOAnchorPosY(-60, 0.2f).SetEase(Ease.OutBack).SetDelay(0.1f);
        btnMoregame.DOAnchorPosY(-60, 0.2f).SetEase(Ease.OutBack).SetDelay(0.2f);
        AudioManager.Instance.PlaySoundEffect("UI/RopeSwing", 1, 0.2f);
    }

    public void HideFirstBar()
    {
        // Killing without completing means an earlier show's OnComplete never runs, so it cannot
        // interfere with this hide.
        firstBar.DOKill(false);
        AudioManager.Instance.PlaySoundEffect("UI/RopeSwing", 1, 0f);
        firstBar.DOAnchorPosX(-90, 0.4f).SetEase(Ease.InBack).OnComplete(
            () =>
            {
                firstBar.gameObject.SetActive(false);
            }
        );
    }

    public void ShowFirstBar()
    {
        // Activated before the tween so the slide is visible. DOKill(false) also drops a pending
        // hide's OnComplete, so that hide cannot deactivate the bar later.
        firstBar.gameObject.SetActive(true);
        firstBar.DOKill(false);
        AudioManager.Instance.PlaySoundEffect("UI/RopeSwing", 1, 0.9f);
        firstBar.DOAnchorPosX(85, 0.4f).SetDelay(0.9f).SetEase(Ease.OutBack).OnComplete(
            () =>
            {
            }
        );
    }

    /// <summary>
    /// The steps are timed. The first bar leaves between 0.4 and 0.8s. The second bar arrives
    /// between 1.0 and 1.4s and releases the block layer. The group then scrolls into place over
    /// 0.75s.
    /// </summary>
    public void ShowSecondBar(RectTransform bar)
    {
        BlockLayer.Show("BlockLayer2");
        ClearSecondBarContent();
        firstBar.DOKill(false);
        AudioManager.Instance.PlaySoundEffect("UI/RopeSwing", 1, 0.4f);
        firstBar.DOAnchorPosX(-90, 0.4f).SetDelay(0.4f).SetEase(Ease.InBack).OnComplete(
            () =>
            {
                firstBar.gameObject.SetActive(false);
            }
        );
        secondBar.gameObject.SetActive(true);
        bar.gameObject.SetActive(true);
        bar.SetParent(m_SecondContent);
        bar.localScale = Vector3.one;
        // Starts at half its height; for example, a 600-unit group starts at y = 300 and moves to
        // 0 after the bar arrives.
        bar.anchoredPosition = new Vector2(0, bar.sizeDelta.y * 0.5f);
        // Content height is set to the group's height so the scroll view covers exactly that
        // group.
        m_SecondContent.sizeDelta = new Vector2(m_SecondContent.sizeDelta.x, bar.sizeDelta.y);
        m_SecondContent.anchoredPosition = Vector2.zero;
        secondBar.DOKill(false);
        AudioManager.Instance.PlaySoundEffect("UI/RopeSwing", 1, 1f);
        secondBar.DOAnchorPosX(85, 0.4f).SetDelay(1f).SetEase(Ease.OutBack).OnComplete(
            () =>
            {
                BlockLayer.Remove(0);
            }
        );
        bar.DOKill(false);
        bar.DOAnchorPosY(0, 0.75f).SetDelay(1.4f).SetEase(Ease.InOutSine);
    }

    public void HideSecondBar()
    {
        BlockLayer.Show("BlockLayer2");
        secondBar.DOKill(false);
        AudioManager.Instance.PlaySoundEffect("UI/RopeSwing", 1, 0.4f);
        secondBar.DOAnchorPosX(-120, 0.4f).SetDelay(0.4f).SetEase(Ease.InBack).OnComplete(
            () =>
            {
                secondBar.gameObject.SetActive(false);
            }
        );
        firstBar.gameObject.SetActive(true);
        firstBar.DOKill(false);
        AudioManager.Instance.PlaySoundEffect("UI/RopeSwing", 1, 0.9f);
        firstBar.DOAnchorPosX(85, 0.4f).SetDelay(0.9f).SetEase(Ease.OutBack).OnComplete(
            () =>
            {
                BlockLayer.Remove(0);
            }
        );

        // Checks which group is in the content; closing the toy group confirms the toy choice in
        // the game view.
        if (m_SecondContent.GetChild(0) == toyIcons)
        {
            MakeFlowerPageManager.Instance.gameViewController.OnToyConfirmed();
        }
    }

    void ClearSecondBarContent()
    {
        // Only the first child is moved out, in line with the one-group rule kept by
        // ShowSecondBar.
        if (m_SecondContent.childCount > 0)
        {
            var child = m_SecondContent.GetChild(0) as RectTransform;
            child.SetParent(transform);
            // Parked at (2000, 2000), outside the view, and deactivated until ShowSecondBar
            // reattaches it.
            child.anchoredPosition = new Vector2(2000, 2000);
            child.gameObject.SetActive(false);
        }
    }

    public void ShowFlowerPaintPopup(Transform btn)
    {
        BasePopUp.Show<FlowerPaintPopupController>("FlowerPaintPopup", btn);
    }

    public void ShowSecondToyIcons()
    {
        ShowSecondBar(toyIcons);
    }

    public void ShowAddFlowerPopup(Transform btn)
    {
        BasePopUp.Show<AddFlowerPopupController>("AddFlowerPopup", btn);
    }

    public void ShowFindBugPopup(Transform btn)
    {
        BasePopUp.Show<FindBugPopupController>("FindBugPopup", btn);
    }

    public void ShowChooseKnotPopup(Transform btn)
    {
        BasePopUp.Show<ChooseBowknotPopupController>("ChooseBowknotPopup", btn);
    }

    public void ShowProgressPopup(Transform btn)
    {
    }
}
