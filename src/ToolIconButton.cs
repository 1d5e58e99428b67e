using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// An icon of a second bar or popup that may be locked until all content is unlocked; a tap on a
/// locked icon opens the purchase popup.
/// </summary>
public class ToolIconButton : MonoBehaviour, IPointerClickHandler
{
    [Space]
    public GameObject lockObj;

    public bool IsLocked
    {
        get { return lockObj && lockObj.activeSelf; }
    }

    public void Unlock(bool playAnim)
    {
        if (!IsLocked)
            return;
        if (playAnim)
            lockObj.transform.DOScale(Vector3.zero, 0.3f).SetEase(Ease.InBack).OnComplete(() => lockObj.SetActive(false));
        else
            lockObj.SetActive(false);
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        if (IsLocked)
            BasePopUp.Show<IapPopUp>("IapPopUp", transform).shopType = IapPopUp.IapShopType.All_Content;
    }
}
