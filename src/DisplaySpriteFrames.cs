using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows one of its frames on the SpriteRenderer (or else the Image) of its object.
/// </summary>
public class DisplaySpriteFrames : MonoBehaviour
{
    public Sprite[] displaySpriteList;

    int _displayIndex;

    public int displayIndex
    {
        get { return _displayIndex; }
        set
        {
            _displayIndex = value;
            var render = GetComponent<SpriteRenderer>();
            if (render)
                render.sprite = displaySpriteList[value];
            else
                GetComponent<Image>().sprite = displaySpriteList[value];
        }
    }
}
