/*
 * Animates the finish page's top buttons and an optional looping hand hint. FinishPageManager runs
 * ShowUI as a coroutine when the story ends. After the given delay plus 0.25 seconds, ShowUI
 * slides the store, home and more-games buttons to y = -60, starting 0.1 seconds apart.
 * ShowHandTip and HideHandTip share one DOTween sequence, which is killed before each restart so
 * only one loop runs at a time.
 */
using DG.Tweening;
using LitJson;
using System.Collections;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;


public class FinishUIController : MonoBehaviour
{
    public RectTransform btnHome;

    public RectTransform btnStore;

    public RectTransform btnMoregame;

    public RectTransform handTip;
    Sequence m_HandTipQue;

    void Awake()
    {
    }
    public void HideHandTip()
    {
        // The sequence is killed without completing, so the hand stays wherever the tween stopped
        // before it is hidden.
        m_HandTipQue.Kill(false);
        handTip.gameObject.SetActive(false);
    }

    public void ShowHandTip(Vector3 startPos, Vector3 endPos, float during)
    {
        m_HandTipQue.Kill(false);
        handTip.gameObject.SetActive(true);
        // The hand starts fully transparent so the first fade-in begins from invisible.
        handTip.GetComponentInChildren<Image>().color = new Color(1, 1, 1, 0);
        handTip.position = startPos;
        handTip.transform.SetAsLastSibling();
        m_HandTipQue = DOTween.Sequence();
        m_HandTipQue.Append(handTip.GetComponentInChildren<Image>().DOFade(1, 0.2f));
        m_HandTipQue.Append(handTip.DOMove(endPos, during).SetEase(Ease.OutSine));
        m_HandTipQue.Append(handTip.GetComponentInChildren<Image>().DOFade(0, 0.2f));
        m_HandTipQue.AppendInterval(0.2f);
        // -1 loops forever. Each cycle fades in over 0.2s, moves over `during`, fades out over
        // 0.2s and pauses 0.2s, so with during = 1 one cycle lasts 1.6 seconds.
        m_HandTipQue.SetLoops(-1);
        m_HandTipQue.Play();
    }

    public IEnumerator ShowUI(float delay = 0f)
    {
        yield return new WaitForSeconds(delay);
        yield return new WaitForSeconds(0.25f);
        AudioManager.Instance.PlaySoundEffect("UI/RopeSwing", 1, 0);
        btnStore.DOAnchorPosY(-60, 0.2f).SetEase(Ease.OutBack);
        btnHome.DOAnchorPosY(-60, 0.2f).SetEase(Ease.OutBack).SetDelay(0.1f);
        btnMoregame.DOAnchorPosY(-60, 0.2f).SetEase(Ease.OutBack).SetDelay(0.2f);
        AudioManager.Instance.PlaySoundEffect("UI/RopeSwing", 1, 0.2f);
    }
}
