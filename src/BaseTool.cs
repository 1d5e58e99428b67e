using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// A tool sold with a purchase: while its lock shows it can't be dragged, and a tap opens the
/// purchase popup.
/// </summary>
public class BaseTool : MonoBehaviour, IPointerClickHandler
{
    [Space]
    public IapPopUp.IapShopType iapShopType;
    public GameObject lockObj;

    public bool IsLocked
    {
        get { return lockObj && lockObj.activeSelf; }
    }

    public void Unlock()
    {
        if (lockObj)
            lockObj.SetActive(false);
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        if (IsLocked)
            BasePopUp.Show<IapPopUp>("IapPopUp", transform).shopType = iapShopType;
    }
}
