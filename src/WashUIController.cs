/*
 * Drives a page's tool bars. A first bar of buttons slides in, and choosing one replaces it with a
 * second bar holding one of the SecondIcons sets. A looping hand tip points at targets.
 * Transitions are timed DOTween moves, and BlockLayer is shown while they run. Only one icon set
 * sits in the second bar's content at a time, because ClearSecondBarContent parks the previous one
 * under this object first.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class WashUIController : MonoBehaviour
{
    public RectTransform btnHome;
    public RectTransform btnStore;
    public RectTransform btnMoregame;
    public RectTransform firstBar;
    public RectTransform secondBar;
    RectTransform m_SecondContent;
    public RectTransform[] SecondIcons;

    public RectTransform handTip;

    Sequence m_HandTipQue;

    void Awake()
    {
        // The content is found by a fixed path. Both bars and every icon set start hidden until
        // ShowUI or ShowSecondBar reveals them.
        m_SecondContent = secondBar.Find ("ScrollBar/Viewport/Content") as RectTransform;
        firstBar.gameObject.SetActive (false);
        secondBar.gameObject.SetActive (false);
        foreach (var item in SecondIcons) {
            item.gameObject.SetActive (false);
        }
    }

    public void UnlockToolsAndDecoras()
    {
        foreach (var item in SecondIcons) {
            UnlockToolIcons (item);
        }
    }

    void UnlockToolIcons(Transform icons)
    {
        if (icons) {
            // Includes inactive buttons, so icons in hidden sets are unlocked too.
            foreach (var item in icons.GetComponentsInChildren<ToolIconButton>(true)) {
                item.Unlock (false);
            }
        }
    }

    public void UnlockLevels()
    {
        foreach (var item in firstBar.GetComponentsInChildren<BaseTool>(true)) {
            // Only tools whose shop type is Full_Level are unlocked.
            if (item.iapShopType == IapPopUp.IapShopType.Full_Level) {
                item.Unlock ();
            }
        }
    }

    public void HideHandTip ()
    {
        // Kill(false) stops the loop without jumping to its end state.
        m_HandTipQue.Kill (false);
        handTip.gameObject.SetActive (false);
    }

    public void ShowHandTip(Vector3 startPos, Vector3 endPos, float during)
    {
        m_HandTipQue.Kill (false);
        handTip.gameObject.SetActive (true);
        // Resets alpha to clear, because a killed sequence can leave the image half faded and the
        // loop's first step fades it in.
        handTip.GetComponentInChildren<Image> ().color = new Color (1, 1, 1, 0);
        handTip.position = startPos;
        handTip.transform.SetAsLastSibling();
        // Each loop fades in over 0.2s, moves to endPos over during, fades out over 0.2s and
        // pauses 0.2s, repeating forever. With during at 1, each cycle takes 1.6s.
        m_HandTipQue = DOTween.Sequence ();
        m_HandTipQue.Append (handTip.GetComponentInChildren<Image> ().DOFade (1, 0.2f));
        m_HandTipQue.Append (handTip.DOMove (endPos, during).SetEase (Ease.OutSine));
        m_HandTipQue.Append (handTip.GetComponentInChildren<Image> ().DOFade (0, 0.2f));
        m_HandTipQue.AppendInterval (0.2f);
        m_HandTipQue.SetLoops (-1);
        m_HandTipQue.Play ();
    }

    public IEnumerator ShowUI(float delay = 0)
    {
        yield return new WaitForSeconds (delay);
        BlockLayer.Show ("BlockLayer2");
        firstBar.gameObject.SetActive (true);
        // Children 1 to 6 are shifted 200 left, skipping child 0, so they can slide back in one by
        // one.
        for (int i = 1; i < firstBar.childCount && i < 7; i++) {
            var child = firstBar.GetChild (i) as RectTransform;
            var pos = child.anchoredPosition;
            pos.x -= 200;
            child.anchoredPosition = pos;
        }

        yield return new WaitForSeconds(.4f);
        AudioManager.Instance.PlaySoundEffect ("UI/RopeSwing", 1f);
        // Waits for the bar to reach x 85 before the buttons slide in, each 0.1s after the
        // previous one.
        yield return firstBar.DOAnchorPosX (85f, 0.4f).SetEase (Ease.OutBack).WaitForCompletion ();
        yield return new WaitForSeconds (0.05f);
        for (int i = 1; i < firstBar.childCount && i < 7; i++) {
            var child = firstBar.GetChild (i) as RectTransform;

            child.DOAnchorPosX (child.anchoredPosition.x + 200f, 0.25f).SetEase (Ease.OutBack);
            AudioManager.Instance.PlaySoundEffect ("UI/button_common", 1f);
            yield return new WaitForSeconds(0.1f);
        }

        // Input is unblocked before the top buttons drop to y -60, staggered 0.1s apart.
        BlockLayer.Remove (0f);

        yield return new WaitForSeconds (0.25f);
        AudioManager.Instance.PlaySoundEffect ("UI/RopeSwing", 1f);
        btnStore.DOAnchorPosY (-60f, 0.2f).SetEase (Ease.OutBack);
        btnHome.DOAnchorPosY (-60f, 0.2f).SetEase (Ease.OutBack).SetDelay (0.1f);
        btnMoregame.DOAnchorPosY (-60f, 0.2f).SetEase (Ease.OutBack).SetDelay (0.2f);
        AudioManager.Instance.PlaySoundEffect ("UI/RopeSwing", 1f, 0.2f);
    }

    public void HideFirstBar()
    {
        firstBar.DOKill ();
        AudioManager.Instance.PlaySoundEffect ("UI/RopeSwing", 1f);
        firstBar.DOAnchorPosX (-90f, 0.4f).SetEase (Ease.InBack).OnComplete (() => {
            firstBar.gameObject.SetActive (false);
        });
    }

    public void ShowSecondBar(int index)
    {
        // An index outside SecondIcons throws.
        ShowSecondBar (SecondIcons [index]);
    }

    public void ShowSecondBar(RectTransform bar)
    {
        // The first bar slides out over 0.4–0.8s. The second bar slides in over 1.0–1.4s and
        // unblocks input. The icon set starts half its height up and eases to y 0 over 1.4–2.15s.
        // The sound delays match these start times.
        BlockLayer.Show ("BlockLayer2");

        ClearSecondBarContent ();

        firstBar.DOKill ();
        AudioManager.Instance.PlaySoundEffect ("UI/RopeSwing", 1f, 0.4f);
        firstBar.DOAnchorPosX (-90f, 0.4f).SetDelay (.4f).SetEase (Ease.InBack).OnComplete (() => {
            firstBar.gameObject.SetActive (false);
        });

        secondBar.gameObject.SetActive (true);
        bar.gameObject.SetActive (true);
        bar.SetParent (m_SecondContent);
        bar.localScale = Vector3.one;
        bar.anchoredPosition = new Vector2 (0, bar.sizeDelta.y * 0.5f);
        // The content takes the bar's height, and its scroll offset is reset.
        m_SecondContent.sizeDelta = new Vector2 (m_SecondContent.sizeDelta.x, bar.sizeDelta.y);
        m_SecondContent.anchoredPosition = Vector2.zero;
        secondBar.DOKill ();
        AudioManager.Instance.PlaySoundEffect ("UI/RopeSwing", 1f, 1f);
        secondBar.DOAnchorPosX (85f, 0.4f).SetDelay (1f).SetEase (Ease.OutBack).OnComplete (() => {
            BlockLayer.Remove (0f);
        });

        bar.DOKill ();
        bar.DOAnchorPosY (0, 0.75f).SetDelay(1.4f).SetEase (Ease.InOutSine);
    }

    public void HideSecondBar()
    {
        BlockLayer.Show ("BlockLayer2");
        secondBar.DOKill ();
        AudioManager.Instance.PlaySoundEffect ("UI/RopeSwing", 1f, 0.4f);
        secondBar.DOAnchorPosX (-120f, 0.4f).SetDelay (.4f).SetEase (Ease.InBack).OnComplete (() => {
            // Runs after the bar is hidden and switches off every toggle in each icon set.
            // allowSwitchOff is lifted during this because a ToggleGroup without it keeps one
            // toggle on, and it is restored afterwards.
            foreach (Transform item in m_SecondContent) {
                var group = item.GetComponent<ToggleGroup> ();
                group.allowSwitchOff = true;
                foreach (Transform child in item) {
                    child.GetComponent<Toggle> ().isOn = false;
                }

                group.allowSwitchOff = false;
            }

            secondBar.gameObject.SetActive (false);
        });

        firstBar.gameObject.SetActive (true);
        firstBar.DOKill ();
        AudioManager.Instance.PlaySoundEffect ("UI/RopeSwing", 1f, 0.9f);
        // The first bar returns over 0.9–1.3s, and its arrival unblocks input.
        firstBar.DOAnchorPosX (85f, 0.4f).SetDelay (.9f).SetEase (Ease.OutBack).OnComplete (() => {
            BlockLayer.Remove (0f);
        });


        // This check runs immediately, not after the slide. If the set being hidden is
        // SecondIcons[0], the game view receives OnKnifeConfirmed. The content must hold a child
        // here, or GetChild throws.
        if (m_SecondContent.GetChild (0) == SecondIcons [0]) {
            WashPageManager.Instance.gameViewController.OnKnifeConfirmed ();
        }
    }

    void ClearSecondBarContent()
    {
        // Only the first child is parked: it is moved under this object, placed off-screen at
        // (2000, 2000) and hidden.
        if (m_SecondContent.childCount > 0) {
            var child = m_SecondContent.GetChild (0) as RectTransform;
            child.SetParent (transform);
            child.anchoredPosition = new Vector2 (2000, 2000);
            child.gameObject.SetActive (false);
        }
    }

    #region Popup

    public void ShowBrushToothPopup(Transform startPos)
    {
        // Each popup is opened by prefab name with the tapped transform as its start position.
        BasePopUp.Show<MakeJuicePopupController> ("BrushTeethPopup", startPos);
    }

    public void ShowPopPimpPopup(Transform startPos)
    {
        BasePopUp.Show<MakeJuicePopupController> ("PopPimplePopup", startPos);
    }

    public void ShowChooseKnifePopup(Transform startPos)
    {
    }

    public void ShowMakeJuicePopup(Transform startPos)
    {
        BasePopUp.Show<MakeJuicePopupController> ("MakeJuicePopup", startPos);
    }

    public void ShowProgressPopup(Transform btn)
    {
        BasePopUp.Show<CheckListPopup> ("MakeupChecklistPopup", btn);
    }
    #endregion
}
