using System;
using DG.Tweening;
using UnityEngine;

/// <summary>
/// The plate the tweezer drops plucked items on: it pops up, takes the item and hides again.
/// </summary>
public class TweezerPlate : MonoBehaviour
{
    [Space]
    public Transform dropPoint;
    public Transform itemContainer;

    public void Show(Action onShown)
    {
        gameObject.SetActive(true);
        transform.localScale = Vector3.zero;
        transform.DOScale(Vector3.one, 0.3f).SetEase(Ease.OutBack).OnComplete(() => onShown());
    }

    /// <summary>
    /// Moves the tool's tip over the plate, leaves a copy of the held item on it, then hides the
    /// plate and runs onDone.
    /// </summary>
    public void AddToPlateAndHide(RectTransform tool, Action onDone)
    {
        var tip = tool.GetComponent<UGUIDrag>().triggerPos;
        var held = tool.GetComponentInChildren<TweezerLogic>().item;
        tool.DOMove(dropPoint.position - tip.position, 0.4f).SetRelative().OnComplete(() =>
        {
            var item = new GameObject("PlateItem").AddComponent<SpriteRenderer>();
            item.sprite = held.sprite;
            item.transform.SetParent(itemContainer);
            item.transform.position = dropPoint.position;
            held.gameObject.SetActive(false);
            transform.DOScale(Vector3.zero, 0.3f).SetDelay(0.5f).SetEase(Ease.InBack).OnComplete(() =>
            {
                gameObject.SetActive(false);
                onDone();
            });
        });
    }
}
