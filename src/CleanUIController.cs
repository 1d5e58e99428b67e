/*
 * Drives a two-level side-bar menu with DOTween. Awake hides both bars and every secondary icon
 * panel; ShowUI slides the first bar in and staggers its buttons; ShowSecondBar swaps the first
 * bar out for the second, reparenting one icon panel into the second bar's scroll content.
 * HideSecondBar reverses that swap, resets the panel toggles and notifies the game view according
 * to which panel was shown. BlockLayer blocks input during each transition and is released when
 * the incoming bar settles. It also unlocks purchased items, loops a hand-tip hint and opens
 * popups.
 */
using DG.Tweening;
using UnityEngine;
using System.Collections;


public class CleanUIController : MonoBehaviour {
    public RectTransform btnHome;
    public RectTransform btnStore;
    public RectTransform btnMoregame;

    public RectTransform firstBar;
    public RectTransform secondBar;
    /// <summary>
    /// Scroll content of the second bar. It holds the single icon panel being shown and is looked
    /// up in Awake, so Awake must run before any second-bar call.
    /// </summary>
    RectTransform m_SecondContent;

    public RectTransform handTip;
    /// <summary>
    /// Current hand-tip loop, kept so the next show or hide can kill it before handTip is touched
    /// again.
    /// </summary>
    Sequence m_HandTipQue;

    /// <summary>
    /// Panels for the second bar, indexed by ShowSecondBar(int); entries 0 and 1 decide which
    /// game-view callback HideSecondBar fires.
    /// </summary>
    public RectTransform[] SecondIcons;

    void Awake() {
        m_SecondContent = secondBar.Find("ScrollBar/Viewport/Content") as RectTransform;
        firstBar.gameObject.SetActive(false);
        secondBar.gameObject.SetActive(false);
        foreach (var _it in SecondIcons) {
            _it.gameObject.SetActive(false);
        }
    }

    #region IAP
    public void UnlockToolsAndDecoras() {
        foreach (var icon in SecondIcons) {
            UnlockToolIcons(icon);
        }
    }

    /// <summary>
    /// Takes a Transform so the RectTransform entries pass straight in; the null check skips empty
    /// array slots, and inactive children are included.
    /// </summary>
    void UnlockToolIcons(Transform icons) {
        if (icons) {
            foreach (var _comp in icons.GetComponentsInChildren<ToolIconButton>(true)) {
                _comp.Unlock(false);
            }
        }
    }

    public void UnlockLevels() {
        // Inactive children are searched too, and only tools whose shop type is Full_Level are
        // unlocked.
        foreach (var _comp in firstBar.GetComponentsInChildren<BaseTool>(true)) {
            if (_comp.iapShopType == IapPopUp.IapShopType.Full_Level) {
                _comp.Unlock();
            }
        }
    }
    #endregion

    #region Tips
    public void HideHandTip() {
        m_HandTipQue.Kill();
        handTip.gameObject.SetActive(false);
    }

    public void ShowHandTip(Vector3 startPos, Vector3 endPos, float during) {
        // Killing the old loop first stops two sequences from moving the same hand.
        m_HandTipQue.Kill();
        handTip.gameObject.SetActive(true);
        // Color is reset to clear white so the loop's first step fades the hand in.
        handTip.GetComponentInChildren<UnityEngine.UI.Image>().color = new Color(1, 1, 1, 0);
        handTip.position = startPos;
        // Moving it to the last sibling draws the hand above the other UI under the same parent.
        handTip.transform.SetAsLastSibling();

        m_HandTipQue = DOTween.Sequence();
        m_HandTipQue.Append(handTip.GetComponentInChildren<UnityEngine.UI.Image>().DOFade(1f, 0.2f));
        m_HandTipQue.Append(handTip.DOMove(endPos, during).SetEase(Ease.OutSine));
        m_HandTipQue.Append(handTip.GetComponentInChildren<UnityEngine.UI.Image>().DOFade(0f, 0.2f));
        m_HandTipQue.AppendInterval(0.2f); // Wait
        // -1 loops forever; one cycle is a 0.2s fade in, the move, a 0.2s fade out and a 0.2s
        // wait, so during = 1 gives a 1.6s cycle.
        m_HandTipQue.SetLoops(-1, LoopType.Restart);
        m_HandTipQue.Play();
    }
    #endregion

    #region Showhide UI
    public IEnumerator ShowUI(float delay = 0) {
        BlockLayer.Show("BlockLayer2");
        firstBar.gameObject.SetActive(true);
        // Children 1 to 6 are pushed 200 left (child 0 is skipped) so they can slide back in one
        // by one.
        for (var i = 1; i < firstBar.childCount && i < 7; i++) {
            var child = firstBar.GetChild(i) as RectTransform;
            var p = child.anchoredPosition;
            p.x -= 200;
            child.anchoredPosition = p;
        }
        yield return new WaitForSeconds(0.4f);
        AudioManager.Instance.PlaySoundEffect("UI/RopeSwing");
        // The buttons wait until the bar has reached x 85.
        yield return firstBar.DOAnchorPosX(85, 0.4f).SetEase(Ease.OutBack).WaitForCompletion();
        yield return new WaitForSeconds(0.05f);
        for (var i = 1; i < firstBar.childCount && i < 7; i++) {
            var child = firstBar.GetChild(i) as RectTransform;
            // Adding 200 back returns each button to its original x, with 0.1s between buttons.
            child.DOAnchorPosX(child.anchoredPosition.x + 200, 0.25f).SetEase(Ease.OutBack);
            AudioManager.Instance.PlaySoundEffect("UI/button_common");
            yield return new WaitForSeconds(0.1f);
        }
        BlockLayer.Remove();
        yield return new WaitForSeconds(0.25f);
        AudioManager.Instance.PlaySoundEffect("UI/RopeSwing");
        // The top buttons drop to y -60 at 0.1s steps, and the delayed sound lines up with the
        // last one.
        btnStore.DOAnchorPosY(-60, 0.2f).SetEase(Ease.OutBack);
        btnHome.DOAnchorPosY(-60, 0.2f).SetEase(Ease.OutBack).SetDelay(0.1f);
        btnMoregame.DOAnchorPosY(-60, 0.2f).SetEase(Ease.OutBack).SetDelay(0.2f);
        AudioManager.Instance.PlaySoundEffect("UI/RopeSwing", 1, 0.2f);
    }

    public void HideFirstBar() {
        // Stops any slide in progress so the hide tween does not fight a show tween.
        firstBar.DOKill();
        AudioManager.Instance.PlaySoundEffect("UI/RopeSwing");
        firstBar.DOAnchorPosX(-90, 0.4f).SetEase(Ease.InBack).OnComplete(() => {
            firstBar.gameObject.SetActive(false);
        });
    }

    public void ShowSecondBar(int index) {
        ShowSecondBar(SecondIcons[index]);
    }

    /// <summary>
    /// Timeline: the first bar leaves from 0.4s to 0.8s, the second bar enters from 1.0s to 1.4s
    /// and then unblocks input, and the panel scrolls down from 1.4s to 2.15s.
    /// </summary>
    public void ShowSecondBar(RectTransform bar) {
        BlockLayer.Show("BlockLayer2");
        // Returns any previously shown panel before the new one is parented in.
        ClearSecondBarContent();

        firstBar.DOKill();
        AudioManager.Instance.PlaySoundEffect("UI/RopeSwing", 1, 0.4f);
        firstBar.DOAnchorPosX(-90, 0.4f).SetDelay(0.4f).SetEase(Ease.InBack).OnComplete(() => {
            firstBar.gameObject.SetActive(false);
        });

        secondBar.gameObject.SetActive(true);
        bar.gameObject.SetActive(true);
        bar.SetParent(m_SecondContent);
        bar.localScale = Vector3.one;
        // Starts the panel raised by half its height so the later tween to y 0 slides it into
        // place; a 300-high panel starts at y 150.
        bar.anchoredPosition = new Vector2(0, bar.sizeDelta.y * 0.5f);
        // Content height matches the panel and the scroll resets to the top.
        m_SecondContent.sizeDelta = new Vector2(m_SecondContent.sizeDelta.x, bar.sizeDelta.y);
        m_SecondContent.anchoredPosition = Vector2.zero;

        secondBar.DOKill();
        AudioManager.Instance.PlaySoundEffect("UI/RopeSwing", 1, 1);
        secondBar.DOAnchorPosX(85, 0.4f).SetDelay(1f).SetEase(Ease.OutBack).OnComplete(() => {
            BlockLayer.Remove();
        });
        bar.DOKill();
        bar.DOAnchorPosY(0, 0.75f).SetDelay(1.4f).SetEase(Ease.InOutSine);
    }

    /// <summary>
    /// The second bar leaves from 0.4s to 0.8s, and the first bar returns from 0.9s to 1.3s before
    /// input is released.
    /// </summary>
    public void HideSecondBar() {
        BlockLayer.Show("BlockLayer2");
        secondBar.DOKill();
        AudioManager.Instance.PlaySoundEffect("UI/RopeSwing", 1, 0.4f);
        secondBar.DOAnchorPosX(-120, 0.4f).SetDelay(0.4f).SetEase(Ease.InBack).OnComplete(() => {
            foreach (Transform _it in m_SecondContent) {
                var _group = _it.GetComponent<UnityEngine.UI.ToggleGroup>();
                // Switch-off is allowed briefly so every toggle can be turned off, then disallowed
                // again. Each content child is read as a ToggleGroup whose children are Toggles.
                _group.allowSwitchOff = true;
                foreach (Transform _c in _it) {
                    _c.GetComponent<UnityEngine.UI.Toggle>().isOn = false;
                }
                _group.allowSwitchOff = false;
            }
            secondBar.gameObject.SetActive(false);
            secondBar.Find("CloseBtn").gameObject.SetActive(false);
        });

        firstBar.gameObject.SetActive(true);
        firstBar.DOKill();
        AudioManager.Instance.PlaySoundEffect("UI/RopeSwing", 1, 0.9f);
        firstBar.DOAnchorPosX(85, 0.4f).SetDelay(0.9f).SetEase(Ease.OutBack).OnComplete(() => {
            BlockLayer.Remove();
        });

        // Tip
        if (m_SecondContent.GetChild(0) == SecondIcons[0]) { // Cleaner
            // The closed panel stays in the content until the next ShowSecondBar clears it, so
            // child 0 still tells which panel was just hidden.
            CleanPageManager.Instance.gameViewController.OnCleanerConfirmed();
        }
        else if (m_SecondContent.GetChild(0) == SecondIcons[1]) { // Bag
            CleanPageManager.Instance.gameViewController.OnBagConfirmed();
        }
    }

    /// <summary>
    /// The panel goes back under this controller, parked at (2000, 2000) and hidden; only child 0
    /// is handled because the content holds one panel.
    /// </summary>
    void ClearSecondBarContent() {
        if (m_SecondContent.childCount > 0) {
            var bar = m_SecondContent.GetChild(0) as RectTransform;
            bar.SetParent(transform);
            bar.anchoredPosition = new Vector2(2000, 2000);
            bar.gameObject.SetActive(false);
        }
    }
    #endregion

    #region MakeCoco
    /// <summary>
    /// Both popup launchers pass the pressed button's transform along to BasePopUp.Show.
    /// </summary>
    public void ShowMakeCocoPopup(Transform btn) {
        BasePopUp.Show<MakeCocoPopupController>("MakeCocoPopup", btn);
    }
    #endregion

    public void ShowProgressPopup(Transform btn) {
        BasePopUp.Show<CheckListPopup>("MakeupChecklistPopup", btn);
    }
}
