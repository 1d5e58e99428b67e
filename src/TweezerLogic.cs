using UnityEngine;

/// <summary>
/// Shows the item the tweezer has plucked in its tip.
/// </summary>
public class TweezerLogic : MonoBehaviour
{
    public SpriteRenderer item;

    public void AddItem(Sprite sprite)
    {
        item.sprite = sprite;
        item.gameObject.SetActive(true);
    }

    public void ClearItem()
    {
        item.sprite = null;
        item.gameObject.SetActive(false);
    }
}
