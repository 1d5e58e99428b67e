using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The bar at the bottom of a story: the speaker's head, the line's text and a next button.
/// </summary>
public class StoryBottomText : MonoBehaviour
{
    public static StoryBottomText Instance;

    public Image headIcon;
    public Text text;

    public event Action OnNextClick;

    void Awake()
    {
        Instance = this;
        // Hidden until a story shows its first line.
        gameObject.SetActive(false);
    }

    /// <summary>
    /// Shows the line; the head icon sits on the right for a right-hand speaker, else on the left.
    /// </summary>
    public void ShowText(string text, bool isRight)
    {
        Debug.Log("story line: " + text);
        gameObject.SetActive(true);
        this.text.text = text;
        Vector3 pos = headIcon.transform.localPosition;
        pos.x = Mathf.Abs(pos.x) * (isRight ? 1 : -1);
        headIcon.transform.localPosition = pos;
    }

    public void HideText()
    {
        gameObject.SetActive(false);
    }

    public void OnNextBtnClick()
    {
        if (OnNextClick != null)
        {
            OnNextClick();
        }
    }
}
